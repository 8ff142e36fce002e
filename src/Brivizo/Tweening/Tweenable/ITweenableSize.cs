/*
 * Marks a tweenable object as having a readable and writable SizeF Size.
 */
namespace Brivizo.Tweening.Tweenable
{
	public interface ITweenableSize : ITweenable
	{
		SizeF Size { get; set; }
	}
}
