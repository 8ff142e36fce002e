/*
 * Marks a tweenable object as having a readable and writable 3D Position.
 */
namespace Brivizo.Tweening.Tweenable
{
	public interface ITweenablePosition3D : ITweenable
	{
		Vector3 Position { get; set; }
	}
}
