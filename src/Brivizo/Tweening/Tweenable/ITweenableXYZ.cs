/*
 * Extends the X and Y coordinate properties with a settable Z coordinate.
 */
namespace Brivizo.Tweening.Tweenable
{
	public interface ITweenableXYZ : ITweenableXY
	{
		double Z { get; set; }
	}
}
