/*
 * Shared random number source.
 */
using System;

namespace DALTETEC.Core
{
    public static class RNG
    {
        private static Random random = new Random();

        /// <summary>
        /// A random int in [min, max], both inclusive; min when max is below min.
        /// </summary>
        public static int Get(int min, int max)
        {
            return max < min ? min : random.Next(min, max + 1);
        }
    }
}
