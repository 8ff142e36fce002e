using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
namespace Brivizo;

using Brivizo.Serialization.Streaming;

/// <summary>
/// A Whole-number-Point instance.
/// </summary>
[DefaultMemberReflectability(MemberReflectability.PublicAndProtected)]
public readonly struct Point : IJsonStreamWriter, IEquatable<Point>, IMappable<Point>
{
	/// <summary>
	/// The horizontal coordinate.
	/// </summary>
	public readonly int X;
	/// <summary>
	/// The vertical coordinate.
	/// </summary>
	public readonly int Y;
	/// <summary>
	/// A zero-initialized point.
	/// </summary>
	public static readonly Point Zero = new(0, 0);
	/// <summary>
	/// Make a new instance of a point.
	/// </summary>
	public Point(IJsonReader reader)
	{
		// A readonly struct constructor must assign every field before returning, so both start at
		// zero and are overwritten only by matching keys.
		X = 0;
		Y = 0;

		if (!reader.IsObject())
		{
			throw new StreamingJsonTempException();
		}

		var gotX = false;
		var gotY = false;

		// Keys are case-sensitive; any key other than "x" or "y" rejects the whole object, and a
		// repeated key keeps its last value.
		foreach (var pair in reader.ReadObject())
		{
			switch (pair.Key)
			{
				case "x":
				{
					gotX = true;
					if (!reader.IsInteger()) throw new StreamingJsonTempException();
					X = reader.ReadInt32();
					break;
				}
				case "y":
				{
					gotY = true;
					if (!reader.IsInteger()) throw new StreamingJsonTempException();
					Y = reader.ReadInt32();
					break;
				}

				default:
				{
					throw new StreamingJsonTempException();
				}
			}
		}

		// Both coordinates are required, so an object giving only one of them, or an empty object,
		// is rejected rather than defaulting to zero.
		if (!gotX || !gotY)
		{
			throw new StreamingJsonTempException();
		}
	}
	/// <summary>
	/// Serializes a <see cref="Point"/> to a <see cref="IJsonWriter"/>.
	/// </summary>
	/// <param name="writer"></param>
	public void WriteJson(IJsonWriter writer)
	{
		using (writer.WriteObject())
		{
			writer.Write(Cast.ToInt(X), "x");
			writer.Write(Cast.ToInt(Y), "y");
		}
	}
	/// <summary>
	/// Make a new instance of a point.
	/// </summary>
	/// <param name="x"></param>
	/// <param name="y"></param>
	public Point(int x, int y)
	{
		X = x;
		Y = y;
	}
	/// <summary>
	/// Check if an object matches this point.
	/// </summary>
	public override bool Equals(object? obj)
	{
		if (obj == null) { return false; }

		// Boxed values of any other type give null here and compare unequal.
		Point? p = obj as Point?;
		if (p == null) { return false; }

		return p?.X == X && p?.Y == Y;
	}
	/// <summary>
	/// Check if another point is identical to this one.
	/// </summary>
	public bool Equals(Point p)
	{
		return X == p.X && Y == p.Y;
	}
	/// <summary>
	/// Get the hash code of this point.
	/// </summary>
	public override int GetHashCode()
	{
		// XOR hashing makes swapped coordinates collide, and every point with X equal to Y hashes
		// to zero, for example (3, 5) and (5, 3) both give 6.
		return X.GetHashCode() ^ Y.GetHashCode();
	}
	/// <summary>
	/// Check if two points are identical.
	/// </summary>
	public static bool operator ==(Point lhs, Point rhs)
	{
		return lhs.Equals(rhs);
	}
	/// <summary>
	/// Check if two points are not identical.
	/// </summary>
	public static bool operator !=(Point lhs, Point rhs)
	{
		return !lhs.Equals(rhs);
	}

	/// <summary>
	/// Cast a Whole point to a PointF instance.
	/// </summary>
	/// <returns></returns>
	public static implicit operator Brivizo.PointF(Point p) => new PointF(p.X, p.Y);
	/// <summary>
	/// Stringify.
	/// </summary>
	/// <returns></returns>
	public override string ToString()
	{
		return $"[Point: X={X}, Y={Y}]";
	}
	/// <summary>
	/// Deserializes a <see cref="Point"/> from the given <see cref="JsonValue"/> data.
	/// </summary>
	/// <param name="json"></param>
	/// <returns></returns>
	public Point FromJson(JsonValue json)
	{
		// The receiver is not read; the result comes entirely from the two fields of the given
		// value.
		return new Point((int)json["x"], (int)json["y"]);
	}
	/// <summary>
	/// Serializes a <see cref="Point"/> to <see cref="JsonValue"/> data.
	/// </summary>
	/// <returns></returns>
	public JsonValue ToJson()
	{
		return new JObject()
		{
			["x"] = X,
			["y"] = Y
		};
	}
}
