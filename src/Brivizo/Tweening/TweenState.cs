/*
 * The states a tween reports through IBaseTween.State.
 */
namespace Brivizo.Tweening
{
	public enum TweenState
	{
		Inactive,
		Ready,
		Playing,
		Paused,
		Stopped
	}
}
