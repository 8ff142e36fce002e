/*
 * Holds a horizontal and a vertical alignment as an immutable pair and converts it to and from
 * comma-separated lowercase words. Strings convert implicitly through Parse, so text can be
 * assigned wherever an alignment is expected. Parse accepts either one word naming a preset or a
 * horizontal and vertical word pair.
 */
using System;
using Brivizo.Gui.Documentation;


namespace Brivizo;


[GuiSupport]
[Parsable]
public readonly struct TextAlign
{
    public readonly HAlign Horizontal;
    public readonly VAlign Vertical;
    
    
    public TextAlign(HAlign horizontal = HAlign.Left, VAlign vertical = VAlign.Top)
    {
        Horizontal = horizontal;
        Vertical = vertical;
    }
    
    
    public override string ToString() => $"{Horizontal.GetName<HAlign>().ToLowerInvariant()}, {Vertical.GetName<VAlign>().ToLowerInvariant()}";
    
    
    public static implicit operator TextAlign(string value) => Parse(value);
    public static TextAlign Parse(string value)
    {
        var splitted = value.Split(',');
        
        // A single word picks a preset: both left and top mean top-left, and center centers both
        // axes; any other single word drops through to the default result at the end.
        if (splitted.Length == 1)
            switch (splitted[0].Trim().ToLowerInvariant())
            {
                case "left": return new TextAlign(HAlign.Left, VAlign.Top);
                case "top": return new TextAlign(HAlign.Left, VAlign.Top);
                case "right": return new TextAlign(HAlign.Right, VAlign.Top);
                case "bottom": return new TextAlign(HAlign.Left, VAlign.Bottom);
                case "center": return new TextAlign(HAlign.Center, VAlign.Center);
            }
        else if (splitted.Length == 2)
        {
            // Unrecognized parts keep these fallbacks, so "middle, bottom" gives Left and Bottom.
            var hAlign = HAlign.Left;
            var vAlign = VAlign.Top;
            
            switch (splitted[0].Trim().ToLowerInvariant())
            {
                case "left": hAlign = HAlign.Left; break;
                case "right": hAlign = HAlign.Right; break;
                case "center": hAlign = HAlign.Center; break;
            }
            
            switch (splitted[1].Trim().ToLowerInvariant())
            {
                case "top": vAlign = VAlign.Top; break;
                case "bottom": vAlign = VAlign.Bottom; break;
                case "center": vAlign = VAlign.Center; break;
            }
            
            return new TextAlign(hAlign, vAlign);
        }
        
        
        // Three or more comma-separated parts, or an unknown single word, return the zero value of
        // both enums.
        return default;
    }
    
    
    public static TextAlign TopLeft => new();
    public static TextAlign TopRight => new(HAlign.Right, VAlign.Top);
    public static TextAlign BottomLeft => new(HAlign.Left, VAlign.Bottom);
    public static TextAlign BottomRight => new(HAlign.Right, VAlign.Bottom);
    public static TextAlign Center => new(HAlign.Center, VAlign.Center);
}
