/*
 * Provides extension methods that copy a sequence into a new ObservableCollection in random order,
 * either on the calling thread or on a thread-pool task.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace Boom3D.Extentions
{
    public static class CollectionExtentions
    {
        // Shuffle current collection
        public static ObservableCollection<T> Shuffle<T>(this IEnumerable<T> source)
        {
            return ShuffleCollection(source);
        }

        // A task that shuffles the collection.
        public static async Task<ObservableCollection<T>> ShuffleAsync<T>(this IEnumerable<T> source)
        {
                return
                    await Task.Run(() =>
                    {
                        return ShuffleCollection(source);
                    }
                    );

        }

        // Shuffles the provided collection.
        private static ObservableCollection<T> ShuffleCollection<T>(IEnumerable<T> source)
        {
            Random rnd = new();
            // Each item gets one random sort key, so a source A, B, C with keys 9, 2, 5 comes out
            // B, C, A; an empty source gives an empty collection.
            return new ObservableCollection<T>(source.OrderBy((item) => rnd.Next()));
        }
    }
}
