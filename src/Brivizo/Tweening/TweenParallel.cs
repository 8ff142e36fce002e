using System;
using System.Collections.Generic;

namespace Brivizo.Tweening
{
    /// <summary>
    /// Runs all child tweens at once and counts itself done when every child has raised its finish
    /// callback.
    /// </summary>
    public class TweenParallel : TweenSequence, IBaseTween
    {
        private int finishedCount;

        public TweenParallel(ITweenManager manager = null) : base(manager)
        {
        }

        public override bool Tick(TimeSpan elapsedTime)
        {
            if (!started)
            {
                started = true;
                InvokeStart();
            }

            // The children report completion through their finish callbacks; the elapsed time
            // passed in here is never read.
            bool isFinished = finishedCount >= Tweens.Count;
            bool sequenceFinished = isFinished && repeats >= repeatCount && !Loops;

            if (isFinished && !sequenceFinished && !restarting)
            {
                // Start resets repeats to 0, so the value is computed first and restored after the
                // restart. A run that ends again at once restarts on the next tick.
                var newRepeats = Loops ? 0 : (repeats + 1);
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

        public override TweenSequence Add(IBaseTween tween)
        {
            Tweens.Add(tween);
            // Each Add subscribes another counter, so adding the same tween twice makes it count
            // twice towards completion.
            tween.OnFinish(Finished);
            return this;
        }

        private void Finished()
        {
            finishedCount++;
        }

        public override TweenSequence Start()
        {
            started = false;
            ValidateSequence();
            lastTime = TimeSpan.Zero;
            repeats = 0;
            // Reset before the children start, so a child that finishes inside its own Start is
            // counted in the fresh run.
            finishedCount = 0;

            foreach (var tween in Tweens)
            {
                if (tween.Manager == null && this.Manager != null)
                {
                    tween.ManagedBy(this.Manager);
                }

                tween.Start();
            }

            (Manager ?? Tween.RealTime).Add(this);
            state = TweenState.Playing;
            // Ticking at zero makes an empty group finish, or repeat, straight away. A true result
            // drops this registration, as the manager drops a tween whose tick returns true.
            if (Tick(TimeSpan.Zero))
                (Manager ?? Tween.RealTime).Remove(this);
            return this;
        }

        IBaseTween IBaseTween.Start()
        {
            return Start();
        }

        public override void Cancel()
        {
            foreach (var tween in Tweens)
            {
                tween.Cancel();
            }
            (Manager ?? Tween.RealTime).Remove(this);
            state = TweenState.Stopped;
        }

        public override void Pause()
        {
            // A child that has already ended stays ended.
            foreach (var tween in Tweens)
            {
                if (tween.State != TweenState.Stopped)
                    tween.Pause();
            }
            (Manager ?? Tween.RealTime).Remove(this);
            state = TweenState.Paused;
        }

        public override void Resume()
        {
            foreach (var tween in Tweens)
            {
                if (tween.State != TweenState.Stopped)
                    tween.Resume();
            }
            (Manager ?? Tween.RealTime).Resume(this, lastTime);
            state = TweenState.Playing;
        }
    }
}
