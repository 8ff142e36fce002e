/*
 * Marks a tweenable object as having a readable and writable 2D Scale.
 */
namespace Brivizo.Tweening.Tweenable
{
	public interface ITweenableScale : ITweenable
	{
		Vector2 Scale { get; set; }
	}
}
