/*
 * Returns 0 to max minus 1 from a Random seeded on each call by a new GUID's hash.
 */
using System;

namespace GarlaZa.Common
{
    internal class RandomHelper
    {
        internal static int GetInt(int max)
        {
            Random random = new Random(Guid.NewGuid().ToString().GetHashCode());
            return random.Next(max);
        }
    }
}
