namespace Brivizo.Tweening
{
	/// <summary>
	/// Marks an object whose properties can be tweened; the interfaces in Brivizo.Tweening.Tweenable
	/// name the properties it exposes.
	/// </summary>
	public interface ITweenable
	{
	}
}
