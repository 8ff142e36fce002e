/*
 * Adds settings for length, delay and easing to a tween; each returns an ITween so calls chain.
 */
using System;
using Brivizo.Easing;

namespace Brivizo.Tweening
{
	public interface ITween : IBaseTween
	{
		ITween Duration(double seconds);

		ITween Duration(TimeSpan time);

		ITween Ease(IEasing formula);

		ITween Delay(double seconds);

		ITween Delay(TimeSpan time);
	}
}
