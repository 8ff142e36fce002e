/*
 * Tests the Calc helpers, the Fix53 fixed-point type, 2D and 3D vector rotation, and the rectangle
 * packer. Fix53 keeps a raw long where One is 2^21, bounded by ±(2^53 − 1) raw steps. So results
 * are compared with double arithmetic within one raw step, using F to build values from doubles.
 * Apply multiplies a row vector by the upper 3×3 of a Matrix4, so the 3D tests check matrices with
 * their own arithmetic.
 */
using System;
using System.Collections.Generic;
using Brivizo.Compression;
using Xunit;

namespace Brivizo.Tests
{
    public class NumericsTests
    {
        const double Step = 1.0 / 2097152; // 2^-21, one raw step of Fix53

        /// <summary>
        /// With false the argument is taken as a value: new Fix53(3L, false) equals F(3), while new
        /// Fix53(1L, true) in the overflow checks is a single raw step.
        /// </summary>
        static Fix53 F(double v) => new Fix53(v, false);

        /// <summary>
        /// The default tolerance is one raw step, 2^-21; callers widen it for functions like
        /// ExpFix.
        /// </summary>
        static void Near(double expected, Fix53 actual, double tolerance = Step) =>
            Assert.True(Math.Abs(expected - (double)actual) <= tolerance, $"expected {expected}, got {(double)actual}");

        // Row vector times matrix, as Vector2.Transform does in 2D.
        static Vector3 Apply(Vector3 v, Matrix4 m) => new Vector3(
            v.X * m.M11 + v.Y * m.M21 + v.Z * m.M31,
            v.X * m.M12 + v.Y * m.M22 + v.Z * m.M32,
            v.X * m.M13 + v.Y * m.M23 + v.Z * m.M33);

        /// <summary>
        /// Compares each component to 6 decimal places, enough for float-based matrices.
        /// </summary>
        static void Near(Vector3 expected, Vector3 actual)
        {
            Assert.Equal(expected.X, actual.X, 6);
            Assert.Equal(expected.Y, actual.Y, 6);
            Assert.Equal(expected.Z, actual.Z, 6);
        }

        [Fact]
        public void CalcClampWrapModLerpMinMaxRoundingAndCenter()
        {
            // The single-argument Clamp limits to [0, 1], so 2.0 becomes 1.0.
            Assert.Equal(1.0, Calc.Clamp(2.0));
            Assert.Equal(0, Calc.Clamp(-1, 0, 10));
            Assert.Equal(2.5f, Calc.Clamp(3f, 0f, 2.5f));

            // Wrap: [0, max) and [min, max), max exclusive.
            Assert.Equal(2, Calc.Wrap(-1, 3));
            Assert.Equal(0, Calc.Wrap(3, 3));
            // 7 in [2, 5) wraps back by the span of 3, giving 4. 370 in [-180, 180) loses 360,
            // giving 10.
            Assert.Equal(4, Calc.Wrap(7, 2, 5));
            Assert.Equal(1.5, Calc.Wrap(-0.5, 2.0));
            Assert.Equal(10.0, Calc.Wrap(370.0, -180.0, 180.0));
            // A zero max gives 0 rather than throwing, unlike Mod below.
            Assert.Equal(0, Calc.Wrap(5, 0));

            // Mod takes the sign of n, unlike %.
            Assert.Equal(2, Calc.Mod(-1, 3));
            Assert.Equal(-2, Calc.Mod(1, -3));
            Assert.Equal(1.5, Calc.Mod(-1.5, 3.0));
            Assert.Throws<ArgumentOutOfRangeException>(() => Calc.Mod(1, 0));

            Assert.Equal(3.0, Calc.Lerp(2.0, 4.0, 0.5));
            // Lerp does not clamp t: 2 + 1.5 × (4 − 2) = 5.
            Assert.Equal(5.0, Calc.Lerp(2.0, 4.0, 1.5));
            Assert.Equal(1, Calc.Min(3, 1, 2));
            Assert.Equal(3.0, Calc.Max(3.0, 1.0, 2.0));
            // Empty input returns the starting extreme without throwing: Double.MinValue for Max
            // and 255 for a byte Min.
            Assert.Equal(Double.MinValue, Calc.Max(new double[0]));
            Assert.Equal((byte)255, Calc.Min(new byte[0]));

            // Halves round upward; precision scales by powers of ten, negative ones to tens.
            Assert.Equal(3, Calc.Round(2.5));
            Assert.Equal(-2, Calc.Round(-2.5));
            // 1.235 at 2 places gives 1.24. A precision of -1 rounds to tens: 1234 gives 1230.
            Assert.Equal(1.24, Calc.RoundF(1.235, 2), 10);
            Assert.Equal(1230.0, Calc.RoundF(1234.0, -1));
            Assert.Equal(1.24, Calc.CeilingF(1.231, 2), 10);
            Assert.Equal(-1.24, Calc.FloorF(-1.231, 2), 10);

            // Center(10, 3) is (10 − 3) / 2 = 3.5. Floor gives 3, Ceiling gives 4, and Round gives
            // 4 because halves go up. Center(3, 10) is -3.5, so Truncate gives -3 and Floor gives
            // -4.
            Assert.Equal(3.5, Calc.Center(10, 3));
            Assert.Equal(3.0, Calc.Center(10, 3, CenterOptions.Floor));
            Assert.Equal(4.0, Calc.Center(10, 3, CenterOptions.Ceiling));
            Assert.Equal(4.0, Calc.Center(10, 3, CenterOptions.Round));
            Assert.Equal(-3.0, Calc.Center(3, 10, CenterOptions.Truncate));
            Assert.Equal(-4.0, Calc.Center(3, 10, CenterOptions.Floor));
        }

        [Fact]
        public void TryParseHexByteOrdersAndModes()
        {
            // Big endian reads an ordinary number; little endian pairs digits into bytes from the top.
            Assert.True(Calc.TryParseHex("1A3", 0, out int n, false));
            Assert.Equal(0x1A3, n);
            // The digits 12 34 56 78 are read as bytes with the lowest first, giving 0x78563412.
            Assert.True(Calc.TryParseHex("12345678", out n, 8, Endian.Little));
            Assert.Equal(0x78563412, n);
            // Eight digits are expected but four are given. The bytes AA and BB land in the upper
            // half in swapped order, and the lower half stays zero.
            Assert.True(Calc.TryParseHex("AABB", 0, out n, false, 8, Endian.Little));
            Assert.Equal(unchecked((int)0xBBAA0000), n);
            // Loose parsing stops at z and keeps ff, which is 255.
            Assert.True(Calc.TryParseHex("ffz", 0, out n, false));
            Assert.Equal(255, n);

            // Exact mode needs every digit; no digit at all fails in both modes.
            Assert.False(Calc.TryParseHex("1A3", out n, 4));
            Assert.False(Calc.TryParseHex("z", 0, out n, false));
            // A digit count of 9 is out of range for an int and throws rather than returning
            // false.
            Assert.Throws<ArgumentOutOfRangeException>(() => Calc.TryParseHex("1", 0, out n, false, 9));

            // The byte overload accepts one digit as well as two: "A" gives 10.
            Assert.True(Calc.TryParseHex("3F", out byte b));
            Assert.Equal(0x3F, b);
            Assert.True(Calc.TryParseHex("A", out b));
            Assert.Equal(10, b);
            // Starting at index 1 skips the x. With true both digits are required, so a lone A, or
            // A followed by z, fails.
            Assert.True(Calc.TryParseHex("xAB", 1, out b, true));
            Assert.Equal(0xAB, b);
            Assert.False(Calc.TryParseHex("xA", 1, out b, true));
            Assert.False(Calc.TryParseHex("xAz", 1, out b, true));

            // Loose mode: one digit followed by a non-hex character, or at the very end.
            Assert.True(Calc.TryParseHex("xAz", 1, out b, false));
            Assert.Equal(10, b);
            Assert.True(Calc.TryParseHex("xA", 1, out b, false));
            Assert.Equal(10, b);
            // Index 2 is the end of "xA", so there is no digit to read.
            Assert.False(Calc.TryParseHex("xA", 2, out b, false));
            Assert.False(Calc.TryParseHex("xz", 1, out b, false));
        }

        [Fact]
        public void CalcFix53Overloads()
        {
            // Floor goes toward negative infinity (-2.25 gives -3), Ceiling toward positive
            // infinity (-2.25 gives -2), Truncate toward zero. Round sends halves up, as for
            // doubles: -2.5 gives -2.
            Assert.Equal(F(2.25), Calc.Abs(F(-2.25)));
            Assert.Equal(F(-3), Calc.Floor(F(-2.25)));
            Assert.Equal(F(2), Calc.Floor(F(2.75)));
            Assert.Equal(F(-2), Calc.Ceiling(F(-2.25)));
            Assert.Equal(F(3), Calc.Ceiling(F(2.25)));
            Assert.Equal(F(2), Calc.Ceiling(F(2)));
            Assert.Equal(F(3), Calc.Round(F(2.5)));
            Assert.Equal(F(-2), Calc.Round(F(-2.5)));
            Assert.Equal(F(2), Calc.Round(F(2.25)));
            Assert.Equal(F(-2), Calc.Truncate(F(-2.75)));
            Assert.Equal(F(2), Calc.Truncate(F(2.75)));
            Assert.Equal(-1, Calc.Sign(F(-0.5)));
            Assert.Equal(0, Calc.Sign(Fix53.Zero));
            // Sign returns an int, while SignFix returns the sign as a Fix53.
            Assert.Equal(Fix53.One, Calc.SignFix(F(7)));

            // 1.5³ = 3.375 is a multiple of 2^-21, so the integer power is exact. ExpFix(2) only
            // has to land within four raw steps of e².
            Assert.Equal(F(3.375), Calc.PowFix(F(1.5), 3));
            Assert.Equal(F(2.25), Calc.PowFix(F(1.5), 2));
            Assert.Equal(Fix53.One, Calc.PowFix(F(1.5), 0));
            Assert.Equal(Fix53.MinusOne, Calc.PowFix(Fix53.MinusOne, 3));
            Near(Math.E * Math.E, Calc.ExpFix(2), 4 * Step);
            // A negative exponent gives the reciprocal of the positive power.
            Assert.Equal(F(0.0625), Calc.PowFix(F(4), -2));
            Near(1 / Math.E, Calc.ExpFix(-1), 4 * Step);

            Assert.Equal(F(2), Calc.Mod(F(-1), 3));
            // 1.5 mod -2 takes the divisor's sign: 1.5 − 2 = -0.5.
            Assert.Equal(F(-0.5), Calc.Mod(F(1.5), F(-2)));
            Assert.Throws<ArgumentOutOfRangeException>(() => Calc.Mod(F(1), Fix53.Zero));

            Assert.Equal(Fix53.One, Calc.Clamp(F(5)));
            // A null max leaves no upper bound, so only the -1 floor applies.
            Assert.Equal(Fix53.MinusOne, Calc.Clamp(F(-5), Fix53.MinusOne, null));
            Assert.Equal(F(0.5), Calc.Clamp(F(0.5)));
            Assert.Equal(F(1.5), Calc.Wrap(F(-0.5), F(2)));
            Assert.Equal(F(4), Calc.Wrap(F(7), F(2), F(5)));
            // Wrap by zero gives zero, as with ints.
            Assert.Equal(Fix53.Zero, Calc.Wrap(F(7), Fix53.Zero));
            Assert.Equal(F(1.5), Calc.Lerp(F(1), F(3), F(0.25)));
            // The overload taking a double t returns a double, 1 + 0.25 × 2 = 1.5.
            Assert.Equal(1.5, Calc.Lerp(F(1), F(3), 0.25));
            Assert.Equal(F(3), Calc.Max(F(1), F(3), F(-2)));
            Assert.Equal(F(-2), Calc.Min(F(1), F(3), F(-2)));
        }

        [Fact]
        public void Fix53ArithmeticMatchesDoubles()
        {
            // 1/3 is not a multiple of 2^-21 and gets rounded by F. -0.001 is smaller than most
            // steps of the grid, and 7 is a whole number.
            double[] values = { 1.5, -2.25, 1.0 / 3, 1000.125, -0.001, 7 };
            foreach (var x in values)
            {
                foreach (var y in values)
                {
                    // Inputs are rounded to the raw step first, so compare with the rounded doubles.
                    double a = (double)F(x), b = (double)F(y);
                    Near(a + b, F(x) + F(y));
                    Near(a - b, F(x) - F(y));
                    Near(a * b, F(x) * F(y));
                    Near(a / b, F(x) / F(y));
                    Near(a % b, F(x) % F(y));
                }
            }

            // These values are exact on the 2^-21 grid, so equality holds: 1.5 − 2.25 + 1.5 =
            // 0.75.
            Assert.Equal(F(0.75), F(1.5) + F(-2.25) + F(1.5));
            Assert.Equal(F(-3.375), F(1.5) * F(-2.25));
            Assert.Equal(F(-1.5), F(-2.25) / F(1.5));
            // Fix53 % keeps the dividend's sign like C# %: -2.25 % 1.5 is -0.75, unlike Calc.Mod.
            Assert.Equal(F(-0.75), F(-2.25) % F(1.5));
            var i = F(1.5);
            // ++ adds one whole unit, not one raw step: 1.5 becomes 2.5.
            i++;
            Assert.Equal(F(2.5), i);
            Assert.True(F(-2.25) < F(1.5) && F(1.5) > F(-2.25) && !(F(1.5) < F(1.5)));
            // One is 2^21 raw, matching Step.
            Assert.Equal(2097152L, Fix53.One.Raw);
            Assert.Equal(F(3), new Fix53(3L, false));
            Near(Math.E, Fix53.E, Step / 2);

            // The range is what a double holds exactly: raw ±(2^53 - 1).
            Assert.Equal((double)(long)9007199254740991L / 2097152, (double)Fix53.MaxValue);
            Assert.Equal(-(double)Fix53.MaxValue, (double)Fix53.MinValue);
            // One raw step past either end throws instead of wrapping. 1e6 × 1e6 = 1e12 is far
            // above the maximum of about 2^32 ≈ 4.29e9.
            Assert.Throws<OverflowException>(() => Fix53.MaxValue + new Fix53(1L, true));
            Assert.Throws<OverflowException>(() => Fix53.MinValue - new Fix53(1L, true));
            Assert.Throws<OverflowException>(() => F(1e6) * F(1e6));
            // A NaN cast throws OverflowException, and division by zero throws
            // DivideByZeroException.
            Assert.Throws<OverflowException>(() => (Fix53)double.NaN);
            Assert.Throws<DivideByZeroException>(() => F(1) / Fix53.Zero);
            // Flooring MinValue or ceiling MaxValue would step outside the range, so both throw.
            Assert.Throws<OverflowException>(() => Calc.Floor(Fix53.MinValue));
            Assert.Throws<OverflowException>(() => Calc.Ceiling(Fix53.MaxValue));
        }

        [Fact]
        public void VectorMathRotations()
        {
            var right = new Vector2(1, 0);
            // A quarter turn takes (1, 0) to (0, 1). The matrix route takes (0, 2) to (-2, 0) for
            // the same positive angle.
            var turned = VectorMath.RotateVector(right, Math.PI / 2);
            Assert.Equal(0, turned.X, 6);
            Assert.Equal(1, turned.Y, 6);
            turned = Vector2.Transform(new Vector2(0, 2), Matrix4.CreateRotationZ((float)(Math.PI / 2)));
            Assert.Equal(-2, turned.X, 6);
            Assert.Equal(0, turned.Y, 6);

            // A quarter turn apart: each origin adds 90 degrees to the angle from +X, wrapped into [-pi, pi].
            var down = new Vector2(0, -1);
            Assert.Equal(-Math.PI / 2, down.GetRotation(RotationOrigin.Left), 6);
            Assert.Equal(0, down.GetRotation(RotationOrigin.Bottom), 6);
            Assert.Equal(Math.PI / 2, down.GetRotation(RotationOrigin.Right), 6);
            // Top lands on the ±π boundary, so only the magnitude is compared.
            Assert.Equal(Math.PI, Math.Abs(down.GetRotation(RotationOrigin.Top)), 6);
            // For (1, 0), Bottom gives π/2. Top gives π + π/2 = 3π/2, which wraps to -π/2.
            Assert.Equal(Math.PI / 2, right.GetRotation(RotationOrigin.Bottom), 6);
            Assert.Equal(-Math.PI / 2, right.GetRotation(RotationOrigin.Top), 6);

            // AngleBetween is signed, so swapping the arguments flips the sign. AbsAngleBetween
            // ignores the vectors' lengths, 3 and 2.
            Assert.Equal(Math.PI / 2, VectorMath.AngleBetween(new Vector2(0, 1), right), 6);
            Assert.Equal(-Math.PI / 2, VectorMath.AngleBetween(right, new Vector2(0, 1)), 6);
            Assert.Equal(Math.PI / 2, VectorMath.AbsAngleBetween(new Vector2(0, 3), new Vector2(2, 0)), 6);

            // 3D: the matrix turns up onto the vector, about the axis up x vector.
            var up = new Vector3(0, 1, 0);
            var x = new Vector3(1, 0, 0);
            // Mapping up onto x is a quarter turn about up × x = (0, 0, -1). So x goes to -up, and
            // the z axis stays put.
            var m = VectorMath.MatrixFromVector(x, up);
            Near(x, Apply(up, m));
            Near(new Vector3(0, -1, 0), Apply(x, m));
            Near(new Vector3(0, 0, 1), Apply(new Vector3(0, 0, 1), m));
            var diagonal = new Vector3(Math.Sqrt(0.5), Math.Sqrt(0.5), 0);
            Near(diagonal, Apply(up, VectorMath.MatrixFromVector(diagonal, up)));
            // Opposite vectors have a zero cross product, yet the matrix must still reverse the
            // vector. Both the up and x cases are checked.
            Near(-up, Apply(up, VectorMath.MatrixFromVector(-up, up)));
            Near(-x, Apply(x, VectorMath.MatrixFromVector(-x, x)));
            // A quarter turn about z takes x to y. M44 stays 1.
            var about = Matrix4.CreateFromAxisAngle(new Vector3(0, 0, 1), (float)(Math.PI / 2));
            Near(new Vector3(0, 1, 0), Apply(x, about));
            Assert.Equal(1.0, about.M44);
        }

        [Fact]
        public void RectanglePackerPlacesWithoutOverlap()
        {
            var items = new List<Rectangle>
            {
                new Rectangle(0, 0, 10, 20), new Rectangle(0, 0, 30, 5),
                new Rectangle(0, 0, 15, 15), new Rectangle(0, 0, 8, 8),
            };
            var bin = new Rectangle(0, 0, 32, 64);
            // Pack returns the placed rectangles in input order with their sizes kept.
            var packed = new RectanglePacker(bin, items).Pack();

            Assert.Equal(items.Count, packed.Count);
            for (var i = 0; i < packed.Count; i++)
            {
                // Input order and sizes are kept.
                Assert.Equal(items[i].Width, packed[i].Width);
                Assert.Equal(items[i].Height, packed[i].Height);
                Assert.True(bin.Contains(packed[i]));
                for (var j = 0; j < i; j++)
                {
                    var a = packed[i];
                    var b = packed[j];
                    // The test uses strict inequalities, so rectangles sharing an edge do not
                    // count as overlapping.
                    Assert.False(a.Left < b.Right && b.Left < a.Right && a.Top < b.Bottom && b.Top < a.Bottom,
                        $"items {j} and {i} overlap");
                }
            }

            // The fitted bin has area 2048, while the items cover 200 + 150 + 225 + 64 = 639.
            var fitted = RectanglePacker.FitLowestPowerOf2(items);
            Assert.Equal(2048, fitted.Size.Width * fitted.Size.Height);

            // Too tall for the bin: null. Too wide: the packer's own exception.
            Assert.Null(new RectanglePacker(20, 20, new List<Rectangle> { new Rectangle(0, 0, 5, 30) }).Pack());
            Assert.Throws<RectanglePackerException>(
                () => new RectanglePacker(20, 20, new List<Rectangle> { new Rectangle(0, 0, 30, 5) }).Pack());

            // A bin away from the origin packs as one at it, with positions relative to the bin.
            var placed = new RectanglePacker(new Rectangle(100, 50, 64, 64), new List<Rectangle>
            {
                new Rectangle(0, 0, 30, 20), new Rectangle(0, 0, 20, 20),
                new Rectangle(0, 0, 25, 10), new Rectangle(0, 0, 10, 10),
            }).Pack();
            // Placements are relative to the bin, not offset by (100, 50). The 30×20 goes at (0,
            // 0) and the 20×20 beside it at (30, 0). The 25×10 goes below the first at (0, 20),
            // and the 10×10 fills the top row at (50, 0).
            Assert.Equal(new[] { new Rectangle(0, 0, 30, 20), new Rectangle(30, 0, 20, 20),
                new Rectangle(0, 20, 25, 10), new Rectangle(50, 0, 10, 10) }, placed);
        }
    }
}
