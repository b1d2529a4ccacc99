/*
 * Groups a list's items by a caller-supplied key into a dictionary of lists, with each list
 * keeping the input order.
 */
using System.Collections.Generic;

public static class ListHelper
{
    // ListHelper.GroupBy
    public static Dictionary<TKey, List<T>> GroupBy<T, TKey>(List<T> list, KeySelector<T, TKey> keySelector)
    {
        var result = new Dictionary<TKey, List<T>>();

        foreach (var item in list)
        {
            var key = keySelector(item);
            List<T> group;
            // A new key gets one fresh list stored for it, so keys a, b, a give a→[1st, 3rd] and
            // b→[2nd].
            if (!result.TryGetValue(key, out group))
            {
                group = new List<T>();
                result.Add(key, group);
            }
            group.Add(item);
        }
        return result;
    }
    public delegate TKey KeySelector<T, TKey>(T item);
}
