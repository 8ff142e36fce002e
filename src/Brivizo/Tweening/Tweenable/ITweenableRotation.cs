/*
 * Marks a tweenable object as having a readable and writable float Rotation.
 */
namespace Brivizo.Tweening.Tweenable
{
	public interface ITweenableRotation : ITweenable
	{
		float Rotation { get; set; }
	}
}
