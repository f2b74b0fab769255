/*
 * Front plugin entry point. On construction it creates the label Printer and adds two plugin-menu
 * buttons that open document windows. It also clears both act caches when the cafe session closes
 * and logs the storehouse accounts read from the iiko server. Each disposable it registers goes on
 * a stack, and Dispose releases them in reverse order. It also hooks process-wide handlers that
 * log the contents of AggregateException.
 */
using LormeDor.Front.Plugin.Kitchen.Models;
using LormeDor.Front.Plugin.Kitchen.WPF;
using Resto.Front.Api;
using Resto.Front.Api.Attributes;
using Resto.Front.Api.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Threading;
using LormeDor.Front.Plugin.Kitchen.Properties;
using LormeDor.Front.UI;

namespace LormeDor.Front.Plugin.Kitchen
{
    [PluginLicenseModuleId(21016318)]
    public sealed class LormeDorKitchen : IFrontPlugin
    {
        private static CreateDocWpf createDocWpf  { get; set; }
        private static AllDocuments allDocuments { get; set; }

        private readonly Stack<IDisposable> _subscriptions = new Stack<IDisposable>();
        private List<Guid> printedDeliveryProduct = new List<Guid>();
        private readonly Printer _printer;

        public LormeDorKitchen()
        {
            try
            {
                _printer = new Printer();
                // The Printer goes on the stack first, so Dispose releases it last.
                _subscriptions.Push(_printer);
                
                _subscriptions.Push(
                PluginContext.Operations.AddButtonToPluginsMenu("Создать документ", CreateDoc));
                _subscriptions.Push(
                PluginContext.Operations.AddButtonToPluginsMenu("Открыть документ", OpenDoc));
                var subscription =
                PluginContext.Notifications.CafeSessionClosing.Subscribe(CafeSessionClose);
                _subscriptions.Push(subscription);

                // This is a blocking network call during plugin start. Its failures are logged
                // inside LogAccountEntities and do not stop the launch.
                LogAccountEntities();
            }
            catch (Exception ex)
            {
                PluginContext.Log.Error(ex.Message, ex);
            }

            // These handlers and the configuration log run even when the try above failed partway,
            // leaving only the subscriptions pushed before the failure.
            AppDomain.CurrentDomain.UnhandledException += UnhandledExceptionHandler;
            System.Threading.Tasks.TaskScheduler.UnobservedTaskException += UnhandledTaskExceptionHandler;

            PluginContext.Log.Info("Configuration:");
            PluginContext.Log.Info($"DefaultPrinterPort: {Configuration.Default.DefaultPrinterPort}");
            PluginContext.Log.Info("========================================");
            PluginContext.Log.Info("KitchenPrinterIp " + Configuration.Default.KitchenPrinterIp);
            PluginContext.Log.Info("KitchenPrinterName " + Configuration.Default.KitchenUSBPrinterName);
            PluginContext.Log.Info("========================================");
            PluginContext.Log.Info("Plugin has been successfully launched.");

        }

        private void CafeSessionClose((IReceiptPrinter printer, IViewManager viewManager) obj)
        {
            PluginContext.Log.Info("Delete acts");
            // Fresh cache wrappers over the same files are created just to clear them, so both
            // caches are emptied at each cafe session close.
            ActToCheckCache check = new ActToCheckCache();
            check.Instanse.Clear();
            ActToSendCache sendCache = new ActToSendCache();
            sendCache.Instanse.Clear();
        }

        private void OpenDoc((IViewManager viewManager, IReceiptPrinter printer) obj)
        {
            // The window is created and shown on the UI dispatcher. ShowDialog makes it modal, and
            // Topmost keeps it above other windows.
            UiDispatcher.DispatcherCallback(() =>
            {
                allDocuments = new AllDocuments(obj.viewManager);
                allDocuments.Topmost = true;
                allDocuments.ShowDialog();
            });
        }
        private void CreateDoc((IViewManager viewManager, IReceiptPrinter printer) obj)
        {
            UiDispatcher.DispatcherCallback(() =>
            {
                // The static field keeps a reference to the last window opened.
                createDocWpf = new CreateDocWpf(obj.viewManager, ActState.New, "");
                createDocWpf.Topmost = true;
                createDocWpf.ShowDialog();
            });
        }

        private void LogAccountEntities()
        {
            try
            {
                List<AccountEntity> accountEntities = IikoApiClient.Instance.GetAccountEntities();

                StringBuilder entitiesList = new StringBuilder();
                // Only entities typed INVENTORY_ASSETS are written, one "Id: …, Name: …." line
                // each. A null list throws here and ends in the catch.
                var storehouseAccounts = from x in accountEntities where x.Type=="INVENTORY_ASSETS" select x;

                entitiesList.AppendLine("\nStorehouse accounts:");
                foreach (var entity in storehouseAccounts)
                {
                    entitiesList.Append("Id: ").Append(entity.Id).Append(", Name: ").Append(entity.Name).AppendLine(".");
                }
                PluginContext.Log.Info(entitiesList.ToString());
            }
            catch(Exception ex)
            {
                PluginContext.Log.Error($"{ex}");
            }
        }

        public void Dispose()
        {
            AppDomain.CurrentDomain.UnhandledException -= UnhandledExceptionHandler;
            System.Threading.Tasks.TaskScheduler.UnobservedTaskException -= UnhandledTaskExceptionHandler;

            // Pops until the stack is empty, so subscriptions end in the reverse of their creation
            // order. Only a RemotingException is swallowed, and it does not stop the rest.
            while (_subscriptions.Any())
            {
                var subscription = _subscriptions.Pop();
                try
                {
                    subscription.Dispose();
                }
                catch (System.Runtime.Remoting.RemotingException)
                {
                }
            }
        }
        private static void UnhandledExceptionHandler(object sender, UnhandledExceptionEventArgs args)
        {
            // Only AggregateException objects are logged. Any other unhandled exception passes
            // through this handler untouched.
            if(args.ExceptionObject is AggregateException agregateException)
            {
                agregateException.Handle(AggregateExceptionHandler);
            }
        }
        private static void UnhandledTaskExceptionHandler(object sender, UnobservedTaskExceptionEventArgs args)
        {
            if (args.Exception != null)
            {
                args.Exception.Handle(AggregateExceptionHandler);
                // Marking it observed stops the runtime from escalating the unobserved task
                // exception.
                args.SetObserved();
            }
        }
        private static bool AggregateExceptionHandler(Exception arg)
        {
            PluginContext.Log.Error(arg.Source);
            PluginContext.Log.Error(arg.Message);
            // Returning true marks every inner exception as handled, so Handle rethrows none of
            // them.
            return true;
        }
    }
}
