/*
 * An immutable pair of integer width and height, with conversions to the double-valued and point
 * types and value equality. It has two JSON paths keyed width and height. One is FromJson/ToJson
 * over JsonValue objects; the other is a streaming reader constructor paired with WriteJson.
 */
using System;
using LiteDB;
using Brivizo.Serialization.Streaming;

namespace Brivizo
{
	public readonly struct Size : IEquatable<Size>, IMappable<Size>, IJsonStreamWriter
	{
		#region Fields

		public readonly int Width;

		public readonly int Height;

		#endregion

		#region Constructors

		public Size (int width, int height)
		{
			Width = width;
			Height = height;
		}

		#endregion

		#region Implicit conversions

		public static implicit operator SizeF (Size p)
		{
			return new SizeF (p.Width, p.Height);
		}

		public static explicit operator Size (Point p)
		{
			return new Size (p.X, p.Y);
		}

		public static explicit operator Size (PointF p)
		{
			// The casts truncate toward zero.
			return new Size ((int)p.X, (int)p.Y);
		}

		public static explicit operator Point (Size s)
		{
			return new Point (s.Width, s.Height);
		}

		public static explicit operator PointF (Size s)
		{
			return new PointF (s.Width, s.Height);
		}

		#endregion

		#region Equality

		public override bool Equals (object obj)
		{
			if (obj == null)
				return false;

			// as Size? yields null for any object that is not a boxed Size, so other types compare
			// unequal.
			Size? p = obj as Size?;
			if (p == null)
				return false;

			return p.Value.Width == Width && p.Value.Height == Height;
		}

		public bool Equals (Size p)
		{
			return Width == p.Width && Height == p.Height;
		}

		public override int GetHashCode ()
		{
			// XOR makes swapped sizes collide: (3, 5) and (5, 3) both hash to 6, and any square
			// hashes to 0.
			return Width.GetHashCode () ^ Height.GetHashCode ();
		}

		public static bool operator == (Size lhs, Size rhs)
		{
			return lhs.Equals (rhs);
		}

		public static bool operator != (Size lhs, Size rhs)
		{
			return !lhs.Equals (rhs);
		}

		#endregion

		public override string ToString ()
		{
			return string.Format ("[Size: W={0}, H={1}]", Width, Height);
		}

		#region Serialization

		public Size FromJson (JsonValue json)
		{
			// Reads nothing from this instance; the result comes only from json.
			return new Size (json ["width"], json ["height"]);
		}

		public JsonValue ToJson ()
		{
			return new JObject {
				["width"] = Width,
				["height"] = Height
			};
		}

		public Size (IJsonReader reader)
		{
			// Set first because a struct constructor must assign every field, and the loop below
			// may assign neither.
			Width = 0;
			Height = 0;

			if (!reader.IsObject ())
				throw new StreamingJsonTempException ();
			
			bool gotWidth = false, gotHeight = false;
			// Each key's value is read from the reader right after the key. Any key other than
			// width or height throws, and so does a non-integer value; a repeated key keeps its
			// last value.
			foreach (var pair in reader.ReadObject ()) {
				switch (pair.Key) {
				case "width":
					gotWidth = true;
					if (!reader.IsInteger ())
						throw new StreamingJsonTempException ();
					Width = (int)reader.ReadInt64 ();
					break;
				case "height":
					gotHeight = true;
					if (!reader.IsInteger ())
						throw new StreamingJsonTempException ();
					Height = (int)reader.ReadInt64 ();
					break;
				default:
					throw new StreamingJsonTempException ();
				}
			}
			// Both keys are required, so an object holding only width throws.
			if (!gotWidth || !gotHeight)
				throw new StreamingJsonTempException ();
		}

		public void WriteJson (IJsonWriter writer)
		{
			using (var __ = writer.WriteObject ()) {
				writer.Write (Width, "width");
				writer.Write (Height, "height");
			}
		}

		#endregion
	}
}
