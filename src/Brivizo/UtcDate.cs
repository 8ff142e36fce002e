/*
 * Holds a UTC instant as a double count of milliseconds since DateTime tick zero, and converts it
 * to and from strings, JSON and DateTime. Every parsing path (Parse, TryParse, ParseValue and the
 * streaming constructor) first tries an invariant-culture general parse that forces UTC. If that
 * fails, it tries the exact pattern that ToLocalString writes, then turns ticks into milliseconds
 * through TicksToMs. Both JSON writers emit ToString's millisecond text ending in "Z", which the
 * parsers read back. Equality, ordering and arithmetic all work on the raw double.
 */
using System;
using System.Globalization;

namespace Brivizo
{
  public readonly struct UtcDate : IMappable<UtcDate>, IEquatable<UtcDate>, IComparable<UtcDate>, Serialization.Streaming.IJsonStreamWriter
  {
    /// <summary>
    /// Milliseconds since DateTime tick zero in UTC; the fractional part keeps any sub-millisecond
    /// ticks left by TicksToMs.
    /// </summary>
    private readonly double value;
    /// <summary>
    /// Whitespace is tolerated anywhere, a string without an offset is taken as UTC, and the result
    /// is adjusted to UTC kind, so the later ToUniversalTime call leaves it unchanged.
    /// </summary>
    private static System.Globalization.DateTimeStyles parseDateTimeStyles = 
      System.Globalization.DateTimeStyles.AllowLeadingWhite | 
      System.Globalization.DateTimeStyles.AllowTrailingWhite | 
      System.Globalization.DateTimeStyles.AllowInnerWhite | 
      System.Globalization.DateTimeStyles.AdjustToUniversal | 
      System.Globalization.DateTimeStyles.AssumeUniversal;
    
    public const double MsToUnixEpoch    = 6.21355968E+13;
    public const double MsPerWeek = 6.048E+08;
    public const double MsPerDay = 8.64E+07;
    public const double MsPerHour = 3.6E+06;
    public const double MsPerMinute = 60000;
    public const double MsPerSecond = 1000;
    public const double TicksPerMillisecond = 10000;

    private static string[] dayNames = { "Sunday", "Monday", "Tuesday", "Wednesday", "Thursday", "Friday", "Saturday" };
    private static string[] abbreviatedDayNames = { "Sun", "Mon", "Tue", "Wed", "Thu", "Fri", "Sat" };
    private static string[] monthNames = { "January", "February", "March", "April", "May", "June", "July", "August", "September", "October", "November", "December", "" };
    private static string[] abbreviatedMonthNames = { "Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec", "" };
    public static string[] DayNames { get => dayNames; set => dayNames = value; }
    public static string[] AbbreviatedDayNames { get => abbreviatedDayNames; set => abbreviatedDayNames = value; }
    public static string[] MonthNames { get => monthNames; set => monthNames = value; }
    public static string[] AbbreviatedMonthNames { get => abbreviatedMonthNames; set => abbreviatedMonthNames = value; }

    /// <summary>
    /// Stored without a range check; a value outside DateTime's range only fails later, when a
    /// formatting method builds a DateTime from it.
    /// </summary>
    public UtcDate(double milliseconds)
    {
      value = milliseconds;
    }

    public UtcDate(int year, int month, int day, int hours = 0, int minutes = 0, int seconds = 0, int milliseconds = 0)
    {
      // The DateTime constructor rejects out-of-range parts with ArgumentOutOfRangeException;
      // TicksToMs then splits the ticks, e.g. 12345678 ticks become 1234 + 5678/10000 = 1234.5678
      // ms.
      this.value = TicksToMs(new System.DateTime(year, month, day, hours, minutes, seconds, milliseconds, DateTimeKind.Utc).Ticks);
    }

    /// <summary>
    /// Ignores the current instance and returns a new value; accepts either a bare string or an
    /// object carrying the string under "date".
    /// </summary>
    public UtcDate FromJson(JsonValue json)
    {
      if (json.IsObject)
        return Parse((string)json["date"]);
      return Parse((string)json);
    }

    public JsonValue ToJson()
    {
      return new JsonValue(ToString());
    }

    public UtcDate(Brivizo.Serialization.Streaming.IJsonReader reader) // FromJson
    {
      // Assigned up front because the object branch may run its loop zero times, and a struct
      // constructor must definitely assign every field.
      value = 0;
      if (!reader.IsString() && !reader.IsObject()) { throw new Brivizo.Serialization.Streaming.StreamingJsonTempException(); }
      if (reader.IsString())
      {
        value = ParseValue(reader.ReadString(false));
      }
      else 
      {
        var gotDate = false;
        // Only the key "date" with a string value is accepted; any other key, a non-string value
        // or an empty object throws. A repeated "date" overwrites the earlier one.
        foreach (var kv in reader.ReadObject())
        {
          if (kv.Key != "date") { throw new Brivizo.Serialization.Streaming.StreamingJsonTempException(); }
          gotDate = true;
          if (!reader.IsString()) { throw new Brivizo.Serialization.Streaming.StreamingJsonTempException(); }
          value = ParseValue(reader.ReadString(false));
        }
        if (!gotDate) throw new Brivizo.Serialization.Streaming.StreamingJsonTempException();
      }
    }
    public void WriteJson(Brivizo.Serialization.Streaming.IJsonWriter writer) // ToJson
    {
      writer.Write(ToString());
    }
    public override string ToString()
    {
      // Casting to long truncates the fraction toward zero, so sub-millisecond ticks are dropped;
      // "fff" prints three millisecond digits and K prints "Z" for UTC kind.
      return new System.DateTime((long)this.value*10000, DateTimeKind.Utc).ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fffK", System.Globalization.CultureInfo.InvariantCulture);
    }

    public string ToUtcString()
    {
      // The "R" pattern prints the RFC 1123 form used in HTTP headers, always labelled GMT.
      return new System.DateTime((long)this.value * 10000, DateTimeKind.Utc).ToString("R", System.Globalization.CultureInfo.InvariantCulture);
    }

    public string ToLocalString()
    {
      var dateTime = new System.DateTime((long)this.value * 10000, DateTimeKind.Utc);
      dateTime = dateTime.ToLocalTime();
      // Writes the machine's local time with its offset after "GMT", e.g. "GMT+02:00"; this is the
      // exact pattern the parse fallback accepts.
      return dateTime.ToString("ddd, dd MMM yyyy HH':'mm':'ss 'GMT'zzz", System.Globalization.CultureInfo.InvariantCulture);
    }

    public string ToHttpDateString() => ToUtcString();

    public double Ticks 
    { 
      get 
      { 
        // Returned as a double, so large tick counts may not be exact integers.
        return this.value * TicksPerMillisecond; 
      } 
    }

    public double TotalMilliseconds 
    { 
      get 
      { 
        return this.value; 
      } 
    }
    public override int GetHashCode()
    {
      return this.value.GetHashCode();
    }

    public static UtcDate FromTicks(double ticks)
    {
      // Plain division keeps the whole tick fraction, unlike the long split in TicksToMs.
      return new UtcDate(ticks / TicksPerMillisecond);
    }

    /// <summary>
    /// DateTime ticks need more bits than a double holds, so whole milliseconds are divided out
    /// as a long first; otherwise a date can land just below its millisecond and print one less.
    /// </summary>
    private static double TicksToMs(long ticks) => ticks / 10000 + ticks % 10000 / TicksPerMillisecond;

    /// <summary>
    /// Same steps as Parse, but returns the raw double so the streaming constructor can assign the
    /// field directly.
    /// </summary>
    private static double ParseValue(string dateStr)
    {
      System.DateTime date;
      if (!System.DateTime.TryParse(dateStr, System.Globalization.CultureInfo.InvariantCulture, parseDateTimeStyles, out date))
      {
        // Fallback to http date parsing
        if (!System.DateTime.TryParseExact(dateStr, "ddd, dd MMM yyyy HH':'mm':'ss 'GMT'zzz", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out date)) { throw new FormatException("The string was not recognized as a valid UtcDate."); }
      }
      return TicksToMs(date.ToUniversalTime().Ticks);
    }
    public static UtcDate Parse(string dateStr)
    {
      System.DateTime date;
      if (!System.DateTime.TryParse(dateStr, System.Globalization.CultureInfo.InvariantCulture, parseDateTimeStyles, out date))
      {
        // Fallback to http date parsing
        if (!System.DateTime.TryParseExact(dateStr, "ddd, dd MMM yyyy HH':'mm':'ss 'GMT'zzz", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out date)) { throw new FormatException("The string was not recognized as a valid UtcDate."); }
      }
      return new UtcDate(TicksToMs(date.ToUniversalTime().Ticks));
    }
    /// <summary>
    /// Never throws on bad input: it returns false and sets date to zero milliseconds, and a null
    /// string also just yields false.
    /// </summary>
    public static bool TryParse(string dateStr, out UtcDate date)
    {
      System.DateTime dateTime;
      bool valid = System.DateTime.TryParse(dateStr, System.Globalization.CultureInfo.InvariantCulture, parseDateTimeStyles, out dateTime);
      if (!valid)
      {
        // Fallback to http date parsing
        valid = System.DateTime.TryParseExact(dateStr, "ddd, dd MMM yyyy HH':'mm':'ss 'GMT'zzz", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out dateTime);
      }
      if (valid)
      {
        date = new UtcDate(TicksToMs(dateTime.ToUniversalTime().Ticks));
      }
      else
      {
        date = new UtcDate(0);
      }

      return valid;
    }
    /// <summary>
    /// Keeps the sub-millisecond fraction of the clock, so Now seldom equals a value that went
    /// through ToString and Parse.
    /// </summary>
    public static UtcDate Now { get { return new UtcDate(TicksToMs(System.DateTime.UtcNow.Ticks)); } }

    public override bool Equals(object obj)
    {
      if (obj == null) return false;
      // The "as" cast gives null for any boxed type other than UtcDate, so objects of other types
      // compare unequal.
      UtcDate? other = obj as UtcDate?;
      if (other == null) return false;
      else return ((UtcDate)other).value == this.value;
    }
    public bool Equals(UtcDate b)
    {
      return b.value == this.value;
    }

    public static bool operator ==(UtcDate lhs, UtcDate rhs)
    {
      return lhs.Equals(rhs);
    }

    public static bool operator !=(UtcDate lhs, UtcDate rhs)
    {
      return !(lhs.Equals(rhs));
    }

    public static bool operator <(UtcDate lhs, UtcDate rhs)
    {
      return lhs.value < rhs.value;
    }

    public static bool operator <=(UtcDate lhs, UtcDate rhs)
    {
      return lhs.value <= rhs.value;
    }

    public static bool operator >(UtcDate lhs, UtcDate rhs)
    {
      return lhs.value > rhs.value;
    }

    public static bool operator >=(UtcDate lhs, UtcDate rhs)
    {
      return lhs.value >= rhs.value;
    }
    /// <summary>
    /// Uses double.CompareTo on the stored milliseconds, which matches the ordering operators above
    /// for ordinary numbers.
    /// </summary>
    public int CompareTo(UtcDate other)
    {
      return this.value.CompareTo(other.value);
    }

    public static System.TimeSpan operator -(UtcDate a, UtcDate b)
    {
      // The difference of the two millisecond counts becomes a TimeSpan.
      return System.TimeSpan.FromMilliseconds(a.TotalMilliseconds - b.TotalMilliseconds);
    }
    public static UtcDate operator +(UtcDate a, UtcDate b)
    {
      // Sums the two raw millisecond counts, each measured from tick zero.
      return new UtcDate(a.TotalMilliseconds + b.TotalMilliseconds);
    }

    public static UtcDate operator -(UtcDate a, System.TimeSpan b)
    {
      return new UtcDate(a.TotalMilliseconds - b.TotalMilliseconds);
    }
    public static UtcDate operator +(UtcDate a, System.TimeSpan b)
    {
      return new UtcDate(a.TotalMilliseconds + b.TotalMilliseconds);
    }

    public static explicit operator DateTime(UtcDate v)
    {
     // Truncates the fraction the same way ToString does, and always produces UTC kind.
     return new System.DateTime((long)v.value * 10000, DateTimeKind.Utc);
    }
  }
}
