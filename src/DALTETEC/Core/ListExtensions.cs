/*
 * List helpers: Shuffle puts a list's items in random order, in place (Fisher-Yates).
 */
using System.Collections.Generic;

namespace DALTETEC.Core
{
    public static class ListExtensions
    {
        public static void Shuffle<TList, TItem>(this TList list) where TList : IList<TItem>
        {
            for (int i = list.Count - 1; i > 0; i--)
            {
                int j = RNG.Get(0, i);
                TItem item = list[i];
                list[i] = list[j];
                list[j] = item;
            }
        }
    }
}
