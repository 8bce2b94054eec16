using System.Collections;

namespace SELVOTEC.Common
{
    public static class ObjectHelper
    {
        /// <summary>
        /// True for null, an empty or blank string, and a collection with no items.
        /// </summary>
        public static bool IsNullOrEmpty<T>(T value)
        {
            return value switch
            {
                null => true,
                string text => string.IsNullOrWhiteSpace(text),
                ICollection collection => collection.Count == 0,
                IEnumerable sequence => !sequence.GetEnumerator().MoveNext(),
                _ => false
            };
        }
    }
}
