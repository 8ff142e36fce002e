/*
 * Extends the X and Y scale properties with a settable Z scale.
 */
namespace Brivizo.Tweening.Tweenable
{
	public interface ITweenableScaleXYZ : ITweenableScaleXY
	{
		double ScaleZ { get; set; }
	}
}
