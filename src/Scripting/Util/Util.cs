/*
 * Static helpers for random numbers, rounding, compact number text, Unix-time conversion, clamped
 * arithmetic and JSON deserialization through Newtonsoft.Json. Time conversions measure from the
 * UTC epoch held in UnixStart. NumberToString walks the NumberUnits suffix table. The only state
 * is these two read-only fields.
 */
using System;
using Newtonsoft.Json;

namespace PelbeRio
{
    public static class Util
    {
        static readonly DateTime UnixStart = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        static readonly string[] NumberUnits = { "", "K", "M", "B", "T" };

        /// <summary>
        /// 随机整数 [min, max)，min == max 时返回 min
        /// </summary>
        public static int RandomInt(int min, int max)
        {
            // Also covers max < min, returning min instead of passing an inverted range to
            // Random.Range.
            if (max <= min)
            {
                return min;
            }
            // The int overload excludes max, so (1, 4) yields 1, 2 or 3.
            return UnityEngine.Random.Range(min, max);
        }

        /// <summary>
        /// 随机小数，保留 digits 位小数
        /// </summary>
        public static float RandomFloat(float min, float max, int digits = 2)
        {
            // Math.Round defaults to round-half-to-even, so a value of 0.125 can become 0.12.
            return ParseFloat(RandomFloatSimple(min, max), digits);
        }

        public static float RandomFloatSimple(float min, float max)
        {
            return UnityEngine.Random.Range(min, max);
        }

        public static float ParseFloat(float value, int digits)
        {
            return (float)Math.Round(value, digits);
        }

        /// <summary>
        /// 大数字显示：1.5K、2.33M（舍去两位以后的小数）
        /// </summary>
        public static string NumberToString(double value)
        {
            int unit = 0;
            // Divides by 1000 per suffix and stops at T, so larger values keep T with a mantissa
            // above 1000.
            while (value >= 1000 && unit < NumberUnits.Length - 1)
            {
                value /= 1000;
                unit++;
            }
            // 1234567 becomes 1.234567 with unit M, then floor(123.4567) / 100 gives "1.23M"; 1500
            // gives "1.5K".
            return (Math.Floor(value * 100) / 100).ToString("0.##") + NumberUnits[unit];
        }

        /// <summary>
        /// 距现在过去的秒数
        /// </summary>
        public static double GetDiffSeconds(DateTime time)
        {
            // Uses local time and is negative for times in the future.
            return (DateTime.Now - time).TotalSeconds;
        }

        /// <summary>
        /// 是否同一天
        /// </summary>
        public static bool IsSameDay(DateTime a, DateTime b)
        {
            // Compares calendar dates only, so 23:59 and 00:01 of the next day differ.
            return a.Date == b.Date;
        }

        /// <summary>
        /// 时间转时间戳（秒）
        /// </summary>
        public static int TimeToSeconds(DateTime time)
        {
            // ToUniversalTime treats an Unspecified time as local, and Floor drops fractions of a
            // second.
            return (int)Math.Floor((time.ToUniversalTime() - UnixStart).TotalSeconds);
        }

        public static DateTime SecondsToTime(int seconds)
        {
            return UnixStart.AddSeconds(seconds).ToLocalTime();
        }

        /// <summary>
        /// 数值变化，限制在 [0, max]
        /// </summary>
        public static long ValueChangeLimit(long cur, long delta, long max)
        {
            // Checked before adding so cur + delta cannot overflow: cur 90, delta 20, max 100
            // gives 90 > 80, so 100.
            if (delta > 0 && cur > max - delta)
            {
                return max;
            }
            // A negative delta stops at 0: cur 5, delta -10 gives Max(0, -5) = 0.
            return Math.Max(0, Math.Min(max, cur + delta));
        }

        /// <summary>
        /// 消息数据（json）转客户端对象
        /// </summary>
        public static T NetObjToClient<T>(object data)
        {
            // Null yields default(T): null for reference types, zero for numbers.
            if (data == null)
            {
                return default(T);
            }
            // data.ToString() must produce JSON text; a string passes through unchanged.
            return JsonConvert.DeserializeObject<T>(data.ToString());
        }

        public static T NetStrToClient<T>(string json)
        {
            // A null string reaches the null check above and returns default(T).
            return NetObjToClient<T>(json);
        }
    }
}
