/*
 * Lazily splits a sequence into consecutive chunks of chunksize items; for example, seven items
 * with size three give chunks of 3, 3 and 1.
 */
namespace General.Extensions
{
    using System.Collections.Generic;
    using System.Linq;

    public static class IEnumerableExtensions
    {
        public static IEnumerable<IEnumerable<T>> Chunk<T>(this IEnumerable<T> source, int chunksize)
        {
            while (source.Any())
            {
                yield return source.Take(chunksize);
                source = source.Skip(chunksize);
            }
        }
    }
}
