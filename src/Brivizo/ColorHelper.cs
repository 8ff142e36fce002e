/*
 * Converts colors between RGB and the HSL and HSV models, and divides alpha premultiplication back
 * out. Each conversion takes a flag saying whether the RGB side is premultiplied. ToHsl and ToHsv
 * divide by alpha before converting, while HslToColor and HsvToColor apply Premultiply after
 * converting. Hue, saturation, lightness and value are fractions of one, and hue 0 and hue 1 both
 * give red.
 */
namespace Brivizo;

public static class ColorHelper
{
    /// <summary>
    /// float.Epsilon widened to double; any alpha smaller than this counts as zero.
    /// </summary>
    private const double epsilon = float.Epsilon;

    public static HdrColor Unmultiply(this HdrColor color)
    {
        // Zero alpha is returned unchanged, which avoids dividing by zero. A divided result keeps
        // its alpha.
        if (Math.Abs(color.A) < epsilon || color.A == 1)
            return color;

        // Dividing by alpha restores straight color; alpha 0.5 with R 0.25 gives R 0.5.
        var mper = 1.0 / color.A;

        return new HdrColor(color.R * mper, color.G * mper, color.B * mper, color.A);
    }

    public static Color Unmultiply(this Color color)
    {
        if (color.A == 0 || color.A == 255)
            return color;

        // Byte alphas strictly between 0 and 255 go through the double-based HdrColor version and
        // are cast back.
        return (Color)Unmultiply((HdrColor)color);
    }

    public static HdrColor HslToColor(Vector4 hsla, bool premultiply = false)
    {
        // When premultiplying with zero alpha, the result is transparent black.
        if (Math.Abs(hsla.W) < epsilon && premultiply)
            return new HdrColor(0, 0, 0, 0);

        double r, g, b;
        var h = hsla.X;
        var s = hsla.Y;
        var l = hsla.Z;
        var a = hsla.W;

        // Zero saturation is grey, so all three channels equal the lightness.
        if (s == 0)
        {
            r = l;
            g = l;
            b = l;
        }
        else
        {
            double v2;
            // v2 is the largest channel value and v1 the smallest. For h 0, s 1, l 0.5, v2 is 1
            // and v1 is 0, and the three HueToRgb calls below give red 1, 0, 0.
            if (l < 0.5)
                v2 = l * (1 + s);
            else
                v2 = l + s - s * l;

            var v1 = 2 * l - v2;

            r = HueToRgb(v1, v2, h + 1.0 / 3.0);
            g = HueToRgb(v1, v2, h);
            b = HueToRgb(v1, v2, h - 1.0 / 3.0);
        }

        // An alpha of exactly 1 needs no premultiplying.
        if (!premultiply || a == 1.0)
            return new HdrColor(r, g, b, a);

        return new HdrColor(r, g, b, a).Premultiply();
    }

    /// <summary>
    /// Maps a hue position to a channel value. After one wrap into 0..1 it rises from v1 to v2 over
    /// the first sixth, holds v2 up to one half, falls back to v1 by two thirds and stays v1 after
    /// that.
    /// </summary>
    private static double HueToRgb(double v1, double v2, double vH)
    {
        if (vH < 0)
            vH += 1;

        if (vH > 1)
            vH -= 1;

        if (6 * vH < 1)
            return (v1 + (v2 - v1) * 6 * vH);

        if (2 * vH < 1)
            return v2;

        if (3 * vH < 2)
            return v1 + (v2 - v1) * (2.0 / 3.0 - vH) * 6;

        return v1;
    }

    public static HdrColor HslToColor(Vector3 hsv, bool premultiply = false) =>
        HslToColor(new Vector4(hsv, 1.0), premultiply);

    public static Vector4 ToHsl(HdrColor color, bool premultiplied = false)
    {
        if (Math.Abs(color.A) < epsilon && premultiplied)
            return new Vector4(0, 0, 0, 0);

        double r, g, b;
        // Premultiplied input is divided by alpha first; an alpha near zero was already answered
        // above with all zeros.
        if (premultiplied && color.A != 1.0)
        {
            var mper = 1.0 / color.A;
            r = color.R * mper;
            g = color.G * mper;
            b = color.B * mper;
        }
        else
        {
            r = color.R;
            g = color.G;
            b = color.B;
        }

        var a = color.A;

        var min = Calc.Min(r, g, b);
        var max = Calc.Max(r, g, b);
        var delta = max - min;
        var l = (max + min) / 2;
        double h;
        double s;
        // Grey input has no hue or saturation, and both are reported as zero.
        if (delta == 0.0)
        {
            h = 0.0;
            s = 0.0;
        }
        else
        {
            if (l < 0.5)
                s = delta / (max + min);
            else
                s = delta / (2.0 - max - min);

            // Each d term measures how far a channel sits below the maximum, in sixths of a turn.
            // The hue is then offset by 0, 1/3 or 2/3 depending on which channel is largest. For r
            // 1, g 0, b 0.5 the raw hue is 0.583 - 0.667 = -0.083, hence the Calc.Wrap call with
            // 1.0.
            var dR = (((max - r) / 6.0) + (delta / 2.0)) / delta;
            var dG = (((max - g) / 6.0) + (delta / 2.0)) / delta;
            var dB = (((max - b) / 6.0) + (delta / 2.0)) / delta;
            if (r == max)
            {
                h = dB - dG;
            }
            else if (g == max)
            {
                h = 1.0 / 3.0 + dR - dB;
            }
            else
            {
                h = 2.0 / 3.0 + dG - dR;
            }
            h = Calc.Wrap(h, 1.0);
        }

        // Unlike ToHsv, none of these values is clamped.
        return new Vector4(h, s, l, a);
    }

    // http://stackoverflow.com/questions/359612/how-to-change-rgb-color-to-hsv

    public static HdrColor HsvToColor(Vector4 hsva, bool premultiply = false)
    {
        if (Math.Abs(hsva.W) < epsilon && premultiply)
            return new HdrColor(0, 0, 0, 0);

        double r, g, b;
        var h = hsva.X;
        var s = hsva.Y;
        var v = hsva.Z;
        var a = hsva.W;
        if (s == 0)
        {
            r = v;
            g = v;
            b = v;
        }
        else
        {
            // Scales hue to six sectors. Hue 1 lands on 6 and is folded back to sector 0.
            h *= 6;
            if (h >= 6)
                h -= 6;

            // i is the sector and h - i is the position within it. For hue 0.5, s 1, v 1 the
            // sector is 3, v1 is 0 and v2 is 1, which gives cyan 0, 1, 1.
            var i = Calc.Floor(h);

            var v1 = v * (1 - s);
            var v2 = v * (1 - s * (h - i));
            var v3 = v * (1 - s * (1 - (h - i)));

            if (i == 0)
            {
                r = v;
                g = v3;
                b = v1;
            }
            else if (i == 1)
            {
                r = v2;
                g = v;
                b = v1;
            }
            else if (i == 2)
            {
                r = v1;
                g = v;
                b = v3;
            }
            else if (i == 3)
            {
                r = v1;
                g = v2;
                b = v;
            }
            else if (i == 4)
            {
                r = v3;
                g = v1;
                b = v;
            }
            else
            {
                // This last branch takes sector 5 and any other value of i.
                r = v;
                g = v1;
                b = v2;
            }
        }

        if (!premultiply || a == 1)
            return new HdrColor(r, g, b, a);

        return new HdrColor(r, g, b, a).Premultiply();
    }

    public static HdrColor HsvToColor(Vector3 hsv, bool premultiply = false) =>
        HsvToColor(new Vector4(hsv, 1.0), premultiply);

    public static Vector4 ToHsv(HdrColor color, bool premultiplied = false)
    {
        if (Math.Abs(color.A) < epsilon && premultiplied)
            return new Vector4(0, 0, 0, 0);

        double r, g, b;
        if (premultiplied && color.A != 1.0)
        {
            var mper = 1.0 / color.A;
            r = color.R * mper;
            g = color.G * mper;
            b = color.B * mper;
        }
        else
        {
            r = color.R;
            g = color.G;
            b = color.B;
        }

        var a = color.A;

        var min = Calc.Min(r, g, b);
        var max = Calc.Max(r, g, b);
        var delta = max - min;
        var v = max;
        double h;
        double s;
        if (delta == 0.0)
        {
            h = 0.0;
            s = 0.0;
        }
        else
        {
            s = delta / max;

            var dR = (((max - r) / 6.0) + (delta / 2.0)) / delta;
            var dG = (((max - g) / 6.0) + (delta / 2.0)) / delta;
            var dB = (((max - b) / 6.0) + (delta / 2.0)) / delta;
            if (r == max)
            {
                h = dB - dG;
            }
            else if (g == max)
            {
                h = 1.0 / 3.0 + dR - dB;
            }
            else
            {
                h = 2.0 / 3.0 + dG - dR;
            }
            h = Calc.Wrap(h, 1.0);
        }

        // Hue, saturation and value are clamped into 0..1, while alpha passes through unchanged.
        return new Vector4(
            Calc.Clamp(h, 0, 1),
            Calc.Clamp(s, 0, 1),
            Calc.Clamp(v, 0, 1),
            a);
    }
}
