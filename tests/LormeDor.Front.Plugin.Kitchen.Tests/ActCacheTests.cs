/*
 * Checks the plugin's act caches through their files: every read uses a new cache object, so a
 * value read back was saved and loaded again, as after a restart. Reading Host.Front first sets
 * PluginContext before any cache is made. All tests share one data folder, so each works on fresh
 * Guids and checks only its own acts until DeleteAllAct empties the cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LormeDor.Front.Plugin.Kitchen.Models;
using Xunit;

namespace LormeDor.Front.Plugin.Kitchen.Tests
{
    public class ActCacheTests
    {
        public ActCacheTests()
        {
            _ = Host.Front;
        }

        /// <summary>
        /// Saving twice under one guid must leave a single act, which the first test checks.
        /// </summary>
        private static NewActCache SaveAct(Guid guid, int count)
        {
            var act = new NewActCache { GuidCache = guid, Products = new List<Product> { new Product { ProductId = Guid.NewGuid(), Count = count } } };
            new ActToSendCache().CheckAndAdd(act, guid);
            return act;
        }

        [Fact]
        public void SavedActIsReadBackAfterARestartAndSavingAgainReplacesIt()
        {
            var guid = Guid.NewGuid();
            SaveAct(guid, 2);
            var saved = SaveAct(guid, 3);

            var read = new ActToSendCache().CheckAct(guid);

            Assert.Equal(saved.Products.Single().ProductId, read.Products.Single().ProductId);
            Assert.Equal(3, read.Products.Single().Count);
            // Items holds acts from every test, so only this guid is counted; a duplicate entry
            // would fail Assert.Single.
            Assert.Single(new ActToSendCache().Instanse.Items, a => a.GuidCache == guid);
        }

        [Fact]
        public void UnknownActGivesNullAndDeletedActsAreGone()
        {
            var kept = Guid.NewGuid();
            var deleted = Guid.NewGuid();
            SaveAct(kept, 1);
            SaveAct(deleted, 1);

            Assert.Null(new ActToSendCache().CheckAct(Guid.NewGuid()));

            new ActToSendCache().DeleteAct(deleted);
            Assert.Null(new ActToSendCache().CheckAct(deleted));
            Assert.NotNull(new ActToSendCache().CheckAct(kept));

            // This also removes acts saved by other tests; that is harmless only because tests run
            // one at a time.
            new ActToSendCache().DeleteAllAct();
            Assert.Empty(new ActToSendCache().Instanse.Items);
        }

        [Fact]
        public void SentActIsLinkedToItsDocumentNumber()
        {
            var guid = Guid.NewGuid();
            new ActToCheckCache().CheckAndAdd(new ActCodeCache { Code = "42", GuidCache = guid }, guid);

            var link = new ActToCheckCache().Instanse.Items.FirstOrDefault(x => x.Code == "42");

            Assert.Equal(guid, link.GuidCache);
        }
    }
}
