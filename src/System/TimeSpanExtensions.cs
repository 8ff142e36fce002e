/*
 * Adds scaling, ratio and remainder arithmetic for TimeSpan, all done on the tick count. Multiply
 * also carries an inline-code attribute holding a script expression for the same operation.
 */
using System.Runtime.CompilerServices;

namespace System {
    public static class TimeSpanExtensions {
        [InlineCode("new ss.TimeSpan(Math.trunc({time}.ticks * {scalar}))")]
        public static TimeSpan Multiply(this TimeSpan time, double scalar) {
            // Truncates toward zero: 10 ticks times 0.25 gives 2.5, stored as 2 ticks.
            return new TimeSpan((long)Math.Truncate(time.Ticks * scalar));
        }

        public static double Divide(this TimeSpan time, TimeSpan divTime) {
            if (divTime.Ticks == 0)
                throw new DivideByZeroException();

            return (double)time.Ticks / divTime.Ticks;
        }

        public static TimeSpan Divide(this TimeSpan time, double divideBy) {
            if (divideBy == 0d)
                throw new DivideByZeroException();

            // Divides by multiplying with the reciprocal, so the result is also truncated.
            return Multiply(time, 1 / divideBy);
        }

        public static TimeSpan Mod(this TimeSpan time, TimeSpan value) {
            // Uses integer remainder on ticks, so the sign follows time, and a zero value throws
            // DivideByZeroException from the % operator.
            return TimeSpan.FromTicks(time.Ticks % value.Ticks);
        }
    }
}
