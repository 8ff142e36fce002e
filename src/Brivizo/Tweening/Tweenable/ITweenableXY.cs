/*
 * Marks a tweenable object with separate X and Y doubles, each settable.
 */
namespace Brivizo.Tweening.Tweenable
{
	public interface ITweenableXY : ITweenable
	{
		double X { get; set; }

		double Y { get; set; }
	}
}
