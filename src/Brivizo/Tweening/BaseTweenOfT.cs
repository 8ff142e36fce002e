/*
 * Generic tween core. Fluent methods store the endpoints, duration, delay, easing and callbacks,
 * and Start registers the tween with its manager, falling back to Tween.RealTime when none is set.
 * Tick takes the time elapsed since Start, delay included, as Finish shows by ticking at duration
 * + delay. Each Tick turns that time into linear progress, eases it, interpolates through the
 * subclass's Lerp, writes the result to the subclass's Value and then fires callbacks. Pause and
 * Cancel take the tween off the manager, and Resume hands back the last elapsed time so playback
 * continues from there.
 */
using Brivizo.Easing;
using System;

namespace Brivizo.Tweening
{
	public abstract class BaseTween<T> : BaseTween, ITween
	{
		/// <summary>
		/// Set once the start value has been captured from Value; Start clears it so each restart
		/// captures again.
		/// </summary>
		protected bool fromSet;
		/// <summary>
		/// Set by From; while true the explicit start value is kept and never replaced by a
		/// capture.
		/// </summary>
		protected bool hasFrom;
		private T from;
		private T to;
		private TimeSpan duration;
		protected bool started;
		private Action finish;
		private Action start;
		private Action<T> tick;
		private IEasing easing;
		private TimeSpan delay;
		private ITweenManager manager;
		private bool fixedManager;
		/// <summary>
		/// Most recent elapsed time given to Tick, including ticks that were still inside the
		/// delay; Resume passes it to the manager.
		/// </summary>
		private TimeSpan lastTime;
		/// <summary>
		/// Stays Inactive until Start, which is how Finish knows it must start the tween first.
		/// </summary>
		private TweenState state = TweenState.Inactive;
		private double progress;

		public BaseTween(ITweenManager manager)
		{
			this.manager = manager;
		}

		[Obsolete("Use Tick(TimeSpan)")]
		public bool Tick(double elapsedSeconds)
		{
			// Seconds become whole ticks and any fraction of a tick is truncated; for example, 0.5
			// becomes 5,000,000 ticks.
			return Tick(TimeSpan.FromTicks((long)(TimeSpan.TicksPerSecond * elapsedSeconds)));
		}

		public bool Tick(TimeSpan elapsedTime)
		{
			lastTime = elapsedTime;
			// Inside the delay nothing runs: no start callback, no change to Value, and the result
			// is false.
			if (elapsedTime < delay) return false;
			if (!started)
			{
				started = true;
				if (start != null) start();
			}
			// With no explicit From, the tween begins from whatever Value holds on its first tick
			// past the delay.
			if (!hasFrom && !fromSet)
			{
				fromSet = true;
				from = Value;
			}
			// Example: with a delay of 1s, a duration of 2s and 2s elapsed, (2 − 1) / 2 = 0.5. A
			// zero or negative duration jumps straight to 1, and the quotient is passed to
			// Calc.Clamp with bounds 0 and 1.
			double linearProgress = duration <= TimeSpan.Zero ? 1d : Calc.Clamp((elapsedTime - delay).Divide(duration), 0, 1d);
			// Easing reshapes only the interpolation factor; the progress stored below stays
			// linear.
			T val = Lerp(from, to, (easing == null) ? linearProgress : easing.Ease(linearProgress));
			Value = val;
			progress = linearProgress;
			if (tick != null) tick(val);
			// Callbacks run after Value is written, so they see the new value. finish runs only on
			// the first tick that reaches 1.
			bool complete = linearProgress >= 1, first = complete && state != TweenState.Stopped;
			if (complete) state = TweenState.Stopped;
			if (first && finish != null) finish();
			return complete;
		}

		/// <summary>
		/// The subclass blends the two endpoints; alpha is the eased factor, not the raw progress.
		/// </summary>
		protected abstract T Lerp(T from, T to, double alpha);

		/// <summary>
		/// Subclass storage that Tick reads to capture the start value and writes on every tick.
		/// </summary>
		protected abstract T Value { get; set; }

		public BaseTween<T> From(T val)
		{
			from = val;
			hasFrom = true;
			return this;
		}

		public BaseTween<T> To(T val)
		{
			to = val;
			return this;
		}

		/// <summary>
		/// A zero duration makes the first tick past the delay complete the tween.
		/// </summary>
		public BaseTween<T> Duration(TimeSpan val)
		{
			duration = val;
			return this;
		}

		public BaseTween<T> Duration(double seconds)
		{
			duration = TimeSpan.FromTicks((long)(TimeSpan.TicksPerSecond * seconds));
			return this;
		}

		public BaseTween<T> Ease(IEasing formula)
		{
			easing = formula;
			return this;
		}

		/// <summary>
		/// Handlers combine with +=, so repeated calls add more handlers instead of replacing
		/// earlier ones.
		/// </summary>
		public BaseTween<T> OnFinish(Action callback)
		{
			finish += callback;
			return this;
		}

		public BaseTween<T> OnStart(Action callback)
		{
			start += callback;
			return this;
		}

		public BaseTween<T> OnTick(Action<T> callback)
		{
			tick += callback;
			return this;
		}

		public BaseTween<T> Delay(TimeSpan duration)
		{
			delay = duration;
			return this;
		}

		public BaseTween<T> Delay(double seconds)
		{
			delay = TimeSpan.FromTicks((long)(TimeSpan.TicksPerSecond * seconds));
			return this;
		}

		/// <summary>
		/// Resets the started, captured-start and time state so a restart fires the start callback
		/// again and captures a new start value, while an explicit From stays in place.
		/// </summary>
		public virtual BaseTween<T> Start()
		{
			started = false;
			lastTime = TimeSpan.Zero;
			fromSet = false;
			(manager ?? Tween.RealTime).Add(this);
			state = TweenState.Playing;
			// Ticking at zero applies the first value at once; with no delay and a zero duration
			// this also completes the tween and fires finish inside Start.
			Tick(TimeSpan.Zero);
			return this;
		}

		public virtual void Cancel()
		{
			(manager ?? Tween.RealTime).Remove(this);
			state = TweenState.Stopped;
		}

		public virtual void Pause()
		{
			(manager ?? Tween.RealTime).Remove(this);
			state = TweenState.Paused;
		}

		/// <summary>
		/// The manager is given lastTime so the tween continues from the elapsed point it had
		/// reached.
		/// </summary>
		public virtual void Resume()
		{
			(manager ?? Tween.RealTime).Resume(this, lastTime);
			state = TweenState.Playing;
		}

		/// <summary>
		/// Ticks at the end time so Value lands on the target; finish fires only if the tween was
		/// not already Stopped.
		/// </summary>
		public virtual void Finish()
		{
			if (state == TweenState.Inactive) Start();
			if (!Tick(duration + delay)) throw new InvalidOperationException($"Tried to finish tween of type {GetType().Name} but 'Tick(duration + delay)' returned false");
			(manager ?? Tween.RealTime).Remove(this);
			state = TweenState.Stopped;
		}

		public override void Validate()
		{
		}

		/// <summary>
		/// Throws once FixedManager is true.
		/// </summary>
		public virtual BaseTween<T> ManagedBy(ITweenManager manager)
		{
			if (fixedManager) throw new InvalidOperationException($"Cannot call ManagedBy on Tween '{this}', FixedManager was set to true");
			this.manager = manager;
			return this;
		}

		public TimeSpan StartTime
		{
			get; set;
		}

		public ITweenManager Manager
		{
			get { return manager; }
		}

		public bool FixedManager
		{
			get { return fixedManager; }
			set { fixedManager = value; }
		}

		public TweenState State
		{
			get { return state; }
		}

		public virtual double Progress
		{
			get { return progress; }
		}

		/// <summary>
		/// Interface calls forward to the fluent methods so both routes behave the same.
		/// </summary>
		IBaseTween IBaseTween.OnFinish(Action callback) => OnFinish(callback);
		IBaseTween IBaseTween.OnStart(Action callback) => OnStart(callback);
		IBaseTween IBaseTween.Start() => Start();
		IBaseTween IBaseTween.ManagedBy(ITweenManager manager) => ManagedBy(manager);

		ITween ITween.Duration(double seconds) => Duration(seconds);
		ITween ITween.Duration(TimeSpan time) => Duration(time);
		ITween ITween.Ease(IEasing formula) => Ease(formula);
		ITween ITween.Delay(double seconds) => Delay(seconds);
		ITween ITween.Delay(TimeSpan time) => Delay(time);
	}
}
