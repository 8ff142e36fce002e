/*
 * Marks a tweenable object as having a readable and writable HdrColor Color.
 */
namespace Brivizo.Tweening.Tweenable
{
	public interface ITweenableColor : ITweenable
	{
		HdrColor Color { get; set; }
	}
}
