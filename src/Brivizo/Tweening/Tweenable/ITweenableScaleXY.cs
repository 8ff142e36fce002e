/*
 * Marks a tweenable object with separate X and Y scale doubles, each settable.
 */
namespace Brivizo.Tweening.Tweenable
{
	public interface ITweenableScaleXY : ITweenable
	{
		double ScaleX { get; set; }

		double ScaleY { get; set; }
	}
}
