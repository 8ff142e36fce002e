/*
 * Converts color values between encoded and linear intensity, using either a plain 2.2 power curve
 * (Gamma) or the piecewise sRGB curve (Srgb). Expand goes from encoded to linear and Compress goes
 * back. The Color and HdrColor overloads work through the Vector3 overloads and leave alpha
 * unchanged. Color is widened to HdrColor for the math and then cast back.
 */
using System.Diagnostics.CodeAnalysis;

namespace Brivizo;

public static class ColorSpace
{
    public const double Gamma = 2.2;
    /// <summary>
    /// Equal to 1 / 2.2, so CompressGamma undoes ExpandGamma.
    /// </summary>
    public const double InvGamma = 0.45454545454545453;

    /// <summary>
    /// Per-component copies of the scalar constants for the vector overloads; 0.4166... is 1 / 2.4.
    /// </summary>
    private static readonly Vector2 vec2Gamma = new Vector2(Gamma);
    private static readonly Vector3 vec3Gamma = new Vector3(Gamma);
    private static readonly Vector2 vec2GammaInv = new Vector2(InvGamma);
    private static readonly Vector3 vec3GammaInv = new Vector3(InvGamma);
    private static readonly Vector2 vec2SrgbThreshold = new Vector2(0.04045);
    private static readonly Vector2 vec2SrgbPow = new Vector2(2.4);
    private static readonly Vector3 vec3SrgbThreshold = new Vector3(0.04045);
    private static readonly Vector3 vec3SrgbPow = new Vector3(2.4);
    private static readonly Vector2 vec2SrgbInvThreshold = new Vector2(0.0031308);
    private static readonly Vector2 vec2SrgbInvPow = new Vector2(0.4166666666666667);
    private static readonly Vector3 vec3SrgbInvThreshold = new Vector3(0.0031308);
    private static readonly Vector3 vec3SrgbInvPow = new Vector3(0.4166666666666667);

    public static Color ExpandGamma(Color val) =>
        (Color)ExpandGamma((HdrColor)val);

    public static HdrColor ExpandGamma(HdrColor val)
    {
        var res = ExpandGamma((Vector3)val);
        return new HdrColor(res.X, res.Y, res.Z, val.A);
    }

    public static Color CompressGamma(Color val) => 
        (Color)CompressGamma((HdrColor)val);

    public static HdrColor CompressGamma(HdrColor val)
    {
        var res = CompressGamma((Vector3)val);
        return new HdrColor(res.X, res.Y, res.Z, val.A);
    }

    public static Color ExpandSrgb(Color val) =>
        (Color)ExpandSrgb((HdrColor)val);

    public static HdrColor ExpandSrgb(HdrColor val)
    {
        var res = ExpandSrgb((Vector3)val);
        return new HdrColor(res.X, res.Y, res.Z, val.A);
    }

    public static Color CompressSrgb(Color val) =>
        (Color)CompressSrgb((HdrColor)val);

    public static HdrColor CompressSrgb(HdrColor val)
    {
        var res = CompressSrgb((Vector3)val);
        return new HdrColor(res.X, res.Y, res.Z, val.A);
    }

    public static double ExpandGamma(double val) =>
        Math.Pow(val, Gamma);

    public static Vector2 ExpandGamma(Vector2 val) =>
        Vector2.Pow(val, vec2Gamma);

    public static Vector3 ExpandGamma(Vector3 val) =>
        Vector3.Pow(val, vec3Gamma);

    public static double CompressGamma(double val) =>
        Math.Pow(val, InvGamma);

    public static Vector2 CompressGamma(Vector2 val) =>
        Vector2.Pow(val, vec2GammaInv);

    public static Vector3 CompressGamma(Vector3 val) =>
        Vector3.Pow(val, vec3GammaInv);

    public static double ExpandSrgb(double val)
    {
        // Below the threshold the curve is linear, and above it the curve is a power of 2.4. For
        // 0.5 the result is (0.555 / 1.055)^2.4, about 0.214.
        if (val < 0.04045)
            return val / 12.92;
        return Math.Pow((val + 0.055) / 1.055, 2.4);
    }

    public static Vector2 ExpandSrgb(Vector2 val)
    {
        // The whole vector takes one branch, chosen by the vector's < operator against the
        // threshold vector, rather than each component choosing its own.
        if (val < vec2SrgbThreshold)
            return val / 12.92;
        return Vector2.Pow((val + 0.055) / 1.055, vec2SrgbPow);
    }

    public static Vector3 ExpandSrgb(Vector3 val)
    {
        if (val < vec3SrgbThreshold)
            return val / 12.92;
        return Vector3.Pow((val + 0.055) / 1.055, vec3SrgbPow);
    }

    public static double CompressSrgb(double val)
    {
        // This is the inverse of ExpandSrgb. Its threshold matches the linear part, since 0.04045
        // / 12.92 is about 0.00313.
        if (val < 0.0031308)
            return val * 12.92;
        return 1.055 * Math.Pow(val, 0.4166666666666667) - 0.055;
    }

    public static Vector2 CompressSrgb(Vector2 val)
    {
        if (val < vec2SrgbInvThreshold)
            return val * 12.92;
        return 1.055 * Vector2.Pow(val, vec2SrgbInvPow) - 0.055;
    }

    public static Vector3 CompressSrgb(Vector3 val)
    {
        if (val < vec3SrgbInvThreshold)
            return val * 12.92;
        return 1.055 * Vector3.Pow(val, vec3SrgbInvPow) - 0.055;
    }
}
