/*
 * Tests the Color byte colour and the HdrColor double colour: construction, hex and name parsing,
 * clamping operators, interpolation in gamma and linear light, and premultiplied alpha. It also
 * covers HSL and HSV conversion and the sRGB and gamma transfer curves. The Near helpers allow for
 * rounding: a byte tolerance per channel for Color, six decimal places for Vector4, and HdrColor
 * compared through Vector4. Most checks either compare a conversion with a worked result or
 * compare the input with itself after a round trip.
 */
using System;
using Xunit;

namespace Brivizo.Tests
{
    public class ColorTests
    {
        /// <summary>
        /// Passes only when every channel, alpha included, is within the tolerance; the message
        /// shows both colours.
        /// </summary>
        static void Near(Color expected, Color actual, int tolerance = 1)
        {
            Assert.True(Math.Abs(expected.R - actual.R) <= tolerance && Math.Abs(expected.G - actual.G) <= tolerance
                && Math.Abs(expected.B - actual.B) <= tolerance && Math.Abs(expected.A - actual.A) <= tolerance,
                $"expected {expected}, got {actual}");
        }

        static void Near(Vector4 expected, Vector4 actual)
        {
            Assert.Equal(expected.X, actual.X, 6);
            Assert.Equal(expected.Y, actual.Y, 6);
            Assert.Equal(expected.Z, actual.Z, 6);
            Assert.Equal(expected.W, actual.W, 6);
        }

        static void Near(HdrColor expected, HdrColor actual) =>
            Near(new Vector4(expected.R, expected.G, expected.B, expected.A), new Vector4(actual.R, actual.G, actual.B, actual.A));

        [Fact]
        public void BuildParseNameAndOperators()
        {
            // Packed layout 0xAABBGGRR; bytes, floats and doubles build the same colour.
            var c = new Color(0x11223344);
            Assert.Equal((0x44, 0x33, 0x22, 0x11), (c.R, c.G, c.B, c.A));
            // Float and double channels scale by 255: 0.5 gives 127.5, which comes out as 127. The
            // three-argument forms set alpha to 255.
            Assert.Equal(new Color(255, 127, 0), new Color(1f, 0.5f, 0f));
            Assert.Equal(new Color(255, 127, 0), new Color(1.0, 0.5, 0.0));
            // Every byte channel is cut to its byte: red no longer spills into green.
            Assert.Equal((44, 0, 0, 255), (new Color(300, 0, 0).R, new Color(300, 0, 0).G, new Color(300, 0, 0).B, new Color(300, 0, 0).A));
            Assert.Equal(new Color(44, 44, 44, 44), new Color(300, 300, 300, 300));

            // Hex: '#', '0x', a custom prefix, shorthand, alpha and bad input.
            Assert.True(Color.FromHex("#ff8000", out c));
            Assert.Equal(new Color(255, 128, 0), c);
            // Spaces around the text are ignored, and eight digits read as red, green, blue,
            // alpha.
            Assert.True(Color.FromHex(" 0x10203040 ", out c));
            Assert.Equal(new Color(0x10, 0x20, 0x30, 0x40), c);
            // With a custom prefix, the three-digit shorthand doubles each digit: f, 8 and 0 give
            // FF, 88 and 00.
            Assert.True(Color.FromHex("$f80", "$", out c));
            Assert.Equal(new Color(255, 136, 0), c);
            Assert.Equal(new Color(255, 136, 0), Color.FromHex("ff8800"));
            // On bad input the out overload returns false and sets TransparentBlack, while the
            // returning overload gives Black.
            Assert.False(Color.FromHex("#zz0000", out c));
            Assert.Equal(Color.TransparentBlack, c);
            Assert.Equal(Color.Black, Color.FromHex("nothex"));

            var teal = new Color(12, 200, 180, 90);
            // Hex output is uppercase in RGBA order, so 12, 200, 180 and 90 give 0C, C8, B4 and
            // 5A. ToRGBHex drops alpha, and without an argument it has no prefix.
            Assert.Equal("#0CC8B45A", teal.ToRGBAHex("#"));
            Assert.Equal("0CC8B4", teal.ToRGBHex());
            Assert.Equal(teal, Color.FromHex(teal.ToRGBAHex("#")));

            Assert.Equal(Color.CornflowerBlue, Color.FromName("CornflowerBlue"));
            // Name lookup ignores case, and an unknown name gives null rather than a colour.
            Assert.Equal(new Color(100, 149, 237), Color.FromName("cornflowerblue"));
            Assert.Null(Color.FromName("no-such-colour"));

            // The operators clamp to the byte range instead of wrapping.
            Assert.Equal(new Color(255, 200, 0, 255), new Color(200, 100, 0) + new Color(100, 100, 0));
            // 100 - 200 clamps to 0 while 50 - 10 = 40, and the two alphas cancel to 0.
            Assert.Equal(new Color(0, 40, 0, 0), new Color(100, 50, 0) - new Color(200, 10, 0));
            Assert.Equal(new Color(200, 255, 0, 255), new Color(100, 200, 0) * 2.0);
            Assert.Equal(new Color(200, 255, 0, 255), 2.0 * new Color(100, 200, 0));
            Assert.Equal(new Color(200, 255, 0, 255), new Color(100, 200, 0) / 0.5);
            // Colour-by-colour operators work on channel fractions: 100 / 50 = 2 clamps to 255. In
            // the product below, red is 255/255 × 127/255, which gives 127 again.
            Assert.Equal(new Color(255, 0, 0, 255), new Color(100, 0, 0) / new Color(50, 0, 0));
            Assert.Equal(new Color(127, 0, 0, 255), new Color(255, 255, 0) * new Color(127, 0, 0));
        }

        [Fact]
        public void LerpMixPremultiplyUnmultiply()
        {
            // Halfway from 0 to 255 is 127.5, which comes out as 127.
            Assert.Equal(new Color(127, 127, 127), Color.Lerp(Color.Black, Color.White, 0.5));
            Assert.Equal(Color.White, Color.Black.Mix(Color.White, 1));
            // In linear light, the midpoint of black and white is brighter once compressed to sRGB.
            Assert.Equal(new Color(187, 187, 187), Color.Lerp(Color.Black, Color.White, 0.5, ColorLerpMode.LinearRgb));
            Assert.Equal(new Color(127, 127, 127), Color.Lerp(Color.Black, Color.White, 0.5, ColorLerpMode.Rgb));

            // Straight inputs: a transparent colour adds no hue; premultiplied inputs mix channel-wise.
            var clearBlue = new Color(0, 0, 255, 0);
            // Mix goes halfway by default, so alpha is 127. The clear blue's zero alpha keeps it
            // from adding any blue, and red stays 255.
            Assert.Equal(new Color(255, 0, 0, 127), Color.Red.Mix(clearBlue));
            // Premultiplied channels average directly: (255 + 0) / 2 for red and (0 + 255) / 2 for
            // blue both give 127.
            Assert.Equal(new Color(127, 0, 127, 127), Color.Red.Mix(clearBlue, 0.5, premultiplied: true));
            Assert.Equal(Color.Lerp(Color.Red, clearBlue, 0.25, true), Color.Red.Mix(clearBlue, 0.25, true));
            // Linear mode keeps premultiplied output premultiplied: unmultiplied it is the straight result.
            var straight = HdrColor.Lerp(new HdrColor(1, 0, 0, 1), new HdrColor(0, 0, 1, 0.5), 0.5, ColorLerpMode.LinearRgb);
            // This is the same blue premultiplied: its 0.5 alpha halves the blue channel to 0.5.
            var premul = HdrColor.Lerp(new HdrColor(1, 0, 0, 1), new HdrColor(0, 0, 0.5, 0.5), 0.5, ColorLerpMode.LinearRgb, true);
            Near(straight, premul.Unmultiply());
            // Alpha is the plain midpoint of 1 and 0.5.
            Assert.Equal(0.75, premul.A, 9);

            // Half-transparent straight colour: Premultiply scales by alpha and Unmultiply restores it.
            var c = new Color(200, 100, 50, 128);
            // 128/255 is about 0.502, so 200, 100 and 50 become 100, 50 and 25, with alpha kept.
            var p = c.Premultiply();
            Assert.Equal(new Color(100, 50, 25, 128), p);
            // Building from the packed straight value with premultiplied set to false gives the
            // same premultiplied colour.
            Assert.Equal(p, new Color(c.Packed, premultiplied: false));
            Assert.Equal(128, p.Unmultiply().A);
            Near(c, p.Unmultiply());
            // Zero alpha gives transparent black back.
            Assert.Equal(Color.TransparentBlack, Color.TransparentBlack.Unmultiply());
            // Doubles unmultiply exactly: 0.4 / 0.5 = 0.8.
            Near(new HdrColor(0.8, 0.4, 0.2, 0.5), new HdrColor(0.4, 0.2, 0.1, 0.5).Unmultiply());
        }

        [Fact]
        public void HslAndHsvRoundTrips()
        {
            // Results hold hue, saturation, lightness or value, and alpha. Hue is a fraction of a
            // turn: cyan's 180° is 0.5 and the pink's 330° is 330/360.
            Near(new Vector4(0, 1, 0.5, 1), ColorHelper.ToHsl(new HdrColor(1, 0, 0, 1)));
            Near(new Vector4(0.5, 1, 1, 1), ColorHelper.ToHsv(new HdrColor(0, 1, 1, 1)));
            Near(new Vector4(330.0 / 360, 1, 1, 1), ColorHelper.ToHsv(new HdrColor(1, 0, 0.5, 1)));

            var colours = new[] {
                new HdrColor(1, 0, 0, 1), new HdrColor(0, 1, 1, 1), new HdrColor(0.5, 0.5, 0.5, 1),
                new HdrColor(0.2, 0.4, 0.6, 1), new HdrColor(0.9, 0.7, 0.1, 0.5), new HdrColor(0.3, 0.1, 0.8, 0.25),
            };
            foreach (var c in colours) {
                // Both models round-trip each colour, alpha included, to six decimals, covering
                // grey, saturated and part-transparent inputs.
                Near(c, ColorHelper.HslToColor(ColorHelper.ToHsl(c)));
                Near(c, ColorHelper.HsvToColor(ColorHelper.ToHsv(c)));
                // With premultiply the colour channels carry alpha, and reading them as premultiplied undoes it.
                var hsl = ColorHelper.HslToColor(ColorHelper.ToHsl(c), premultiply: true);
                Near(c.Premultiply(), hsl);
                Near(ColorHelper.ToHsl(c), ColorHelper.ToHsl(hsl, premultiplied: true));
                var hsv = ColorHelper.HsvToColor(ColorHelper.ToHsv(c), premultiply: true);
                Near(c.Premultiply(), hsv);
                Near(ColorHelper.ToHsv(c), ColorHelper.ToHsv(hsv, premultiplied: true));
            }

            // Alpha, not lightness or value, decides a fully transparent premultiplied result.
            Near(new HdrColor(0, 0, 0, 1), ColorHelper.HslToColor(new Vector4(0, 0, 0, 1), true));
            Near(new HdrColor(0, 0, 0, 1), ColorHelper.HsvToColor(new Vector4(0.3, 1, 0, 1), true));
            Near(new HdrColor(0, 0, 0, 0), ColorHelper.HslToColor(new Vector4(0.3, 1, 0.5, 0), true));
            Near(new HdrColor(0, 0, 0, 0), ColorHelper.HsvToColor(new Vector4(0.3, 1, 1, 0), true));
            // The Vector3 overload takes no alpha and gives 1. Zero saturation leaves hue 0.7
            // without effect, and value 0.5 becomes mid grey.
            Near(new HdrColor(0.5, 0.5, 0.5, 1), ColorHelper.HsvToColor(new Vector3(0.7, 0, 0.5)));
        }

        [Fact]
        public void ColorSpaceRoundTrips()
        {
            // ExpandSrgb(0.5) is ((0.5 + 0.055) / 1.055)^2.4 ≈ 0.214041 on the sRGB curve, while
            // 0.01 falls on its straight segment near zero and is just divided by 12.92.
            Assert.Equal(0.214041, ColorSpace.ExpandSrgb(0.5), 6);
            Assert.Equal(0.01 / 12.92, ColorSpace.ExpandSrgb(0.01), 12);
            // The gamma pair is a plain 2.2 power. Both pairs round-trip the listed values,
            // including 0.04 near the point where the sRGB segment meets the curve.
            Assert.Equal(Math.Pow(0.5, 2.2), ColorSpace.ExpandGamma(0.5), 12);
            foreach (var v in new[] { 0.0, 0.01, 0.04, 0.3, 0.5, 1.0 }) {
                Assert.Equal(v, ColorSpace.CompressSrgb(ColorSpace.ExpandSrgb(v)), 9);
                Assert.Equal(v, ColorSpace.CompressGamma(ColorSpace.ExpandGamma(v)), 9);
            }

            var hdr = new HdrColor(0.02, 0.5, 0.9, 0.4);
            var expanded = ColorSpace.ExpandSrgb(hdr);
            Assert.True(expanded.G < hdr.G && expanded.B < hdr.B);
            // Only the colour channels change; alpha passes through as it is.
            Assert.Equal(0.4, expanded.A);
            Near(hdr, ColorSpace.CompressSrgb(expanded));
            Near(hdr, ColorSpace.CompressGamma(ColorSpace.ExpandGamma(hdr)));

            // Colour bytes lose some precision in linear light, but come back within two steps.
            var c = new Color(200, 128, 64, 77);
            // 200/255 ≈ 0.784 expands to about 0.578, giving 147; 128 and 64 drop to 55 and 13,
            // and alpha 77 is kept.
            Assert.Equal(new Color(147, 55, 13, 77), ColorSpace.ExpandSrgb(c));
            Near(c, ColorSpace.CompressSrgb(ColorSpace.ExpandSrgb(c)), 2);
            Near(c, ColorSpace.CompressGamma(ColorSpace.ExpandGamma(c)), 2);
        }
    }
}
