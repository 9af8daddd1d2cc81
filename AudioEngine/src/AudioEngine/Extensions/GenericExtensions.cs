/*
 * Small helpers: an index search over read-only lists, percent and fraction conversions, and a
 * float comparison with a tolerance of about one millionth.
 */
using System;
using System.Collections.Generic;
namespace AudioEngine.Extensions
{
    public static class GenericExtensions
    {
        /// <summary>
        /// Returns null instead of -1 when no item matches.
        /// </summary>
        public static int? FindIndex<T>(this IReadOnlyList<T> list, Predicate<T> predicate)
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (predicate.Invoke(list[i]))
                {
                    return i;
                }
            }

            return null;
        }

        /// <summary>
        /// Rounds half up for non-negative input. Example: 0.456 gives 45.6 + 0.5 = 46.1, which
        /// truncates to 46.
        /// </summary>
        public static int ToPercent(this float value) => (int)(value * 100 + .5);
        public static float ToFraction(this int value) => ((float)value) / 100F;
        /// <summary>
        /// Truncation toward zero makes any difference under 1e-6 count as equal. Example: 0.3
        /// against 0.3000005 gives -0.5, which truncates to 0, so the result is true.
        /// </summary>
        public static bool IsCloseTo(this float @this, float other) => (int) ((@this - other) * 1e6) == 0;
    }
}
