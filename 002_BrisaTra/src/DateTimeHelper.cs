/*
 * Returns the time elapsed up to now in UTC from the Unix epoch, or from the fixed reference used
 * by the Century members, as seconds or milliseconds.
 */
using System;

namespace BrisaTra
{
    public class DateTimeHelper
    {
        public static int SecondsSinceEpoch
        {
            get {
                // The cast to int drops the fractional second.
                return (int)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
            }
        }
        public static int SecondsSinceCentury
        {
            get
            {
                return (int)(DateTime.UtcNow - new DateTime(2000, 1, 1)).TotalSeconds;
            }
        }

        public static double MilliSecondsSinceEpoch
        {
            get
            {
                return (DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds;
            }
        }

        public static double MilliSecondsSinceCentury
        {
            get
            {
                return (DateTime.UtcNow - new DateTime(2000, 1, 1)).TotalMilliseconds;
            }
        }

        /// <summary>
        /// A positive deltaMonths is negated, so 3 and -3 both mean three months before now. The
        /// result is the milliseconds from the 2000 reference to that earlier moment.
        /// </summary>
        public static double MilliSecondsSinceBeforeNow(int deltaMonths)
        {
            if (deltaMonths > 0)
            {
                deltaMonths = -deltaMonths;
            }
            return (DateTime.UtcNow.AddMonths(deltaMonths) - new DateTime(2000, 1, 1)).TotalMilliseconds;
        }
    }
}
