// Stand-in for the POS front program's plugin API: the front program is a host program that no
// registry serves, so this holds only the types and members the kitchen plugin calls.
using System;
using System.Collections.Generic;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.UI;

namespace Resto.Front.Api
{
    /// <summary>
    /// A plugin class the front program creates at start and disposes at stop.
    /// </summary>
    public interface IFrontPlugin : IDisposable
    {
    }

    /// <summary>
    /// The services the front program hands to its plugins; whoever plays the host sets them.
    /// </summary>
    public static class PluginContext
    {
        public static IOperationService Operations { get; set; }
        public static INotificationService Notifications { get; set; }
        public static ILog Log { get; set; }
        public static IIntegrationService Integration { get; set; }
    }

    public interface IOperationService
    {
        IDisposable AddButtonToPluginsMenu(string caption, Action<(IViewManager viewManager, IReceiptPrinter printer)> callback);
        IReadOnlyList<IProduct> GetActiveProducts();
        IProduct GetProductById(Guid id);
        void AddNotificationMessage(string message, string source, TimeSpan? timeout = null);
        void AddWarningMessage(string message, string source, TimeSpan? timeout = null);
        void AddErrorMessage(string message, string source, TimeSpan? timeout = null);
    }

    public interface INotificationService
    {
        IObservable<(IReceiptPrinter printer, IViewManager viewManager)> CafeSessionClosing { get; }
    }

    public interface ILog
    {
        void Info(string message);
        void Error(string message);
        void Error(string message, Exception exception);
    }

    public interface IIntegrationService
    {
        string GetDataStorageDirectoryPath();
    }
}

namespace Resto.Front.Api.Attributes
{
    /// <summary>
    /// Names the licence module the front program checks before it starts the plugin.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PluginLicenseModuleIdAttribute : Attribute
    {
        public PluginLicenseModuleIdAttribute(int moduleId)
        {
        }
    }
}

namespace Resto.Front.Api.UI
{
    public interface IReceiptPrinter
    {
    }

    public interface IViewManager
    {
        /// <summary>
        /// Shows a dialog of the given type; null when it is cancelled.
        /// </summary>
        object ShowInputDialog(string title, Data.View.InputDialogTypes types);
    }
}

namespace Resto.Front.Api.Data.View
{
    [Flags]
    public enum InputDialogTypes
    {
        Number = 1
    }

    public class NumberInputDialogResult
    {
        public NumberInputDialogResult(int number)
        {
            Number = number;
        }

        public int Number { get; }
    }
}

namespace Resto.Front.Api.Data.Assortment
{
    public interface IProduct
    {
        Guid Id { get; }
        string Name { get; }
        string ForeignName { get; }
        string DescriptionForeign { get; }
        decimal Price { get; }
        TimeSpan? ExpirationTime { get; }
        IReadOnlyList<IProductBarcodeContainer> BarcodeContainers { get; }
    }

    public interface IProductBarcodeContainer
    {
        string Barcode { get; }
    }
}
