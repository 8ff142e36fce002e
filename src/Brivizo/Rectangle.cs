using System;

namespace Brivizo {

    /// <summary>
    /// Integer rectangle from its top-left corner; Right and Bottom are exclusive edges.
    /// </summary>
    public readonly struct Rectangle {

        public readonly Int32 Left;
        public readonly Int32 Top;
        public readonly Int32 Width;
        public readonly Int32 Height;

        public Rectangle( Int32 x, Int32 y, Int32 width, Int32 height ) {
            Left = x;
            Top = y;
            Width = width;
            Height = height;
        }

        public Int32 Right => Left + Width;

        public Int32 Bottom => Top + Height;

        /// <summary>
        /// True when rect lies wholly inside this rectangle; shared edges count as inside.
        /// </summary>
        public Boolean Contains( Rectangle rect ) =>
            Left <= rect.Left && rect.Right <= Right && Top <= rect.Top && rect.Bottom <= Bottom;
    }
}
