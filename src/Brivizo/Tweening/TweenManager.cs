using System;
using System.Collections.Generic;


namespace Brivizo.Tweening
{
    /// <summary>
    /// Advances registered tweens against an absolute clock, feeding each one the time elapsed
    /// since its StartTime.
    /// </summary>
    public class TweenManager : ITweenManager
    {
        private TimeSpan lastTime;
        /// <summary>
        /// Upper bound for a single step, so a long frame gap is replayed as several shorter ticks
        /// instead of one jump.
        /// </summary>
        private readonly TimeSpan maxTime = TimeSpan.FromSeconds(0.0835);

        public readonly LinkedList<IBaseTween> Tweens;

		public TweenManager()
		{
			Tweens = new LinkedList<IBaseTween>();
		}

		public void Clear()
		{
			Tweens.Clear();
		}

        [Obsolete("Use Update(TimeSpan)")]
		public void Update(double time)
        {
            // Converts seconds to ticks by truncation, e.g. 1.5 s becomes 15,000,000 ticks.
            Update(TimeSpan.FromTicks((long)(time * (double)TimeSpan.TicksPerSecond)));
        }

        public void Update(TimeSpan time)
        {
            // Update takes an absolute time, not a delta; the first call measures from a lastTime
            // of zero.
            TimeSpan elapsed = time - lastTime;
            TimeSpan timer = lastTime;

            // We'll always do at least one time step, but longer elapseds are split into steps of at most maxTime.
            for (bool first = true; first || elapsed > TimeSpan.Zero; first = false)
            {
                TimeSpan timeStep = (elapsed > maxTime) ? maxTime : elapsed;

                timer += timeStep;
                // Set before ticking so that tweens added during this step take the current step
                // time as their StartTime.
                lastTime = timer;
                var node = Tweens.First;
                while (node != null)
                {
                    // Captured before Tick, because Tick may remove this node or add new tweens at
                    // the front of the list.
                    var nextNode = node.Next;
                    var tween = node.Value;

                    if (tween.Tick(timer - tween.StartTime))
                    {
                        Tweens.Remove(node);
                    }
                    node = nextNode;
                }

                // Subtracts the full maxTime even on a shorter last step, which is what ends the
                // loop. For example, 0.2 s runs steps of 0.0835, 0.0835 and 0.033.
                elapsed -= maxTime;
            }

            // Resynchronises to the exact requested time in case the summed steps drifted from it.
            lastTime = time;
        }

		public void Add(IBaseTween tween)
		{
			// New tweens go to the front, so a tween added during an Update pass is not reached
			// again in that same pass.
			Tweens.AddFirst(tween);
			tween.StartTime = lastTime;
		}

		public void Remove(IBaseTween tween)
		{
			Tweens.Remove(tween);
		}

        [Obsolete("Use Resume(IBaseTween, TimeSpan)")]
        public void Resume(IBaseTween tween, double elapsed)
        {
            Resume(tween, TimeSpan.FromTicks((long)(elapsed * (double)TimeSpan.TicksPerSecond)));
        }

        public void Resume(IBaseTween tween, TimeSpan elapsed)
        {
            // The tween is added without checking whether it is already in the list, so resuming a
            // tween that was never paused registers it twice.
            Tweens.AddFirst(tween);

            // Set the start time to the current time, minus how much has already elapsed for this tween.
            // This corrects the start point, so that any remaining duration still renders in the correct place.
            tween.StartTime = lastTime - elapsed;
        }
	}
}
