/*
 * Holds a text style (size, bold, italic, underline, kerning and an optional color) as current
 * values over base values set by SetParams. ApplyMarkup changes the current style from a
 * MarkupTag, either to a new value or back to the base, and the Reset methods restore base values
 * one field at a time or all at once. When the object is built with allowFormatting false, the
 * public setters, ApplyMarkup, CopyFrom and the public Reset methods all leave the style
 * unchanged, so it keeps the values from the last SetParams call.
 */
using System;
using Brivizo.Gui;
using Brivizo.Text;

namespace Brivizo.Gui
{
	public class Formatting : ICloneable
	{
        /// <summary>
        /// Backing fields; _Reset writes them directly so SetParams can fill them even when
        /// AllowFormatting blocks the property setters.
        /// </summary>
        private double size;
        private bool bold;
        private bool italic;
        private bool underline;
        private bool kerning;
        private Color? color;

        public double Size
        {
            get { return size; }
            set { if (AllowFormatting) size = value; }
        }
        public bool Bold
        {
            get { return bold; }
            set { if (AllowFormatting) bold = value; }
        }
        public bool Italic
        {
            get { return italic; }
            set { if (AllowFormatting) italic = value; }
        }
        public bool Underline
        {
            get { return underline; }
            set { if (AllowFormatting) underline = value; }
        }
        public bool Kerning
        {
            get { return kerning; }
            set { if (AllowFormatting) kerning = value; }
        }
        public Color? Color
        {
            get { return color; }
            set { if (AllowFormatting) color = value; }
        }
        /// <summary>
        /// Base values change only in SetParams and are what the Reset methods and a markup reset
        /// return to.
        /// </summary>
        public double BaseSize { get; private set; }
        public bool BaseBold { get; private set; }
        public bool BaseItalic { get; private set; }
        public bool BaseUnderline { get; private set; }
        public bool BaseKerning { get; private set; }
        public Color? BaseColor { get; private set; }
        public bool AllowFormatting { get; private set; }

        public Formatting(bool allowFormatting)
        {
            AllowFormatting = allowFormatting;
        }
        public void SetParams(double size, bool bold, bool italic, bool underline, bool kerning, Color? color)
        {
            BaseSize = size;
            BaseBold = bold;
            BaseItalic = italic;
            BaseUnderline = underline;
            BaseKerning = kerning;
            BaseColor = color;
            // Passing true bypasses the AllowFormatting check, so a non-formatting instance still
            // takes the new base values as its current ones.
            _Reset(true);
        }
        public void ApplyMarkup(MarkupTag markup)
        {
            if (markup == null || !AllowFormatting) return;
            // When ResetAll is set, every field goes back to base first and the other flags then
            // apply on top; Kerning is never changed by markup.
            var reset = markup.Reset;
            if (markup.ResetAll) Reset();
            if (markup.IsSize) Size = reset ? BaseSize : markup.Size;
            // A reset tag restores BaseColor; a color tag whose Color is null keeps the current
            // color; otherwise the tag's color is stored premultiplied.
            if (markup.IsColor) Color = reset ? BaseColor : markup.Color == null ? Color : ((Color)markup.Color).Premultiply();
            // Bold, italic and underline tags can only switch the style on or, with Reset, return
            // it to the base; they never force it off.
            if (markup.Bold) Bold = reset ? BaseBold : true;
            if (markup.Italic) Italic = reset ? BaseItalic : true;
            if (markup.Underline) Underline = reset ? BaseUnderline : true;
        }
        /// <summary>
        /// Copies the other object's current values, not its base values, and leaves this object's
        /// base untouched.
        /// </summary>
        public void CopyFrom(Formatting f)
        {
            if (f == null || !AllowFormatting) return;
            Size = f.Size;
            Bold = f.Bold;
            Italic = f.Italic;
            Underline = f.Underline;
            Kerning = f.Kerning;
            Color = f.Color;
        }

        public Formatting Clone()
        {
            // A non-formatting copy ignores the setters below; SetParams alone gives it the same values.
            var f = new Formatting(AllowFormatting);
            f.SetParams(BaseSize, BaseBold, BaseItalic, BaseUnderline, BaseKerning, BaseColor);
            f.Size = Size;
            f.Bold = Bold;
            f.Italic = Italic;
            f.Underline = Underline;
            f.Kerning = Kerning;
            f.Color = Color;
            return f;
        }
        public void Reset()
        {
            _Reset();
        }
        private void _Reset(bool @override = false)
        {
            if (!AllowFormatting && !@override) return;
            size = BaseSize;
            bold = BaseBold;
            italic = BaseItalic;
            underline = BaseUnderline;
            kerning = BaseKerning;
            color = BaseColor;
        }
        public void ResetSize()
        {
            if (!AllowFormatting) return;
            Size = BaseSize;
        }
        public void ResetBold()
        {
            if (!AllowFormatting) return;
            Bold = BaseBold;
        }
        public void ResetItalic()
        {
            if (!AllowFormatting) return;
            Italic = BaseItalic;
        }
        public void ResetUnderline()
        {
            if (!AllowFormatting) return;
            Underline = BaseUnderline;
        }
        public void ResetKerning()
        {
            if (!AllowFormatting) return;
            Kerning = BaseKerning;
        }
        public void ResetColor()
        {
            if (!AllowFormatting) return;
            Color = BaseColor;
        }
        /// <summary>
        /// Each true flag restores that one style to its base value; a false flag leaves it as it
        /// is.
        /// </summary>
        public void Reset(bool bold, bool italic, bool underline)
        {
            if (!AllowFormatting) return;
            if (bold) Bold = BaseBold;
            if (italic) Italic = BaseItalic;
            if (underline) Underline = BaseUnderline;
        }

        #region Explicit Implementation
        object ICloneable.Clone() { return Clone(); }
        #endregion
    }
}
