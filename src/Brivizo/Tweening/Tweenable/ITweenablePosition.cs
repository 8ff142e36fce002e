/*
 * Marks a tweenable object as having a readable and writable 2D Position.
 */
namespace Brivizo.Tweening.Tweenable
{
	public interface ITweenablePosition : ITweenable
	{
		Vector2 Position { get; set; }
	}
}
