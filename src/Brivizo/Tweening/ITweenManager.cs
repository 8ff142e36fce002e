using System;

namespace Brivizo.Tweening
{
	/// <summary>
	/// Holds running tweens and advances them against an absolute clock.
	/// </summary>
	public interface ITweenManager
	{
		void Update(TimeSpan time);

		void Add(IBaseTween tween);

		void Remove(IBaseTween tween);

		/// <summary>
		/// Registers the tween again so that it continues from the given elapsed time.
		/// </summary>
		void Resume(IBaseTween tween, TimeSpan elapsed);
	}
}
