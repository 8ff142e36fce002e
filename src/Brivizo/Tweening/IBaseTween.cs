using System;

namespace Brivizo.Tweening
{
	public interface IBaseTween
	{
		/// <summary>
		/// Advances the tween to elapsedTime since StartTime; true when it has ended.
		/// </summary>
		bool Tick(TimeSpan elapsedTime);

		TimeSpan StartTime { get; set; }

		double Progress { get; }

		ITweenManager Manager { get; }

		TweenState State { get; }

		IBaseTween OnFinish(Action callback);

		IBaseTween OnStart(Action callback);

		IBaseTween Start();

		IBaseTween ManagedBy(ITweenManager manager);

		void Cancel();

		void Pause();

		void Resume();

		void Finish();
	}
}
