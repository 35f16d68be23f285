// Stand-in for the maker's Otimiza.DataExtension: the copy of a dictionary that the multi-edit forms keep to undo
// their changes, written from how the library's classes call it.
using System.Collections.Generic;

namespace Otimiza.DataExtension
{
    public static class DictionaryExtension
    {
        /// <summary>A new dictionary with the same keys and values.</summary>
        public static Dictionary<K, V> Clone<K, V>(this Dictionary<K, V> dictionary)
        {
            return new Dictionary<K, V>(dictionary);
        }
    }
}
