/*
 * Tests exercise CacheService over System.Runtime.Caching for single items, batches and query
 * results, and they exercise ModelCache's check on model ids. Each CacheService is named after its
 * test, and each is disposed at the end of its test. Note, NoteFilter and NoteQuery form the
 * smallest model, filter and query shape that the cache's query keys accept.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Caching;
using CyroRex.Data;
using CyroRex.Data.Caching;
using CyroRex.Data.Caching.Extensions;
using CyroRex.Data.Caching.Factories;
using CyroRex.NData;
using Xunit;

namespace Devices.Tests.DataCaching
{
    public sealed class CacheServiceTests
    {
        /// <summary>
        /// The generic and the explicit non-generic GetId both return Id. A Note left at its
        /// default Id of 0 therefore has a default id.
        /// </summary>
        public sealed class Note : IModel<int>
        {
            public int Id { get; set; }
            public string Text { get; set; }
            public int GetId() => Id;
            object IModel.GetId() => Id;
        }

        public sealed class NoteFilter : QueryFilter<Note>
        {
            /// <summary>
            /// A get-only filter property, set in place through Equal; the query tests compare
            /// queries by this value.
            /// </summary>
            public FilterProperty<string> Text { get; } = new FilterProperty<string>();
        }

        public sealed class NoteQuery : QueryOptions<Note, NoteFilter>
        {
        }

        /// <summary>
        /// A getter, so every use builds a new infinite policy and no entry expires while a test
        /// runs.
        /// </summary>
        private static CacheItemPolicy Policy => DefaultCacheItemPolicyFactory.Instance.CreateInfinitePolicy();

        [Fact]
        public void SetThenGetReturnsTheStoredItem()
        {
            using (var cache = new CacheService<Note>(nameof(SetThenGetReturnsTheStoredItem)))
            {
                var note = new Note { Id = 1, Text = "a" };
                cache.Set("1", note, Policy);

                Assert.Same(note, cache.Get("1"));
                Assert.Null(cache.Get("2"));
            }
        }

        [Fact]
        public void UpdatedAndRemovedFireOncePerChangeEvenWhenOnePolicyServesManyItems()
        {
            using (var cache = new CacheService<Note>(nameof(UpdatedAndRemovedFireOncePerChangeEvenWhenOnePolicyServesManyItems)))
            {
                var updated = new List<string>();
                var removed = new List<CacheItemRemovedEventArgs<Note>>();
                cache.ItemUpdated += (s, e) => updated.Add(e.Key);
                cache.ItemRemoved += (s, e) => removed.Add(e);

                var notes = Enumerable.Range(1, 4).Select(i => new Note { Id = i }).ToArray();
                // One policy object serves four keys, "1" to "4", taken from each note's Id.
                cache.Set(notes, n => n.Id.ToString(), Policy);
                cache.Set("4", new Note { Id = 4, Text = "replaced" }, Policy);
                cache.Remove("4");

                // Each of the four keys is updated once, and replacing "4" fires its update again.
                // Removing "4" fires none.
                Assert.Equal(new[] { "1", "2", "3", "4", "4" }, updated);
                // Replacing "4" does not count as a removal, so only Remove fires ItemRemoved. It
                // fires once and carries the replacement value.
                var removal = Assert.Single(removed);
                Assert.Equal("replaced", removal.Value.Text);
                Assert.Equal(CacheEntryRemovedReason.Removed, removal.Reason);
            }
        }

        [Fact]
        public void AQueryResultIsKeptPerQueryAndLosesARemovedItem()
        {
            using (var cache = new CacheService<Note>(nameof(AQueryResultIsKeptPerQueryAndLosesARemovedItem)))
            {
                var query = new NoteQuery();
                query.Filter.Text.Equal("x");
                var notes = new[] { new Note { Id = 1, Text = "x" }, new Note { Id = 2, Text = "x" } };
                // The result is stored under the query. Each note is also keyed by its Id, which
                // lets a later removal by key reach the result.
                cache.Set(new Query<Note>(query), notes, n => n.Id.ToString(), Policy);

                var sameQuery = new NoteQuery();
                sameQuery.Filter.Text.Equal("x");
                var otherQuery = new NoteQuery();
                otherQuery.Filter.Text.Equal("y");

                // A separate query with the same filter value finds the stored result. The filter
                // value "y" finds nothing, which gives null.
                Assert.Equal(notes, cache.Get(new Query<Note>(sameQuery)));
                Assert.Null(cache.Get(new Query<Note>(otherQuery)));

                cache.Remove("2");
                // Removing note "2" by key also drops it from the cached result for the query.
                Assert.Equal(new[] { notes[0] }, cache.Get(new Query<Note>(query)));
            }
        }

        [Fact]
        public void ModelCacheRefusesAModelWithoutId()
        {
            using (var cache = new ModelCache<Note>())
            {
                // new Note() has Id 0, the default for int, so Set refuses it before storing.
                var error = Assert.Throws<ArgumentException>(() => cache.Set(new Note(), Policy));
                Assert.StartsWith("IModel has no ID or its ID is defined to be default.", error.Message);
            }
        }
    }
}
