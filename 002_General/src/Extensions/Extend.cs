/*
 * Appends each item of a sequence to an ObservableCollection through Add, so each item raises its
 * own change event.
 */
namespace General.Extensions
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    public static class Extend
    {
        public static void AddRange<T>(this ObservableCollection<T> observableCollection, IEnumerable<T> list)
        {
            foreach (T item in list)
            {
                observableCollection.Add(item);
            }
        }
    }
}
