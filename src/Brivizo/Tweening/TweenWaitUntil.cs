/*
 * Turns a predicate into a tween that waits for it. Start registers it with its manager or
 * Tween.RealTime, and each manager tick calls Tick with the time since StartTime. Once the delay
 * has passed, the callback is asked on every tick, and a true answer stops the tween, raises
 * finish and tells the manager to drop it. Pause removes the registration, and Resume re-adds it
 * with StartTime shifted back by the time already reached.
 */
using System;

namespace Brivizo.Tweening
{
    public class TweenWaitUntil : ITween, IBaseTween
    {
        private Func<ITween, bool> callback;
        private ITweenManager manager;

        private TimeSpan delay;
        event Action finish, start;
        protected bool started;
        private TweenState state;
        private TimeSpan lastTime;

        public TweenWaitUntil(Func<ITween, bool> callback, ITweenManager manager = null)
        {
            this.callback = callback;
            this.manager = manager;
        }

        /// <summary>
        /// The duration and easing overloads return this without storing anything, so they do not
        /// change when the wait ends.
        /// </summary>
        public ITween Duration(double seconds)
        {
            return this;
        }

        public ITween Duration(TimeSpan time)
        {
            return this;
        }

        public ITween Ease(Easing.IEasing formula)
        {
            return this;
        }

        /// <summary>
        /// Seconds become ticks: 0.25 s gives 2,500,000 ticks at 10,000,000 per second.
        /// </summary>
        public ITween Delay(double seconds)
        {
            return Delay(TimeSpan.FromTicks((long)(seconds * (double)TimeSpan.TicksPerSecond)));
        }

        public ITween Delay(TimeSpan time)
        {
            delay = time;
            return this;
        }

        [Obsolete("Use Tick(TimeSpan)")]
        public bool Tick(double elapsedSeconds)
        {
            return Tick(TimeSpan.FromTicks((long)(elapsedSeconds * (double)TimeSpan.TicksPerSecond)));
        }

        public bool Tick(TimeSpan elapsedTime)
        {
            lastTime = elapsedTime;
            if (!started)
            {
                started = true;
                if (start != null)
                {
                    start();
                }
            }

            // Before the delay the callback is not called, and the tween stays registered.
            if (elapsedTime < delay)
            {
                return false;
            }

            // Asked again on every manager tick after the delay until it returns true.
            var result = callback(this);
            if (result)
            {
                state = TweenState.Stopped;
            }

            if (result && finish != null)
            {
                finish();
            }

            return result;
        }

        public TimeSpan StartTime { get; set; }

        public IBaseTween OnFinish(Action callback)
        {
            finish += callback;
            return this;
        }

        public IBaseTween OnStart(Action callback)
        {
            start += callback;
            return this;
        }

        public IBaseTween ManagedBy(ITweenManager manager)
        {
            this.manager = manager;
            return this;
        }

        /// <summary>
        /// Restarting clears started, so the start event fires again on the first Tick; the delay
        /// is kept.
        /// </summary>
        public IBaseTween Start()
        {
            started = false;
            lastTime = TimeSpan.Zero;
            (manager ?? Tween.RealTime).Add(this);
            state = TweenState.Playing;
            return this;
        }

        public void Cancel()
        {
            (manager ?? Tween.RealTime).Remove(this);
            state = TweenState.Stopped;
        }

        public void Pause()
        {
            (manager ?? Tween.RealTime).Remove(this);
            state = TweenState.Paused;
        }

        public void Resume()
        {
            (manager ?? Tween.RealTime).Resume(this, lastTime);
            state = TweenState.Playing;
        }

        /// <summary>
        /// Raises finish whether or not the callback ever returned true, then leaves the manager.
        /// </summary>
        public void Finish()
        {
            if (finish != null)
            {
                finish();
            }
            (manager ?? Tween.RealTime).Remove(this);
            state = TweenState.Stopped;
        }

        public ITweenManager Manager
        {
            get
            {
                return manager;
            }
        }

        public TweenState State
        {
            get
            {
                return state;
            }
        }

        public Func<ITween, bool> Callback
        {
            get { return callback; }
        }

        double IBaseTween.Progress
        {
            get { return 0; }
        }
    }
}
