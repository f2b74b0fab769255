using System;
using System.Collections.Generic;
using System.Linq;
using LormeDor.Front.Plugin.Kitchen.Models;
using LormeDor.Front.Plugin.Kitchen.Properties;
using Xunit;

namespace LormeDor.Front.Plugin.Kitchen.Tests
{
    public class IikoApiClientTests : IClassFixture<IikoServerFixture>
    {
        private static readonly Guid soup = Guid.NewGuid();
        private static readonly Guid salad = Guid.NewGuid();

        /// <summary>
        /// The document CreateDocWpf.SendButtonClick builds from the act's rows.
        /// </summary>
        private static ProductionDocumentModel Document() => new ProductionDocumentModel
        {
            StoreTo = Configuration.Default.StoteTo,
            StoreFrom = Configuration.Default.StoreFrom,
            DateIncoming = DateTime.Now,
            Status = "PROCESSED",
            Items = new Items
            {
                Item = new List<Item>
                {
                    new Item { Num = 0, Product = soup.ToString(), Amount = 2 },
                    new Item { Num = 1, Product = salad.ToString(), Amount = 5 }
                }
            }
        };

        [Fact]
        public void StartListsTheStoresAsInventoryAssets()
        {
            // Stores are the accounts of type INVENTORY_ASSETS; the last assert shows the list
            // reaches the caller unfiltered, with other account types still in it.
            var accounts = IikoApiClient.Instance.GetAccountEntities();

            var stores = accounts.Where(a => a.Type == "INVENTORY_ASSETS").Select(a => a.Id).ToList();
            Assert.Contains(Configuration.Default.StoreFrom, stores);
            Assert.Contains(Configuration.Default.StoteTo, stores);
            Assert.Contains(accounts, a => a.Type != "INVENTORY_ASSETS");
        }

        [Fact]
        public void SentDocumentIsValidAndGetsANumber()
        {
            var result = IikoApiClient.Instance.ProductionDocument(Document());

            Assert.True(result.Valid);
            Assert.False(string.IsNullOrEmpty(result.DocumentNumber));
        }

        [Fact]
        public void StoreReportHoldsTheSentDocumentsRows()
        {
            var number = IikoApiClient.Instance.ProductionDocument(Document()).DocumentNumber;

            var rows = IikoApiClient.Instance.GetStoreReport().StoreReportItemDto.Where(r => r.DocumentNum == number).ToList();

            Assert.Equal(new[] { soup.ToString(), salad.ToString() }, rows.Select(r => r.Product));
            Assert.Equal(new[] { 2.0, 5.0 }, rows.Select(r => r.Amount));
        }

        [Fact]
        public void StoreReportIsNullWhenTheServerCantBeReached()
        {
            var client = IikoApiClient.Instance;
            var address = Configuration.Default.IikoAddresServer;
            // FreePort's listener is already stopped, so nothing listens on that port and the
            // connection fails.
            Configuration.Default["IikoAddresServer"] = $"https://localhost:{Host.FreePort()}/";
            try
            {
                // The old client stays in client and is put back in finally, so later tests use it
                // with the fixture's address.
                IikoApiClient.Instance = null;

                Assert.Null(IikoApiClient.Instance.GetStoreReport());
            }
            finally
            {
                Configuration.Default["IikoAddresServer"] = address;
                IikoApiClient.Instance = client;
            }
        }

        [Fact]
        public void WrongPasswordShowsTheServersMessageAndSendsNothing()
        {
            Configuration.Default["IikoPassword"] = "wrong";
            try
            {
                Host.Front.Messages.Clear();

                Assert.Null(IikoApiClient.Instance.ProductionDocument(Document()));
                // Messages was cleared just before, so Single proves this send produced exactly
                // one message.
                Assert.Equal(("error", "Wrong login or password", "Kitchen"), Host.Front.Messages.Single());
            }
            finally
            {
                // Put back to the same constant the fixture set at start.
                Configuration.Default["IikoPassword"] = IikoServerFixture.Password;
            }
        }
    }
}
