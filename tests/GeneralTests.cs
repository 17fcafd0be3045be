/*
 * Tests FilteredObservableCollection, a live view that shows only the source items its Filter
 * accepts, and a few extension helpers. Reads and indices go by view positions, and source changes
 * are passed on only where they touch a visible item. Writes through the view change the source
 * but refuse items the filter would hide. xUnit builds a new instance for each test, so every test
 * starts from a fresh source of 1 to 6 and its even view.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Threading;
using General;
using General.Extensions;
using Xunit;

namespace Tests
{
    public class GeneralTests
    {
        private readonly ObservableCollection<int> source = new ObservableCollection<int> { 1, 2, 3, 4, 5, 6 };
        private readonly FilteredObservableCollection<int> even;

        public GeneralTests()
        {
            even = new FilteredObservableCollection<int>(source) { Filter = i => i % 2 == 0 };
        }

        [Fact]
        public void ViewShowsOnlyAcceptedItemsLive()
        {
            Assert.Equal(new[] { 2, 4, 6 }, even.ToArray());
            Assert.Equal(3, even.Count);
            // Positions count only visible items: index 1 is 4, 6 sits at 2, and the hidden 3
            // gives -1.
            Assert.Equal(4, even[1]);
            Assert.Equal(2, even.IndexOf(6));
            Assert.Equal(-1, even.IndexOf(3));
            source.Add(8);
            Assert.Equal(new[] { 2, 4, 6, 8 }, even.ToArray());
        }

        [Fact]
        public void SourceChangesAreReportedWithoutHiddenItems()
        {
            var actions = new System.Collections.Generic.List<string>();
            // Records each event as its action plus its item count, for example Add1 for one added
            // item.
            even.CollectionChanged += (s, e) => actions.Add(e.Action + (e.NewItems ?? e.OldItems)?.Count.ToString());
            source.Add(7);
            source.Add(10);
            source.Remove(2);
            source[0] = 12;
            // Adding 7 raises nothing, adding 10 raises Add1 and removing 2 raises Remove1.
            // Replacing the hidden 1 by 12 is seen as an add, since only the new item is visible.
            Assert.Equal(new[] { "Add1", "Remove1", "Add1" }, actions);
        }

        [Fact]
        public void MoveAndEqualReplaceOnTheSourceAreReportedAsReplace()
        {
            var events = new System.Collections.Generic.List<NotifyCollectionChangedEventArgs>();
            even.CollectionChanged += (s, e) => events.Add(e);
            // Moving 4 to the front gives the source 4, 1, 2, 3, 5, 6 and the view 4, 2, 6,
            // reported as a Replace with 4. Setting source[2], which now holds 2, to 2 again is
            // also a Replace.
            source.Move(3, 0);
            source[2] = 2;
            Assert.Equal(new[] { 4, 2, 6 }, even.ToArray());
            Assert.All(events, e => Assert.Equal(NotifyCollectionChangedAction.Replace, e.Action));
            Assert.Equal(new[] { 4, 2 }, events.Select(e => (int)e.NewItems[0]));
        }

        [Fact]
        public void AddAndInsertRefuseHiddenItemsAndInsertAfterVisibleOnes()
        {
            Assert.Throws<InvalidOperationException>(() => even.Add(7));
            Assert.Throws<InvalidOperationException>(() => even.Insert(0, 7));
            // Inserting at view position 2, before 6, puts 10 right after the visible 4. It
            // therefore lands ahead of the hidden 5, not just before 6.
            even.Insert(2, 10);
            Assert.Equal(new[] { 1, 2, 3, 4, 10, 5, 6 }, source.ToArray());
            // No visible item comes before position 0, so 0 goes to the very front of the source.
            even.Insert(0, 0);
            Assert.Equal(0, source[0]);
            // The view now has five items, so position 9 is out of range.
            Assert.Throws<ArgumentOutOfRangeException>(() => even.Insert(9, 8));
        }

        [Fact]
        public void RemoveAndClearTouchOnlyVisibleItems()
        {
            // Removing a hidden item gives false and leaves the source alone. RemoveAt(1) removes
            // 4, the second visible item.
            Assert.False(even.Remove(3));
            even.RemoveAt(1);
            Assert.Equal(new[] { 1, 2, 3, 5, 6 }, source.ToArray());
            // Only 2 and 6 remain visible, so position 5 throws, and Clear removes just those two.
            Assert.Throws<ArgumentOutOfRangeException>(() => even.RemoveAt(5));
            even.Clear();
            Assert.Equal(new[] { 1, 3, 5 }, source.ToArray());
        }

        [Fact]
        public void IndexerSetReplacesTheVisibleItem()
        {
            // View position 2 is 6, which sits at source index 5. The odd 9 would be hidden, so
            // setting it throws.
            even[2] = 8;
            Assert.Equal(8, source[5]);
            Assert.Throws<InvalidOperationException>(() => even[0] = 9);
        }

        [Fact]
        public void HelpersChunkAddRangeAndParseBothDecimalMarks()
        {
            // Five items in chunks of two give sizes 2, 2 and 1.
            Assert.Equal(new[] { 2, 2, 1 }, new[] { 1, 2, 3, 4, 5 }.Chunk(2).Select(c => c.Count()).ToArray());
            var list = new ObservableCollection<int>();
            list.AddRange(new[] { 1, 2 });
            Assert.Equal(2, list.Count);
            var culture = Thread.CurrentThread.CurrentCulture;
            // Under de-DE the comma is the decimal mark, yet SaveParse is expected to read 1.5
            // from both the point and the comma form.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.Equal(1.5, "1.5".SaveParse());
                Assert.Equal(1.5, "1,5".SaveParse());
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
