namespace Brivizo;


/// <summary>
/// Vertical alignment of text, as held by TextAlign.
/// </summary>
public enum VAlign
{
    Top,
    Center,
    Bottom
}
