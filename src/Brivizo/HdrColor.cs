namespace Brivizo;

/// <summary>
/// A colour with double channels, where 0 to 1 is the displayable range.
/// </summary>
public readonly struct HdrColor {
    /// <summary>
    ///     Gets the red component of the color
    /// </summary>
    public double R { get; }

    /// <summary>
    ///     Gets the green component of the color
    /// </summary>
    public double G { get; }

    /// <summary>
    ///     Gets the blue component of the color
    /// </summary>
    public double B { get; }

    /// <summary>
    ///     Gets the alpha component of the color
    /// </summary>
    public double A { get; }

    /// <summary>
    ///     Constructs a new color from a packed value in the R8G8B8A8 format of <see cref="Color"/>.
    /// </summary>
    /// <param name="packed">The packed color value, red in the lowest byte and alpha in the highest.</param>
    /// <param name="premultiplied">If <c>false</c>, multiplies the color by its alpha after unpacking.</param>
    public HdrColor(int packed, bool premultiplied) {
        A = ((packed >> 24) & 0xFF) / 255.0;
        var mul = premultiplied ? 1.0 : A;
        R = (packed & 0xFF) / 255.0 * mul;
        G = ((packed >> 8) & 0xFF) / 255.0 * mul;
        B = ((packed >> 16) & 0xFF) / 255.0 * mul;
    }

    /// <summary>
    ///     Constructs a new color from red, green, blue and alpha values.
    /// </summary>
    public HdrColor(double r, double g, double b, double a) {
        R = r;
        G = g;
        B = b;
        A = a;
    }

    /// <summary>
    /// Returns the color with its red, green and blue channels multiplied by its alpha.
    /// </summary>
    public HdrColor Premultiply() => new(R * A, G * A, B * A, A);

    /// <summary>
    /// Linearly interpolates each channel between two colors.
    /// </summary>
    /// <param name="a"></param>
    /// <param name="b"></param>
    /// <param name="amount">A value between 0 and 1 that specifies the linear interpolation weight.</param>
    /// <param name="premultiplied">Whether both colors are premultiplied. If not, they are premultiplied for the
    /// interpolation and the result is unmultiplied again, so a transparent color gives none of its hue.</param>
    public static HdrColor Lerp(HdrColor a, HdrColor b, double amount, bool premultiplied = false) {
        if (!premultiplied) {
            a = a.Premultiply();
            b = b.Premultiply();
        }

        var res = new HdrColor(
            Calc.Lerp(a.R, b.R, amount),
            Calc.Lerp(a.G, b.G, amount),
            Calc.Lerp(a.B, b.B, amount),
            Calc.Lerp(a.A, b.A, amount));
        return premultiplied ? res : res.Unmultiply();
    }

    /// <summary>
    /// Interpolates between two colors in the way <paramref name="mode"/> selects.
    /// </summary>
    /// <param name="a"></param>
    /// <param name="b"></param>
    /// <param name="amount">A value between 0 and 1 that specifies the linear interpolation weight.</param>
    /// <param name="mode"></param>
    /// <param name="premultiplied">Whether both colors are premultiplied.</param>
    public static HdrColor Lerp(HdrColor a, HdrColor b, double amount, ColorLerpMode mode, bool premultiplied = false) {
        if (mode == ColorLerpMode.Rgb)
            return Lerp(a, b, amount, premultiplied);

        // The sRGB curve applies to straight colour, so premultiplied input is unmultiplied first
        // and the result premultiplied again.
        if (premultiplied) {
            a = a.Unmultiply();
            b = b.Unmultiply();
        }

        var res = ColorSpace.CompressSrgb(Lerp(ColorSpace.ExpandSrgb(a), ColorSpace.ExpandSrgb(b), amount, false));
        return premultiplied ? res.Premultiply() : res;
    }

    /// <summary>
    /// Converts to a <see cref="Color"/>, clamping each channel to 0..1.
    /// </summary>
    public static explicit operator Color(HdrColor c) => new(c.R, c.G, c.B, c.A);

    /// <summary>
    /// Converts to a <see cref="Vector3"/> of the red, green and blue channels, losing A.
    /// </summary>
    public static explicit operator Vector3(HdrColor c) => new(c.R, c.G, c.B);
}
