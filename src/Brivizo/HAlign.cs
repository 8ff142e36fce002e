namespace Brivizo;


/// <summary>
/// Horizontal alignment of text, as held by TextAlign.
/// </summary>
public enum HAlign
{
    Left,
    Center,
    Right
}
