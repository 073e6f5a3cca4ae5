/*
 * Splits a list into the items at the given indices and the remaining items. It removes those
 * items from the caller's list in place and returns that same list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Flexibility
{
    public static class dispatch
    {
        public static List<object> dispatchIndex(List<object> list, List<int> index, out List<object> lisitem)
        {
            // The snapshot keeps the original positions for reading the picked items after
            // removal.
            List<object> lis = list.ToList();
            List<object> item = new List<object>();

            List<int> ind = index;
            List<int> sorteddInd = ind.Distinct().ToList();
            sorteddInd.Sort();
            List<int> sortedInd = sorteddInd.ToList();

            // For 5 items and indices {3,1,3,9}, valids is [1,3]. Removal calls RemoveAt(1) and
            // then RemoveAt(3-1). The ascending, duplicate-free order makes the "-i" offset
            // correct.
            List<int> valids = new List<int>();
            for (int i = 0; i < sortedInd.Count; i++)
            {
                if (sortedInd[i] >= 0 && sortedInd[i] < list.Count)
                {
                    valids.Add(sortedInd[i]);
                }
            }

            // Cull out element by index
            for (int i = 0; i < valids.Count; i++) list.RemoveAt(valids[i] - i);

            // Take the lisItem
            foreach (int value in valids) item.Add(lis[value]);

            lisitem = item;
            return list;
        }
    }
}
