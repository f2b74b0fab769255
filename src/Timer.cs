/*
 * Every two minutes, re-checks each IP printer in Printer.Ips and tells the front user only when
 * one changes state. Printer.UnavailablePrinters serves as the memory of which printers were down,
 * and each check is also logged. Driver-connected printers are not checked.
 */
using LormeDor.Front.Plugin.Kitchen.Models;
using LormeDor.Front.Plugin.Kitchen.WPF;
using LormeDor.Front.UI;
using Resto.Front.Api;
using Resto.Front.Api.Attributes;
using Resto.Front.Api.UI;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Timers;
using System.Windows.Controls;
using System.Xml.Serialization;
using Configuration = LormeDor.Front.Plugin.Kitchen.Properties.Configuration;

namespace LormeDor.Front.Plugin.Kitchen
{
    public class Timer
    {
        private static System.Timers.Timer checkPrinterTimer;

        public static void StartCheckPrintersStatusTimer()
        {
            // 120000 ms is two minutes, AutoReset repeats the event, and Enabled starts it.
            // Elapsed runs on a thread-pool thread, not the UI thread.
            checkPrinterTimer = new System.Timers.Timer(120000);
            checkPrinterTimer.Elapsed += OnTimedEvent;
            checkPrinterTimer.AutoReset = true;
            checkPrinterTimer.Enabled = true;
        }

        private static void OnTimedEvent(Object source, ElapsedEventArgs eArg)
        {
            Resto.Front.Api.PluginContext.Log.Info("Check printers status:");

            foreach (var printer in Printer.Ips)
            {
                string status = "ALIVE";
                // A reachable IP that was listed as down is removed with a recovery notice, and an
                // unreachable one not yet listed is added with a warning. Already-listed dead IPs
                // and unlisted live ones change nothing but the log.
                if (Printer.CheckPrinterAvailability(printer.Value))
                {
                    if (Printer.UnavailablePrinters.Contains(printer.Value))
                    {
                        Printer.UnavailablePrinters.Remove(printer.Value);
                        PluginContext.Operations.AddNotificationMessage("Устройство " + printer.Key + " доступно, возможность печати этикеток восстановлена!", "Kitchen Plugin");
                    }
                }
                else
                {
                    status = "DEAD";
                    if (!Printer.UnavailablePrinters.Contains(printer.Value))
                    {
                        Printer.UnavailablePrinters.Add(printer.Value);
                        PluginContext.Operations.AddWarningMessage("Устройство " + printer.Key + " недоступно, печать этикеток невозможна!", "Kitchen Plugin");
                    }
                }
                Resto.Front.Api.PluginContext.Log.Info("Printer " + printer.Key + ":\"" + printer.Value + "\"  Status:" + status);
            }

        }
    }
}
