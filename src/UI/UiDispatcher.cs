using System;
using System.Threading;
using System.Windows.Threading;

namespace LormeDor.Front.UI
{
    /// <summary>
    /// One WPF UI thread (STA, running a Dispatcher), started on first use, on which the plugin's
    /// windows are built and shown.
    /// </summary>
    public static class UiDispatcher
    {
        private static readonly Lazy<Dispatcher> dispatcher = new Lazy<Dispatcher>(StartUiThread);

        /// <summary>
        /// Runs the action on the UI thread and waits for it; on that thread it runs at once.
        /// </summary>
        public static void DispatcherCallback(Action action)
        {
            if (dispatcher.Value.CheckAccess())
            {
                action();
            }
            else
            {
                dispatcher.Value.Invoke(action);
            }
        }

        private static Dispatcher StartUiThread()
        {
            Dispatcher result = null;
            using (var started = new ManualResetEventSlim())
            {
                var thread = new Thread(() =>
                {
                    result = Dispatcher.CurrentDispatcher;
                    started.Set();
                    Dispatcher.Run();
                });
                thread.SetApartmentState(ApartmentState.STA);
                thread.IsBackground = true;
                thread.Start();
                started.Wait();
            }
            return result;
        }
    }
}
