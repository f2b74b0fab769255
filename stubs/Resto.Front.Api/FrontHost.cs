// Stand-in for the front program's side of the plugin API: a plain in-memory host that a test
// or a try puts into PluginContext, with its products, the messages posted to staff, a log, the
// plugin menu and a data folder.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.UI;

namespace Resto.Front.Api.Host
{
    public sealed class FrontHost : IOperationService, INotificationService, ILog, IIntegrationService
    {
        private readonly string dataDirectory;

        public FrontHost(string dataDirectory)
        {
            this.dataDirectory = dataDirectory;
        }

        public List<Product> Products { get; } = new List<Product>();

        /// <summary>
        /// Messages shown to staff, each as kind ("notification", "warning", "error"), text and source.
        /// </summary>
        public List<(string kind, string message, string source)> Messages { get; } = new List<(string, string, string)>();

        public List<string> LogLines { get; } = new List<string>();

        public Dictionary<string, Action<(IViewManager viewManager, IReceiptPrinter printer)>> MenuButtons { get; } =
            new Dictionary<string, Action<(IViewManager viewManager, IReceiptPrinter printer)>>();

        /// <summary>
        /// Never emits in this stub, unlike the front program, which raises it when the cafe
        /// session closes.
        /// </summary>
        public IObservable<(IReceiptPrinter printer, IViewManager viewManager)> CafeSessionClosing { get; } =
            new Subject<(IReceiptPrinter printer, IViewManager viewManager)>();

        public IDisposable AddButtonToPluginsMenu(string caption, Action<(IViewManager viewManager, IReceiptPrinter printer)> callback)
        {
            MenuButtons.Add(caption, callback);
            return Disposable.Create(() => MenuButtons.Remove(caption));
        }

        public IReadOnlyList<IProduct> GetActiveProducts() => Products;

        public IProduct GetProductById(Guid id) => Products.FirstOrDefault(p => p.Id == id);

        /// <summary>
        /// The timeout is ignored and nothing is shown: the message is only added to Messages,
        /// where the front program would show it to staff.
        /// </summary>
        public void AddNotificationMessage(string message, string source, TimeSpan? timeout = null) => Messages.Add(("notification", message, source));

        public void AddWarningMessage(string message, string source, TimeSpan? timeout = null) => Messages.Add(("warning", message, source));

        public void AddErrorMessage(string message, string source, TimeSpan? timeout = null) => Messages.Add(("error", message, source));

        public void Info(string message) => LogLines.Add("INFO " + message);

        public void Error(string message) => LogLines.Add("ERROR " + message);

        public void Error(string message, Exception exception) => LogLines.Add("ERROR " + message + " " + exception);

        public string GetDataStorageDirectoryPath() => dataDirectory;
    }

    public class Product : IProduct
    {
        public Guid Id { get; set; } = Guid.NewGuid();
        public string Name { get; set; }
        public string ForeignName { get; set; }
        public string DescriptionForeign { get; set; }
        public decimal Price { get; set; }
        public TimeSpan? ExpirationTime { get; set; }
        public List<ProductBarcodeContainer> Barcodes { get; } = new List<ProductBarcodeContainer>();
        public IReadOnlyList<IProductBarcodeContainer> BarcodeContainers => Barcodes;
    }

    public class ProductBarcodeContainer : IProductBarcodeContainer
    {
        public string Barcode { get; set; }
    }
}
