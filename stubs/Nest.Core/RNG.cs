// Replaces the maker's framework Nest.Core (not served by any registry): random numbers, ids, shuffling and clamping.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Nest.Core.Util
{
    public static class RNG
    {
        private static int lastId = Random.Shared.Next(1 << 20, 1 << 30);

        // max is excluded.
        public static int Range(int min, int max)
        {
            return Random.Shared.Next(min, max);
        }

        public static double Range(double min, double max)
        {
            return min + Random.Shared.NextDouble() * (max - min);
        }

        public static int NextId => Interlocked.Increment(ref lastId);

        public static IEnumerable<T> Randomize<T>(this IEnumerable<T> source)
        {
            var items = source.ToArray();
            Random.Shared.Shuffle(items);
            return items;
        }
    }

    public static class Mathf
    {
        public static int Clamp(int value, int min, int max)
        {
            return Math.Clamp(value, min, max);
        }
    }
}
