/*
 * Marks a tweenable object as having a readable and writable 3D Scale.
 */
namespace Brivizo.Tweening.Tweenable
{
	public interface ITweenableScale3D : ITweenable
	{
		Vector3 Scale { get; set; }
	}
}
