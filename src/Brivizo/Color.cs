using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Text;
using Brivizo.Serialization.Streaming;

namespace Brivizo;

/// <summary>
/// Represents a premultiplied color in the non-linear sRGB space.
/// <para>Note that packedColor values of this type are premultiplied, not straight like most image formats (PNG, BMP, etc.).</para>
/// </summary>
[DefaultMemberReflectability(MemberReflectability.PublicAndProtected)]
public readonly struct Color : IMappable<Color>, IMappable, IJsonStreamWriter {
    /// <summary>
    ///     The packed color value.
    /// </summary>
    [PreserveName]
    private readonly int packed;

    /// <summary>
    ///     Constructs a new color from a packed value in the R8G8B8A8 format.
    /// </summary>
    /// <param name="value">The packed color value, by default premultiplied.</param>
    /// <param name="premultiplied">If <c>false</c>, multiplies the color by its alpha after assignment.</param>
    /// <remarks>The color is automatically multiplied by its alpha, so if you take a normal packed color value, set the premultiplied arg to false.</remarks>
    public Color(int value, bool premultiplied = true) {
        // A premultiplied value is kept bit for bit. The named colour fields, FromName and
        // GetRandomNamed rely on this, because they all pass through this path.
        if (premultiplied) {
            packed = value;
        } else {
            // Unpack the straight value using the same byte layout as the R, G, B and A getters.
            // Red is the lowest byte and alpha the highest.
            byte r = (byte)(value & 0xFF);
            byte g = (byte)((value >> 8) & 0xFF);
            byte b = (byte)((value >> 16) & 0xFF);
            byte a = (byte)((value >> 24) & 0xFF);

            // norm is alpha as a fraction, e.g. a = 128 gives 128 / 255 ≈ 0.502. Multiplying the
            // opaque copy by it scales the colour channels and also turns its alpha of 255 back
            // into roughly the original alpha.
            var norm = a / 255.0;
            packed = (new Color(r, g, b) * norm).packed;
        }
    }

    /// <summary>
    ///     Gets the packed value of the color.
    /// </summary>
    public int Packed {
        get => packed;
    }

    /// <summary>
    ///     Gets the red component of the color
    /// </summary>
    public byte R {
        // Byte layout is 0xAABBGGRR with red in the lowest byte: packed 0x11223344 gives R = 0x44
        // and A = 0x11.
        get => (byte)(packed & 0xFF);
    }

    /// <summary>
    ///     Gets the green component of the color
    /// </summary>
    public byte G {
        get => (byte)((packed >> 8) & 0xFF);
    }

    /// <summary>
    ///     Gets the blue component of the color
    /// </summary>
    public byte B {
        get => (byte)((packed >> 16) & 0xFF);
    }

    /// <summary>
    ///     Gets the alpha component of the color
    /// </summary>
    public byte A {
        // The shift is arithmetic on a negative packed value, so the mask is what keeps alpha
        // within 0..255.
        get => (byte)((packed >> 24) & 0xFF);
    }

    /// <summary>
    ///     Constructs a new color from a packed value in the R8G8B8A8 format.
    /// </summary>
    /// <param name="value">The packed color value, by default premultiplied.</param>
    /// <param name="premultiplied">If <c>false</c>, multiplies the color by its alpha after assignment.</param>
    /// <remarks>The color is automatically multiplied by its alpha, so if you take a normal packed color value, set the premultiplied arg to false.</remarks>
    public Color(uint value, bool premultiplied = true)
        : this((int)value, premultiplied) {
    }

    /// <summary>
    ///     Constructs a new color from red, green, blue and alpha byte values
    /// </summary>
    /// <param name="r">The red component.</param>
    /// <param name="g">The green component.</param>
    /// <param name="b">The blue component.</param>
    /// <param name="a">The alpha component.</param>
    public Color(int r, int g, int b, int a = 255) {
        // Each channel is masked, so only its low byte survives: g = 300 keeps 300 & 0xFF = 44 as
        // green.
        packed = r & 0xFF;
        // Shift binds tighter than &, so the value is shifted into place first and then cut down
        // to its byte. The uint cast keeps a negative input from sign-extending before the mask.
        packed |= (int)((uint)g << 8 & 0x00_00ff_00);
        packed |= (int)((uint)b << 16 & 0x00_ff_00_00);
        packed |= (int)((uint)a << 24 & 0xff_00_00_00);
    }

    /// <summary>
    ///     Constructs a new color from red, green, blue and alpha byte values
    /// </summary>
    /// <param name="r">The red component.</param>
    /// <param name="g">The green component.</param>
    /// <param name="b">The blue component.</param>
    /// <param name="a">The alpha component.</param>
    public Color(float r, float g, float b, float a = 1f)
        : this((int)(Calc.Clamp(r, 0f, 1f) * 255), (int)(Calc.Clamp(g, 0f, 1f) * 255), (int)(Calc.Clamp(b, 0f, 1f) * 255), (int)(Calc.Clamp(a, 0f, 1f) * 255)) {
    }

    /// <summary>
    ///     Constructs a new color from red, green, blue and alpha byte values
    /// </summary>
    /// <param name="r">The red component.</param>
    /// <param name="g">The green component.</param>
    /// <param name="b">The blue component.</param>
    /// <param name="a">The alpha component.</param>
    public Color(double r, double g, double b, double a = 1)
        : this((int)(Calc.Clamp(r, 0, 1) * 255), (int)(Calc.Clamp(g, 0, 1) * 255), (int)(Calc.Clamp(b, 0, 1) * 255), (int)(Calc.Clamp(a, 0, 1) * 255)) {
    }

    public override string ToString() => $"[Color: R={R}, G={G}, B={B}, A={A}]";

    /// <summary>
    ///     Unboxes an integer as a color. This assumes the integer is not premultiplied!
    /// </summary>
    /// <param name="value">The value.</param>
    /// <returns></returns>
    public static implicit operator Color(int value) => new(value, false);

    /// <summary>
    ///     Unboxes an unsigned integer as a color. This assumes the integer is not premultiplied!
    /// </summary>
    /// <param name="value">The value.</param>
    public static implicit operator Color(uint value) => new(value, false);

    /// <summary>
    /// Implicitly casts a Color to an HdrColor.
    /// </summary>
    /// <param name="c"></param>
    /// <returns></returns>
    public static implicit operator HdrColor(Color c)
        => new(c.packed, true);

    /// <summary>
    ///     Multiplies a color by a number.
    /// </summary>
    /// <remarks>Note that colors are clamped to 255, so multiplying doesn't increase color beyond the upper limit.</remarks>
    public static Color operator *(Color col, double num) {
        // Channels are read through HdrColor and rebuilt with the double constructor. That
        // constructor clamps each value to 0..1 before scaling to 255, so results never wrap.
        HdrColor c = col;
        return new(c.R * num, c.G * num, c.B * num, c.A * num);
    }

    /// <inheritdoc cref="op_Multiply(Brivizo.Color,double)"/>
    public static Color operator *(double num, Color col) {
        HdrColor c = col;
        return new(c.R * num, c.G * num, c.B * num, c.A * num);
    }

    /// <summary>
    /// Divides the left color by the number on the right.
    /// </summary>
    /// <remarks>Note that colors are clamped to 255, so multiplying doesn't increase color beyond the upper limit.</remarks>
    public static Color operator /(Color col, double num) {
        HdrColor c = col;
        return new(c.R / num, c.G / num, c.B / num, c.A / num);
    }

    /// <summary>
    /// Divides the Color on the left by the Color on the right using floating point division.
    /// </summary>
    /// <param name="col1"></param>
    /// <param name="col2"></param>
    /// <returns></returns>
    public static Color operator /(Color col1, Color col2) {
        HdrColor a = col1, b = col2;
        return new(a.R / b.R, a.G / b.G, a.B / b.B, a.A / b.A);
    }

    /// <summary>
    /// Calculates the product of two colors.
    /// </summary>
    public static Color operator *(Color col1, Color col2) {
        // Each channel is multiplied with its counterpart and then clamped by the double
        // constructor, as with the scalar operators.
        HdrColor a = col1, b = col2;
        return new(a.R * b.R, a.G * b.G, a.B * b.B, a.A * b.A);
    }

    /// <summary>
    /// Returns the sum of adding two colors together.
    /// </summary>
    /// <param name="col1"></param>
    /// <param name="col2"></param>
    /// <returns></returns>
    public static Color operator +(Color col1, Color col2) {
        // A sum that passes the top of the range is clamped, not wrapped.
        HdrColor a = col1, b = col2;
        return new(a.R + b.R, a.G + b.G, a.B + b.B, a.A + b.A);
    }

    /// <summary>
    /// Subtracts the value of the right color from the value of the left color.
    /// </summary>
    /// <param name="col1"></param>
    /// <param name="col2"></param>
    /// <returns></returns>
    public static Color operator -(Color col1, Color col2) {
        HdrColor a = col1, b = col2;
        // A difference below zero is clamped to zero, not wrapped.
        return new(a.R - b.R, a.G - b.G, a.B - b.B, a.A - b.A);
    }

    /// <summary>
    /// Linearly interpolates between the current color and another with the specified amount.
    /// </summary>
    /// <param name="col"></param>
    /// <param name="amount">A value between 0 and 1 that specifies the linear interpolation weight. (default 0.5)</param>
    /// <param name="premultiplied">Whether the color is premultiplied, needed for certain color types.</param>
    /// <returns></returns>
    public Color Mix(Color col, double amount = 0.5, bool premultiplied = false)
        => Lerp(this, col, amount, premultiplied);

    /// <summary>
    /// Linearly interpolates between two colors with the specified amount.
    /// </summary>
    /// <param name="col1"></param>
    /// <param name="col2"></param>
    /// <param name="alpha">A value between 0 and 1 that specifies the linear interpolation weight. (default 0.5)</param>
    /// <param name="premultiplied">Whether the color is premultiplied, needed for certain color types.</param>
    /// <returns></returns>
    public static Color Lerp(Color col1, Color col2, double alpha, bool premultiplied = false)
        => (Color)HdrColor.Lerp(col1, col2, alpha, premultiplied);

    /// <summary>
    /// Linearly interpolates between two colors with the specified amount.
    /// </summary>
    /// <param name="col1"></param>
    /// <param name="col2"></param>
    /// <param name="alpha">A value between 0 and 1 that specifies the linear interpolation weight. (default 0.5)</param>
    /// <param name="mode"></param>
    /// <param name="premultiplied">Whether the color is premultiplied, needed for certain color types.</param>
    /// <returns></returns>
    public static Color Lerp(Color col1, Color col2, double alpha, ColorLerpMode mode, bool premultiplied = false)
        => (Color)HdrColor.Lerp(col1, col2, alpha, mode, premultiplied);

    /// <summary>
    ///     Multiplies the color with a scalar.
    /// </summary>
    /// <param name="c"></param>
    /// <param name="scalar"></param>
    /// <param name="multiplyAlpha">If true, multiplies alpha too. Otherwise just the color channels will be multiplied.</param>
    /// <returns></returns>
    public static Color Multiply(Color c, double scalar, bool multiplyAlpha=true) {
        // Here every channel, alpha included, goes through the scalar operator, which clamps each
        // result to the byte range.
        if (multiplyAlpha)
            return c * (float)scalar;
        
        // Only the colour channels are scaled. Alpha is passed back unchanged through the double
        // constructor.
        HdrColor col = c;
        return new Color(col.R * scalar, col.G * scalar, col.B * scalar, col.A);
    }

    /// <summary>
    /// Premultiplies the color by its alpha (alpha of 255 corresponds to 1.0). and returns a new instance
    /// </summary>
    public Color Premultiply() => Premultiply(this);

    /// <summary>
    /// Premultiplies a color by its alpha (alpha of 255 corresponds to 1.0), returning a new instance.
    /// </summary>
    /// <param name="c"></param>
    public static Color Premultiply(Color c) {
        // Each channel is scaled by alpha. Calling this on a colour that is already premultiplied
        // scales the channels a second time.
        HdrColor col = c;
        return new Color(col.R * col.A, col.G * col.A, col.B * col.A, col.A);
    }

    /// <summary>
    /// Constructs a Color from an RGB or RGBA hex code.
    /// </summary>
    /// <param name="hex"></param>
    /// <param name="trimWhitespace"></param>
    /// <returns></returns>
    public static Color FromHex(string hex, bool trimWhitespace = true) {
        // A string that fails to parse gives opaque Black here, not the TransparentBlack that the
        // out overload reports.
        if (FromHex(hex, out Color color, trimWhitespace)) 
            return color;
        else
            return Black;
    }

    /// <summary>
    /// Converts an RGB or RGBA hex value to a color.
    /// </summary>
    /// <param name="hex">The hex color.</param>
    /// <param name="trimWhitespace">If whitespace should be trimmed.</param>
    /// <param name="color">The resulting color.</param>
    /// <returns></returns>
    [Reflectable(false)]
    public static bool FromHex(string hex, out Color color, bool trimWhitespace = true) {
        hex = hex ?? string.Empty;
        
        if (trimWhitespace)
            hex = hex.Trim();

        // Only one of "#" or "0x" is removed, checked in that order. The remaining text is passed
        // on with trimming off because it was already trimmed above.
        if(hex.StartsWith("#"))
            hex = hex.Substring(1);
        else if (hex.StartsWith("0x"))
            hex = hex.Substring(2);
        
        return FromHex(hex, null, out color, false);
    }

    /// <summary>
    /// Converts an RGB or RGBA hex value to a color.
    /// </summary>
    /// <param name="hex">The hex color.</param>
    /// <param name="prefix">An optional prefix which will be String.StartsWith-ed and removed at the start if present. (for example: "#" or "0x")</param>
    /// <param name="trimWhitespace">If whitespace should be trimmed.</param>
    /// <param name="color">The resulting color.</param>
    /// <returns></returns>
    [Reflectable(false)]
    public static bool FromHex(string hex, string prefix, out Color color, bool trimWhitespace = true) {
        hex = hex ?? string.Empty;
        if(trimWhitespace)
            hex = hex.Trim();

        if(prefix != null && hex.StartsWith(prefix)) 
            hex = hex.Substring(prefix.Length);

        // Shorthand forms double each digit: "abc" becomes "aabbcc" and "abcd" becomes "aabbccdd".
        // This happens before the alpha padding below, so a 3-digit code still ends up with full
        // alpha.
        if (hex.Length == 3) {
            hex =
                new string(hex[0], 2) +
                new string(hex[1], 2) +
                new string(hex[2], 2);
        } else if (hex.Length == 4) {
            hex =
                new string(hex[0], 2) +
                new string(hex[1], 2) +
                new string(hex[2], 2) +
                new string(hex[3], 2);
        }
        
        // Six digits (and any shorter leftover) get full alpha appended: "1a2b3c" becomes
        // "1a2b3cFF".
        if(hex.Length < 7) 
            hex += "FF";

        if (Calc.TryParseHex(hex, out int c, 8, Endian.Little)) {
            // The parsed value is stored as premultiplied. A hex alpha below FF therefore does not
            // scale the colour channels.
            color = new Color(c);
            return true;
        } else {
            // On failure the out value is TransparentBlack. The non-out overload returns Black
            // instead.
            color = TransparentBlack;
            return false;
        }
    }

    /// <summary>
    /// ThreadStatic fields are not initialised by a field initializer on threads after the first,
    /// so the builder is created lazily per thread. Each thread reuses its own builder without
    /// locking.
    /// </summary>
    [ThreadStatic]
    private static StringBuilder _hexBuilder;
    private static StringBuilder hexBuilder => _hexBuilder ?? (_hexBuilder = new StringBuilder(8));

    /// <summary>
    /// Returns the value of the color encoded in an RGB hex string.
    /// </summary>
    /// <param name="prefix">An optional prefix which will be inserted in the string. (for example "#").</param>
    /// <returns></returns>
    public string ToRGBHex(string prefix = null) {
        var sb = hexBuilder;
        // The shared builder still holds the previous result, so it must be cleared before
        // appending. ToString copies the text out, so reusing the builder afterwards does not
        // change strings already returned.
        sb.Clear();
        if (prefix != null)
            sb.Append(prefix);
        // Channels are written in R, G, B order after any prefix. Alpha is left out, so a
        // translucent colour loses that information.
        R.ToHex(sb, false);
        G.ToHex(sb, false);
        B.ToHex(sb, false);
        return sb.ToString();
    }

    /// <summary>
    /// Returns the value of the color encoded in an RGBA hex string.
    /// </summary>
    /// <param name="prefix">An optional prefix which will be inserted in the string. (for example "#").</param>
    /// <returns></returns>
    public string ToRGBAHex(string prefix = null) {
        var sb = hexBuilder;
        sb.Clear();
        if (prefix != null)
            sb.Append(prefix);
        R.ToHex(sb, false);
        G.ToHex(sb, false);
        B.ToHex(sb, false);
        A.ToHex(sb, false);
        return sb.ToString();
    }

    /// <summary>
    /// Converts the Color to a Vector3 equivalent to its RGB assignment, losing A.
    /// </summary>
    /// <returns></returns>
    public Vector3 ToVector3() {
        // In a premultiplied colour the RGB values already include alpha, so dropping A here does
        // not undo that scaling.
        HdrColor col = this;
        return new Vector3(col.R, col.G, col.B);
    }

    /// <summary>
    /// Converts the Color to a Vector4 equivalent to its RGBA assignment.
    /// </summary>
    /// <returns></returns>
    public Vector4 ToVector4() {
        HdrColor col = this;
        return new Vector4(col.R, col.G, col.B, col.A);
    }

    /// <remarks>Casting the color to Vector3 is the same as converting with <see cref="ToVector3"/>.</remarks>
    public static explicit operator Vector3(Color color) => color.ToVector3();
    /// <remarks>Casting the color to Vector4 is the same as converting with <see cref="ToVector4"/>.</remarks>
    public static explicit operator Vector4(Color color) => color.ToVector4();

    /// <summary>
    /// Tests for equality with another color.
    /// </summary>
    /// <param name="obj"></param>
    /// <returns></returns>
    public override bool Equals(object obj) {
        if(obj == null)
            return false;

        // as Color? yields null for any boxed value that is not a Color, so a boxed int never
        // compares equal even with the same bits.
        var c = obj as Color?;
        if(c == null)
            return false;

        // Equality compares the packed bits only. Two colours that look alike but round
        // differently in a channel are not equal.
        return c.Value.packed == packed;
    }

    /// <summary>
    /// Tests for equality with another color.
    /// </summary>
    /// <param name="c"></param>
    /// <returns></returns>
    public bool Equals(Color c)
        => packed == c.packed;

    // NOTE: need to override GetHashCode() in C# if Equals() is overridden
    public override int GetHashCode() => packed.GetHashCode();

    public static bool operator ==(Color lhs, Color rhs) => lhs.Equals(rhs);
    public static bool operator !=(Color lhs, Color rhs) => !lhs.Equals(rhs);

    /// <summary>
    /// Constructs a new Color instance from a JSON value.
    /// </summary>
    /// <param name="json"></param>
    /// <returns></returns>
    public Color FromJson(JsonValue json) {
        // Both the object form and the bare number are treated as already premultiplied, so a
        // round trip through ToJson keeps the bits unchanged.
        return json.IsObject ? new Color((int)json["packedColor"], true) : new Color((int)json, true);
    }

    /// <summary>
    /// Converts this object into a JSON value.
    /// </summary>
    /// <returns></returns>
    public JsonValue ToJson() => new JsonValue(packed);

    /// <summary>
    /// Constructs a new instance of this object from a JSON reader.
    /// </summary>
    /// <param name="reader"></param>
    /// <exception cref="StreamingJsonTempException"></exception>
    [SuppressMessage("Style", "IDE0066:Convert switch statement to expression",
        Justification = "<Pending>")]
    public Color(IJsonReader reader) {
        // The struct constructor must assign every field before it can return. The object branch
        // may finish without ever reading a value, so packed is set up front.
        packed = 0;

        // Numbers are still valid for color because we can infer from the cast as the 'packed' value.
        if (!reader.IsInteger() && !reader.IsObject())
            throw new StreamingJsonTempException();

        // Int case
        if (reader.IsInteger()) {
            // A bare integer is taken as the packed premultiplied value. This matches what ToJson
            // writes.
            packed = reader.ReadInt32();
            return;
        }
        
        bool isValid = false;
        
        // The object may contain only the packedColor key, and any other key throws. If the key
        // repeats, the last value wins. An empty object leaves isValid false and throws below.
        foreach (var pair in reader.ReadObject()) {
            switch(pair.Key) {
                case "packedColor":
                    isValid = true;
                    
                    // The value is checked before reading so a string or nested object under
                    // packedColor is rejected rather than read as a number.
                    if (!reader.IsInteger())
                        throw new StreamingJsonTempException();
                    
                    packed = reader.ReadInt32();
                    break;
                default:
                    throw new StreamingJsonTempException();
            }
        }

        if (!isValid)
            throw new StreamingJsonTempException();
    }

    /// <summary>
    /// Writes this object to a JSON writer.
    /// </summary>
    /// <param name="writer"></param>
    /// <exception cref="StreamingJsonTempException"></exception>
    public void WriteJson(IJsonWriter writer) => writer.Write(Cast.ToInt(packed));

    /// <summary>
    /// Each thread gets its own generator, created lazily for the same ThreadStatic reason as the
    /// hex builder. The seed is masked with int.MaxValue so it is never negative.
    /// </summary>
    [ThreadStatic]
    private static RNG _randomizer;
    private static RNG randomizer => _randomizer ?? (_randomizer = new RNG(Guid.NewGuid().GetHashCode() & int.MaxValue));

    /// <summary>
    /// Returns a randomly picked named color.
    /// </summary>
    /// <param name="random">The random generator to use, or <c>null</c> for a shared one.</param>
    /// <returns></returns>
    public static Color GetRandomNamed(Random random = null) {
        // Any caller-supplied generator is used as given. Only a null falls back to this thread's
        // shared one.
        random = random ?? randomizer;
        // Next(Count) returns 0..Count-1, so every entry can be picked. A value listed twice in
        // colorValues is twice as likely to come up.
        return new Color(colorValues[random.Next(colorValues.Count)]);
    }

    /// <summary>
    /// Looks up a named color, ignoring case.
    /// </summary>
    /// <param name="name">The name of the color.</param>
    /// <returns>The color, or <c>null</c> if the name is unknown.</returns>
    public static Color? FromName(string name) {
        // The keys in namedColors are all lowercase, so lowering the input gives case-insensitive
        // lookup. A null name throws when ToLowerInvariant is called.
        if (namedColors.TryGetValue(name.ToLowerInvariant(), out uint value))
            return new Color(value);
        return null;
    }

    /// <summary>
    /// Enumerates all named colors with their packed values.
    /// </summary>
    public static IEnumerable<KeyValuePair<string, uint>> NamedColors {
        get {
            // Yielding each pair keeps callers from getting the dictionary itself. The sequence is
            // read lazily, each time it is enumerated.
            foreach (var pair in namedColors)
                yield return pair;
        }
    }

    /// <summary>
    /// Packed premultiplied values fed to new Color(uint) unchanged. Each occurrence is one slot in
    /// the random pick.
    /// </summary>
    private static readonly List<uint> colorValues = new List<uint> {
        0u, 4294965488u, 4292340730u, 4294967040u, 4292149119u, 4294967280u, 4292670965u, 4291093759u,
        4278190080u, 4291685375u, 4294901760u, 4293012362u, 4280953509u, 4287084766u, 4288716383u, 4278255487u,
        4280183250u, 4283465727u, 4293760356u, 4292671743u, 4282127580u, 4294967040u, 4287299584u, 4287335168u,
        4278945464u, 4289309097u, 4278215680u, 4285249469u, 4287299723u, 4281297749u, 4278226175u, 4291572377u,
        4278190219u, 4286224105u, 4287347855u, 4287315272u, 4283387695u, 4291939840u, 4292018324u, 4287829247u,
        4294950656u, 4285098345u, 4294938654u, 4280427186u, 4293982975u, 4280453922u, 4294902015u, 4292664540u,
        4294965496u, 4278245375u, 4280329690u, 4286611584u, 4278222848u, 4281335725u, 4293984240u, 4290013695u,
        4284243149u, 4286709835u, 4293984255u, 4287424240u, 4294633190u, 4294308095u, 4278254716u, 4291689215u,
        4293318829u, 4286611696u, 4294967264u, 4292016890u, 4292072403u, 4287688336u, 4290885375u, 4286226687u,
        4289376800u, 4294626951u, 4288252023u, 4292789424u, 4292935679u, 4278255360u, 4281519410u, 4293325050u,
        4294902015u, 4278190208u, 4289383782u, 4291624960u, 4292040122u, 4292571283u, 4285641532u, 4293814395u,
        4288346624u, 4291613000u, 4286911943u, 4285536537u, 4294639605u, 4292994303u, 4290110719u, 4289584895u,
        4286578688u, 4293326333u, 4278222976u, 4280520299u, 4278232575u, 4278207999u, 4292243674u, 4289390830u,
        4288215960u, 4293848751u, 4287852763u, 4292210687u, 4290370303u, 4282353101u, 4291543295u, 4292714717u,
        4293320880u, 4286578816u, 4278190335u, 4287598524u, 4292962625u, 4279453067u, 4285694202u, 4284523764u,
        4283927342u, 4293850623u, 4281160352u, 4290822336u, 4293643911u, 4291648106u, 4287660144u, 4294638335u,
        4286578432u, 4290019910u, 4287411410u, 4286611456u, 4292394968u, 4282868735u, 4291878976u, 4293821166u,
        4289978101u, 4294967295u, 4294309365u, 4278255615u, 4281519514u,
    };

    /// <summary>
    /// Keys must stay lowercase for FromName to find them. Several names map to the same value, so
    /// a reverse lookup from value to name is not unique.
    /// </summary>
    private static Dictionary<string, uint> namedColors = new Dictionary<string, uint> {
        { "transparentblack", 0u },
        { "transparent", 0u },
        { "aliceblue", 4294965488u },
        { "antiquewhite", 4292340730u },
        { "aqua", 4294967040u },
        { "aquamarine", 4292149119u },
        { "azure", 4294967280u },
        { "beige", 4292670965u },
        { "bisque", 4291093759u },
        { "black", 4278190080u },
        { "blanchedalmond", 4291685375u },
        { "blue", 4294901760u },
        { "blueviolet", 4293012362u },
        { "brown", 4280953509u },
        { "burlywood", 4287084766u },
        { "cadetblue", 4288716383u },
        { "chartreuse", 4278255487u },
        { "chocolate", 4280183250u },
        { "coral", 4283465727u },
        { "cornflowerblue", 4293760356u },
        { "cornsilk", 4292671743u },
        { "crimson", 4282127580u },
        { "cyan", 4294967040u },
        { "darkblue", 4287299584u },
        { "darkcyan", 4287335168u },
        { "darkgoldenrod", 4278945464u },
        { "darkgray", 4289309097u },
        { "darkgreen", 4278215680u },
        { "darkkhaki", 4285249469u },
        { "darkmagenta", 4287299723u },
        { "darkolivegreen", 4281297749u },
        { "darkorange", 4278226175u },
        { "darkorchid", 4291572377u },
        { "darkred", 4278190219u },
        { "darksalmon", 4286224105u },
        { "darkseagreen", 4287347855u },
        { "darkslateblue", 4287315272u },
        { "darkslategray", 4283387695u },
        { "darkturquoise", 4291939840u },
        { "darkviolet", 4292018324u },
        { "deeppink", 4287829247u },
        { "deepskyblue", 4294950656u },
        { "dimgray", 4285098345u },
        { "dodgerblue", 4294938654u },
        { "firebrick", 4280427186u },
        { "floralwhite", 4293982975u },
        { "forestgreen", 4280453922u },
        { "fuchsia", 4294902015u },
        { "gainsboro", 4292664540u },
        { "ghostwhite", 4294965496u },
        { "gold", 4278245375u },
        { "goldenrod", 4280329690u },
        { "gray", 4286611584u },
        { "officegreen", 4278222848u },
        { "green", 4278255360u },
        { "greenyellow", 4281335725u },
        { "honeydew", 4293984240u },
        { "hotpink", 4290013695u },
        { "indianred", 4284243149u },
        { "indigo", 4286709835u },
        { "ivory", 4293984255u },
        { "khaki", 4287424240u },
        { "lavender", 4294633190u },
        { "lavenderblush", 4294308095u },
        { "lawngreen", 4278254716u },
        { "lemonchiffon", 4291689215u },
        { "lightblue", 4293318829u },
        { "lightcoral", 4286611696u },
        { "lightcyan", 4294967264u },
        { "lightgoldenrodyellow", 4292016890u },
        { "lightgray", 4292072403u },
        { "lightgreen", 4287688336u },
        { "lightpink", 4290885375u },
        { "lightsalmon", 4286226687u },
        { "lightseagreen", 4289376800u },
        { "lightskyblue", 4294626951u },
        { "lightslategray", 4288252023u },
        { "lightsteelblue", 4292789424u },
        { "lightyellow", 4292935679u },
        { "lime", 4278255360u },
        { "limegreen", 4281519410u },
        { "linen", 4293325050u },
        { "magenta", 4294902015u },
        { "maroon", 4278190208u },
        { "mediumaquamarine", 4289383782u },
        { "mediumblue", 4291624960u },
        { "mediumorchid", 4292040122u },
        { "mediumpurple", 4292571283u },
        { "mediumseagreen", 4285641532u },
        { "mediumslateblue", 4293814395u },
        { "mediumspringgreen", 4288346624u },
        { "mediumturquoise", 4291613000u },
        { "mediumvioletred", 4286911943u },
        { "midnightblue", 4285536537u },
        { "mintcream", 4294639605u },
        { "mistyrose", 4292994303u },
        { "moccasin", 4290110719u },
        { "navajowhite", 4289584895u },
        { "navy", 4286578688u },
        { "oldlace", 4293326333u },
        { "olive", 4278222976u },
        { "olivedrab", 4280520299u },
        { "orange", 4278232575u },
        { "orangered", 4278207999u },
        { "orchid", 4292243674u },
        { "palegoldenrod", 4289390830u },
        { "palegreen", 4288215960u },
        { "paleturquoise", 4293848751u },
        { "palevioletred", 4287852763u },
        { "papayawhip", 4292210687u },
        { "peachpuff", 4290370303u },
        { "peru", 4282353101u },
        { "pink", 4291543295u },
        { "plum", 4292714717u },
        { "powderblue", 4293320880u },
        { "purple", 4286578816u },
        { "red", 4278190335u },
        { "rosybrown", 4287598524u },
        { "royalblue", 4292962625u },
        { "saddlebrown", 4279453067u },
        { "salmon", 4285694202u },
        { "sandybrown", 4284523764u },
        { "seagreen", 4283927342u },
        { "seashell", 4293850623u },
        { "sienna", 4281160352u },
        { "silver", 4290822336u },
        { "skyblue", 4293643911u },
        { "slateblue", 4291648106u },
        { "slategray", 4287660144u },
        { "snow", 4294638335u },
        { "springgreen", 4286578432u },
        { "steelblue", 4290019910u },
        { "tan", 4287411410u },
        { "teal", 4286611456u },
        { "thistle", 4292394968u },
        { "tomato", 4282868735u },
        { "turquoise", 4291878976u },
        { "violet", 4293821166u },
        { "wheat", 4289978101u },
        { "white", 4294967295u },
        { "whitesmoke", 4294309365u },
        { "yellow", 4278255615u },
        { "yellowgreen", 4281519514u },
    };

    /// <summary>
    /// These use the constructors, which default to premultiplied, so the literals are stored
    /// verbatim. The implicit conversion would rescale them.
    /// </summary>
    public static readonly Color TransparentBlack = new(0);
    public static readonly Color Transparent = new(0);
    public static readonly Color AliceBlue = new(4294965488u);
    public static readonly Color AntiqueWhite = new(4292340730u);
    public static readonly Color Aqua = new(4294967040u);
    public static readonly Color Aquamarine = new(4292149119u);
    public static readonly Color Azure = new(4294967280u);
    public static readonly Color Beige = new(4292670965u);
    public static readonly Color Bisque = new(4291093759u);
    public static readonly Color Black = new(4278190080u);
    public static readonly Color BlanchedAlmond = new(4291685375u);
    public static readonly Color Blue = new(4294901760u);
    public static readonly Color BlueViolet = new(4293012362u);
    public static readonly Color Brown = new(4280953509u);
    public static readonly Color BurlyWood = new(4287084766u);
    public static readonly Color CadetBlue = new(4288716383u);
    public static readonly Color Chartreuse = new(4278255487u);
    public static readonly Color Chocolate = new(4280183250u);
    public static readonly Color Coral = new(4283465727u);
    public static readonly Color CornflowerBlue = new(4293760356u);
    public static readonly Color Cornsilk = new(4292671743u);
    public static readonly Color Crimson = new(4282127580u);
    public static readonly Color Cyan = new(4294967040u);
    public static readonly Color DarkBlue = new(4287299584u);
    public static readonly Color DarkCyan = new(4287335168u);
    public static readonly Color DarkGoldenrod = new(4278945464u);
    public static readonly Color DarkGray = new(4289309097u);
    public static readonly Color DarkGreen = new(4278215680u);
    public static readonly Color DarkKhaki = new(4285249469u);
    public static readonly Color DarkMagenta = new(4287299723u);
    public static readonly Color DarkOliveGreen = new(4281297749u);
    public static readonly Color DarkOrange = new(4278226175u);
    public static readonly Color DarkOrchid = new(4291572377u);
    public static readonly Color DarkRed = new(4278190219u);
    public static readonly Color DarkSalmon = new(4286224105u);
    public static readonly Color DarkSeaGreen = new(4287347855u);
    public static readonly Color DarkSlateBlue = new(4287315272u);
    public static readonly Color DarkSlateGray = new(4283387695u);
    public static readonly Color DarkTurquoise = new(4291939840u);
    public static readonly Color DarkViolet = new(4292018324u);
    public static readonly Color DeepPink = new(4287829247u);
    public static readonly Color DeepSkyBlue = new(4294950656u);
    public static readonly Color DimGray = new(4285098345u);
    public static readonly Color DodgerBlue = new(4294938654u);
    public static readonly Color Firebrick = new(4280427186u);
    public static readonly Color FloralWhite = new(4293982975u);
    public static readonly Color ForestGreen = new(4280453922u);
    public static readonly Color Fuchsia = new(4294902015u);
    public static readonly Color Gainsboro = new(4292664540u);
    public static readonly Color GhostWhite = new(4294965496u);
    public static readonly Color Gold = new(4278245375u);
    public static readonly Color Goldenrod = new(4280329690u);
    public static readonly Color Gray = new(4286611584u);
    public static readonly Color OfficeGreen = new(4278222848u);
    public static readonly Color Green = new(4278255360u);
    public static readonly Color GreenYellow = new(4281335725u);
    public static readonly Color Honeydew = new(4293984240u);
    public static readonly Color HotPink = new(4290013695u);
    public static readonly Color IndianRed = new(4284243149u);
    public static readonly Color Indigo = new(4286709835u);
    public static readonly Color Ivory = new(4293984255u);
    public static readonly Color Khaki = new(4287424240u);
    public static readonly Color Lavender = new(4294633190u);
    public static readonly Color LavenderBlush = new(4294308095u);
    public static readonly Color LawnGreen = new(4278254716u);
    public static readonly Color LemonChiffon = new(4291689215u);
    public static readonly Color LightBlue = new(4293318829u);
    public static readonly Color LightCoral = new(4286611696u);
    public static readonly Color LightCyan = new(4294967264u);
    public static readonly Color LightGoldenrodYellow = new(4292016890u);
    public static readonly Color LightGray = new(4292072403u);
    public static readonly Color LightGreen = new(4287688336u);
    public static readonly Color LightPink = new(4290885375u);
    public static readonly Color LightSalmon = new(4286226687u);
    public static readonly Color LightSeaGreen = new(4289376800u);
    public static readonly Color LightSkyBlue = new(4294626951u);
    public static readonly Color LightSlateGray = new(4288252023u);
    public static readonly Color LightSteelBlue = new(4292789424u);
    public static readonly Color LightYellow = new(4292935679u);
    public static readonly Color Lime = new(4278255360u);
    public static readonly Color LimeGreen = new(4281519410u);
    public static readonly Color Linen = new(4293325050u);
    public static readonly Color Magenta = new(4294902015u);
    public static readonly Color Maroon = new(4278190208u);
    public static readonly Color MediumAquamarine = new(4289383782u);
    public static readonly Color MediumBlue = new(4291624960u);
    public static readonly Color MediumOrchid = new(4292040122u);
    public static readonly Color MediumPurple = new(4292571283u);
    public static readonly Color MediumSeaGreen = new(4285641532u);
    public static readonly Color MediumSlateBlue = new(4293814395u);
    public static readonly Color MediumSpringGreen = new(4288346624u);
    public static readonly Color MediumTurquoise = new(4291613000u);
    public static readonly Color MediumVioletRed = new(4286911943u);
    public static readonly Color MidnightBlue = new(4285536537u);
    public static readonly Color MintCream = new(4294639605u);
    public static readonly Color MistyRose = new(4292994303u);
    public static readonly Color Moccasin = new(4290110719u);
    public static readonly Color NavajoWhite = new(4289584895u);
    public static readonly Color Navy = new(4286578688u);
    public static readonly Color OldLace = new(4293326333u);
    public static readonly Color Olive = new(4278222976u);
    public static readonly Color OliveDrab = new(4280520299u);
    public static readonly Color Orange = new(4278232575u);
    public static readonly Color OrangeRed = new(4278207999u);
    public static readonly Color Orchid = new(4292243674u);
    public static readonly Color PaleGoldenrod = new(4289390830u);
    public static readonly Color PaleGreen = new(4288215960u);
    public static readonly Color PaleTurquoise = new(4293848751u);
    public static readonly Color PaleVioletRed = new(4287852763u);
    public static readonly Color PapayaWhip = new(4292210687u);
    public static readonly Color PeachPuff = new(4290370303u);
    public static readonly Color Peru = new(4282353101u);
    public static readonly Color Pink = new(4291543295u);
    public static readonly Color Plum = new(4292714717u);
    public static readonly Color PowderBlue = new(4293320880u);
    public static readonly Color Purple = new(4286578816u);
    public static readonly Color Red = new(4278190335u);
    public static readonly Color RosyBrown = new(4287598524u);
    public static readonly Color RoyalBlue = new(4292962625u);
    public static readonly Color SaddleBrown = new(4279453067u);
    public static readonly Color Salmon = new(4285694202u);
    public static readonly Color SandyBrown = new(4284523764u);
    public static readonly Color SeaGreen = new(4283927342u);
    public static readonly Color SeaShell = new(4293850623u);
    public static readonly Color Sienna = new(4281160352u);
    public static readonly Color Silver = new(4290822336u);
    public static readonly Color SkyBlue = new(4293643911u);
    public static readonly Color SlateBlue = new(4291648106u);
    public static readonly Color SlateGray = new(4287660144u);
    public static readonly Color Snow = new(4294638335u);
    public static readonly Color SpringGreen = new(4286578432u);
    public static readonly Color SteelBlue = new(4290019910u);
    public static readonly Color Tan = new(4287411410u);
    public static readonly Color Teal = new(4286611456u);
    public static readonly Color Thistle = new(4292394968u);
    public static readonly Color Tomato = new(4282868735u);
    public static readonly Color Turquoise = new(4291878976u);
    public static readonly Color Violet = new(4293821166u);
    public static readonly Color Wheat = new(4289978101u);
    public static readonly Color White = new(4294967295u);
    public static readonly Color WhiteSmoke = new(4294309365u);
    public static readonly Color Yellow = new(4278255615u);
    public static readonly Color YellowGreen = new(4281519514u);
}
