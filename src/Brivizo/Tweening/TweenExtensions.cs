/*
 * Extension that wraps any ITweenable in a new Tween, optionally managed.
 */
namespace Brivizo.Tweening
{
    public static class TweenExtensions
    {
        public static Tween Tween(this ITweenable source, ITweenManager manager = null)
        {
            return new Tween(source, manager);
        }
    }
}
