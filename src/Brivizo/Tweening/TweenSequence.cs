/*
 * Runs child tweens one after another. Add hooks each child's finish to NextTween, which advances
 * sequenceIndex and starts the next child, passing this sequence's manager to a child that has
 * none. Start validates the tree, resets the counters, starts the first child and registers the
 * sequence with its manager or Tween.RealTime. Each manager tick then calls Tick, which sees when
 * the index has passed the last child and then either restarts for another repeat or loop, or
 * stops and raises finish. Pause, Resume and Cancel act on the running child and on the sequence's
 * own registration.
 */
using System;
using System.Collections.Generic;

namespace Brivizo.Tweening
{
	/// <summary>
	/// TweenParallel derives from this and overrides Tick, Add, Start, Cancel, Pause and Resume, so
	/// the protected fields below are shared by both.
	/// </summary>
	public class TweenSequence : IBaseTween
	{
        public readonly List<IBaseTween> Tweens;
        /// <summary>
        /// Null makes Start, Pause, Resume, Cancel and Finish fall back to Tween.RealTime.
        /// </summary>
        private ITweenManager manager;

        protected event Action<TweenSequence> finish, start;
        /// <summary>
        /// Start clears this and the first Tick sets it, so the start event fires once per run,
        /// inside Start's own zero tick.
        /// </summary>
        protected bool started;
        // Set while a finished run restarts itself, so the zero tick of that Start cannot restart it again.
        protected bool restarting;

		/// <summary>
		/// -1 before the first NextTween, then the running child's index, and equal to Tweens.Count
		/// once the last child has finished.
		/// </summary>
		private int sequenceIndex;
        /// <summary>
        /// Repeat(2) gives three runs: restarts happen at repeats 0 and 1, and at 2 the sequence
        /// finishes.
        /// </summary>
        protected int repeats;
        protected int repeatCount;
        private bool loops;

        /// <summary>
        /// Elapsed time since StartTime at the last Tick; Resume hands it to the manager so that
        /// StartTime is moved back by that much.
        /// </summary>
        protected TimeSpan lastTime;
        protected TweenState state;

        public TweenSequence(ITweenManager manager = null)
        {
            this.manager = manager;
            Tweens = new List<IBaseTween>();
        }

        [Obsolete("Use Tick(TimeSpan)")]
        public virtual bool Tick(double elapsedSeconds)
        {
            return Tick(TimeSpan.FromTicks((long)(elapsedSeconds * (double)TimeSpan.TicksPerSecond)));
        }

        /// <summary>
        /// Returning true makes the manager drop the node it ticked. On restart, Start has already
        /// added a fresh registration at the front of the manager's list, and that one stays.
        /// </summary>
        public virtual bool Tick(TimeSpan elapsedTime)
        {
            lastTime = elapsedTime;
            if (!started)
            {
                started = true;
                InvokeStart();
            }

            // The last child's finish only moves the index to Tweens.Count; the sequence itself
            // ends here, on its next Tick.
            bool isFinished = sequenceIndex >= Tweens.Count;
            bool sequenceFinished = isFinished && repeats >= repeatCount && !loops;

            if (isFinished && !sequenceFinished && !restarting)
            {
                var newRepeats = loops ? 0 : (repeats + 1);
                // Start resets repeats, so the computed count is written back after the restart. A
                // run that ends again at once restarts on the next tick, not inside this one.
                restarting = true;
                Start();
                restarting = false;
                repeats = newRepeats;
                return true;
            }

            if (sequenceFinished)
            {
                state = TweenState.Stopped;
                InvokeFinish();
            }

            return sequenceFinished;
        }

        /// <summary>
        /// Children start only when NextTween reaches them. Every finish a child raises advances
        /// the index by one.
        /// </summary>
        public virtual TweenSequence Add(IBaseTween tween)
        {
            Tweens.Add(tween);
            tween.OnFinish(NextTween);
            return this;
        }

        protected void InvokeStart()
        {
            if (start != null)
            {
                start(this);
            }
        }

        protected void InvokeFinish()
        {
            if (finish != null)
            {
                finish(this);
            }
        }

        /// <summary>
        /// Unlike the parameterless Pause, these append a TweenPause child to the sequence instead
        /// of pausing playback; the TimeSpan form passes TotalSeconds, so 1.5 s becomes 1.5.
        /// </summary>
        public TweenSequence Pause(TimeSpan time)
        {
            return Pause(time.TotalSeconds);
        }

        public TweenSequence Pause(double seconds)
        {
            Add(new TweenPause(seconds));
            return this;
        }

        /// <summary>
        /// The group gets no manager here; NextTween hands it this sequence's manager, and
        /// TweenParallel.Start passes that on to children without one.
        /// </summary>
        public TweenSequence Parallel(params IBaseTween[] tweens)
        {
            var sequence = new TweenParallel();

            foreach (var tween in tweens)
            {
                sequence.Add(tween);
            }

            Add(sequence);
            return this;
        }

        public TweenSequence OnFinish(Action<TweenSequence> callback)
        {
            finish += callback;
            return this;
        }

        public TweenSequence OnStart(Action<TweenSequence> callback)
        {
            start += callback;
            return this;
        }

		/// <summary>
		/// When the index steps past the end nothing is started, and Tick then treats the sequence
		/// as finished.
		/// </summary>
		private void NextTween()
		{
		    ++sequenceIndex;
		    if (sequenceIndex < Tweens.Count)
			{
                var tween = Tweens[sequenceIndex];

			    if (tween.Manager == null && this.manager != null)
			    {
			        tween.ManagedBy(this.manager);
			    }
			    tween.Start();
			}
        }

        /// <summary>
        /// The index goes to -1 and NextTween makes it 0, starting child 0. With no children it
        /// stays at 0, which equals Count, so the zero tick below finishes or repeats the sequence
        /// at once.
        /// </summary>
        public virtual TweenSequence Start()
        {
            started = false;
            ValidateSequence();
            lastTime = TimeSpan.Zero;
            repeats = 0;
            sequenceIndex = -1;
            NextTween();
            (Manager ?? Tween.RealTime).Add(this);
            state = TweenState.Playing;
            // An empty sequence finishes or repeats on this immediate tick. A true result drops this
            // registration, as the manager drops a tween whose tick returns true.
            if (Tick(TimeSpan.Zero))
                (Manager ?? Tween.RealTime).Remove(this);
            return this;
        }

        /// <summary>
        /// The guard skips the child when the index is -1 (not started) or Tweens.Count (last child
        /// done).
        /// </summary>
        public virtual void Cancel()
        {
            if (sequenceIndex >= 0 && sequenceIndex < Tweens.Count)
            {
                Tweens[sequenceIndex].Cancel();
            }
            (Manager ?? Tween.RealTime).Remove(this);
            state = TweenState.Stopped;
        }

        /// <summary>
        /// Only the running child is paused. The sequence leaves the manager but keeps lastTime for
        /// Resume.
        /// </summary>
        public virtual void Pause()
        {
            if (sequenceIndex >= 0 && sequenceIndex < Tweens.Count)
            {
                Tweens[sequenceIndex].Pause();
            }
            (Manager ?? Tween.RealTime).Remove(this);
            state = TweenState.Paused;
        }

        /// <summary>
        /// The manager sets StartTime to its current time minus lastTime, so the next Tick
        /// continues from the point reached before the pause.
        /// </summary>
        public virtual void Resume()
        {
            if (sequenceIndex >= 0 && sequenceIndex < Tweens.Count)
            {
                Tweens[sequenceIndex].Resume();
            }
            (Manager ?? Tween.RealTime).Resume(this, lastTime);
            state = TweenState.Playing;
        }

        /// <summary>
        /// A sequence still in the Ready state is started first, so its first child is running
        /// before the children are finished.
        /// </summary>
        public virtual void Finish()
        {
            if (Loops)
            {
                throw new InvalidOperationException("Cannot finish a looping tween");
            }

            if (state == TweenState.Ready)
            {
                Start();
            }

            foreach (var tween in Tweens)
            {
                // Each child raising finish also runs NextTween, which can start later children
                // before their own Finish is called. A child that has already ended is left as it is.
                if (tween.State != TweenState.Stopped)
                    tween.Finish();
            }

            // Finish is raised directly here, with no restart for any remaining repeats.
            state = TweenState.Stopped;
            InvokeFinish();
            (Manager ?? Tween.RealTime).Remove(this);
        }

        /// <summary>
        /// A looping child is allowed only as the last item, under a parent with no OnFinish
        /// callback, no Repeat above 0 and no Loop; each breach throws
        /// InvalidTweenSequenceException. Nested sequences are checked recursively, and BaseTween
        /// children run their own Validate.
        /// </summary>
        public void ValidateSequence()
        {
            for (int i = 0; i < Tweens.Count; ++i)
            {
                var tween = Tweens[i];
                var sequence = tween as TweenSequence;

                if (sequence != null)
                {
                    if (sequence.Loops)
                    {
                        // A looping child never finishes, so any item after it could never start.
                        if (i < Tweens.Count - 1)
                        {
                            throw new InvalidTweenSequenceException("Unreachable item(s) in TweenSequence detected: item with index " + ObjectExtensions.ToStringInvariant(i) + " is a looping sequence, but not the last item in the sequence.");
                        }

                        if (finish != null)
                        {
                            throw new InvalidTweenSequenceException("Unintended nested looping sequence in TweenSequence detected: item with index " + ObjectExtensions.ToStringInvariant(i) + " is a looping sequence, but the parent sequence has an OnFinish callback.");
                        }

                        if (repeatCount > 0 || loops)
                        {
                            throw new InvalidTweenSequenceException("Unintended nested looping sequence in TweenSequence detected: item with index " + ObjectExtensions.ToStringInvariant(i) + " is a looping sequence, but not the parent sequence is set to repeat.");
                        }

                        Console.WriteLine("Possibly unintended looping sequence detected");
                    }

                    sequence.ValidateSequence();
                }

                var baseTween = tween as BaseTween;
                if (baseTween != null)
                {
                    baseTween.Validate();
                }
            }
        }

        public TweenSequence ManagedBy(ITweenManager manager)
        {
            this.manager = manager;
            return this;
        }

        public TweenSequence Repeat(int count)
        {
            if (count < 0)
            {
                throw new ArgumentOutOfRangeException("count", count, "Repeat count must be 0 or more. For infinite repeats use Loop.");
            }
            repeatCount = count;
            return this;
        }

        /// <summary>
        /// While set, Finish throws and the sequence never ends by itself.
        /// </summary>
        public TweenSequence Loop(bool value = true)
        {
            loops = value;
            return this;
        }

        /// <summary>
        /// Written by the manager's Add and Resume; the manager ticks with its time minus this
        /// value.
        /// </summary>
        public TimeSpan StartTime { get; set; }

        public ITweenManager Manager
        {
            get
            {
                return manager;
            }
        }

        public bool Loops
        {
            get
            {
                return loops;
            }
        }

        public TweenState State
        {
            get
            {
                return state;
            }
        }

        IBaseTween IBaseTween.OnFinish(Action callback)
        {
            return OnFinish(t => callback());
        }

        IBaseTween IBaseTween.OnStart(Action callback)
        {
            return OnStart(t => callback());
        }

        IBaseTween IBaseTween.Start()
        {
            return Start();
        }

        IBaseTween IBaseTween.ManagedBy(ITweenManager manager)
        {
            return ManagedBy(manager);
        }

        double IBaseTween.Progress
        {
            get { return 0; }
        }
    }
}
