/*
 * Marks a tweenable object as having a readable and writable double Opacity.
 */
namespace Brivizo.Tweening.Tweenable
{
	public interface ITweenableOpacity : ITweenable
	{
		double Opacity { get; set; }
	}
}
