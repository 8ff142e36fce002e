namespace Brivizo;

/// <summary>
/// Selects how <see cref="HdrColor.Lerp(HdrColor, HdrColor, double, ColorLerpMode, bool)"/> interpolates between two colours.
/// </summary>
public enum ColorLerpMode {
    /// <summary>
    /// Interpolates each channel of the sRGB encoded values directly.
    /// </summary>
    Rgb,
    /// <summary>
    /// Expands both colours to linear light (<see cref="ColorSpace.ExpandSrgb(HdrColor)"/>), interpolates there and
    /// compresses the result back to sRGB.
    /// </summary>
    LinearRgb,
}
