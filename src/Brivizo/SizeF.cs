/*
 * An immutable pair of double width and height mirroring Size, with conversions to the integer and
 * point types and value equality. It has the same two JSON paths keyed width and height.
 */
using System;
using LiteDB;
using Brivizo.Serialization.Streaming;

namespace Brivizo
{
	public readonly struct SizeF : IEquatable<SizeF>, IMappable<SizeF>, IJsonStreamWriter
	{
		#region Fields

		public readonly double Width;

		public readonly double Height;

		#endregion

		#region Constructors

		public SizeF (double width, double height)
		{
			Width = width;
			Height = height;
		}

		#endregion

		#region Implicit conversions

		public static explicit operator Size (SizeF p)
		{
			// Truncates toward zero: (2.7, -1.9) becomes (2, -1).
			return new Size ((int)p.Width, (int)p.Height);
		}

		public static explicit operator SizeF (Point p)
		{
			return new SizeF (p.X, p.Y);
		}

		public static explicit operator SizeF (PointF p)
		{
			return new SizeF (p.X, p.Y);
		}

		public static explicit operator Point (SizeF s)
		{
			return new Point ((int)s.Width, (int)s.Height);
		}

		public static explicit operator PointF (SizeF s)
		{
			return new PointF (s.Width, s.Height);
		}

		#endregion

		#region Equality

		public override bool Equals (object obj)
		{
			if (obj == null)
				return false;

			SizeF? p = obj as SizeF?;
			if (p == null)
				return false;

			// Compares doubles with ==, so a size holding NaN never equals anything, itself
			// included.
			return p.Value.Width == Width && p.Value.Height == Height;
		}

		public bool Equals (SizeF p)
		{
			return Width == p.Width && Height == p.Height;
		}

		public override int GetHashCode ()
		{
			// XOR of the two hashes, so swapped sizes such as (1.5, 2) and (2, 1.5) collide.
			return Width.GetHashCode () ^ Height.GetHashCode ();
		}

		public static bool operator == (SizeF lhs, SizeF rhs)
		{

			return lhs.Equals (rhs);
		}

		public static bool operator != (SizeF lhs, SizeF rhs)
		{
			return !lhs.Equals (rhs);
		}

		#endregion

		public override string ToString ()
		{
			return string.Format ("[SizeF: W={0}, H={1}]", Width, Height);
		}

		#region Serialization

		public SizeF FromJson (JsonValue json)
		{
			// Builds the result from json alone; this instance is not read.
			return new SizeF (json ["width"], json ["height"]);
		}

		public JsonValue ToJson ()
		{
			return new JObject {
				["width"] = Width,
				["height"] = Height
			};
		}

		public SizeF (IJsonReader reader)
		{
			// Assigned up front because a struct constructor must set every field and the loop may
			// set neither.
			Width = 0;
			Height = 0;

			if (!reader.IsObject ())
				throw new StreamingJsonTempException ();
			
			bool gotWidth = false, gotHeight = false;
			foreach (var pair in reader.ReadObject ()) {
				switch (pair.Key) {
				case "width":
					gotWidth = true;
					// Unlike Size, any JSON number is accepted here, not just integers.
					if (!reader.IsNumber ())
						throw new StreamingJsonTempException ();
					Width = reader.ReadDouble ();
					break;
				case "height":
					gotHeight = true;
					if (!reader.IsNumber ())
						throw new StreamingJsonTempException ();
					Height = reader.ReadDouble ();
					break;
				// Keys other than width and height throw. A repeated key keeps its last value, and
				// both keys must appear to pass the check below.
				default:
					throw new StreamingJsonTempException ();
				}
			}
			if (!gotWidth || !gotHeight)
				throw new StreamingJsonTempException ();
		}

		public void WriteJson (IJsonWriter writer)
		{
			// Disposing the scope closes the object after width and then height are written.
			using (var __ = writer.WriteObject ()) {
				writer.Write (Width, "width");
				writer.Write (Height, "height");
			}
		}

		#endregion
	}
}
