/*
 * Lists production acts so they can be reopened: first acts saved locally but not found on the
 * server, then acts found in the server's store report. An act counts as sent when ActToCheckCache
 * links its identifier to a document number that appears in the report. Each button's Uid carries
 * the act identifier. Clicking a button closes this list and opens CreateDocWpf for that act, in
 * saved mode for unsent acts and sent mode for the others.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Resto.Front.Api.UI;
using Resto.Front.Api.Data.View;
using LormeDor.Front.UI;
using LormeDor.Front.Plugin.Kitchen.Models;

namespace LormeDor.Front.Plugin.Kitchen.WPF
{
    public partial class AllDocuments : Window
    {
        private IViewManager viewManager;
        /// <summary>
        /// Holds the last editor opened from this list; it is assigned inside the dispatcher
        /// callback.
        /// </summary>
        private static CreateDocWpf createDocWpf { get; set; }
        /// <summary>
        /// Document numbers that already have a button, so a number repeated across report rows
        /// yields a single entry.
        /// </summary>
        private List<string> documentNum = new List<string>();
        /// <summary>
        /// Identifiers of acts whose server number appears in the report; saved acts found here are
        /// not offered as unsent.
        /// </summary>
        private List<Guid> documentIds = new List<Guid>();
        public AllDocuments(IViewManager vm)
        {
            viewManager = vm;
            InitializeComponent();
            var checkCache = new ActToCheckCache();
            // Null when the server cannot be reached; then no act counts as sent, every locally
            // saved act is listed as unsent and an error message is shown.
            StoreReportItemDtoes response = IikoApiClient.Instance.GetStoreReport();
            var sendCache = new ActToSendCache();
            // Acts whose document number stands in the report are sent; they are listed below as
            // sent, not here.
            if (response != null)
            {
                documentIds.AddRange(checkCache.Instanse.Items.Where(x => response.StoreReportItemDto.Any(r => r.DocumentNum == x.Code)).Select(x => x.GuidCache));
            }
            foreach (var act in sendCache.Instanse.Items)
            {
                if (!documentIds.Contains(act.GuidCache))
                {
                    // Products[0] exists because the editor saves only acts with at least one
                    // line; the label uses the first product's name.
                    Button button = new Button
                    {
                        Background = Brushes.White,
                        Content = "Акт не отправлен на сервер, " +
                        Resto.Front.Api.PluginContext.Operations.GetProductById(act.Products[0].ProductId).Name,
                        Uid = act.GuidCache.ToString()
                    };
                    button.Click += BtnOpenSavedClick;
                    stack.Children.Add(button);
                }
            }
            if (response != null)
            {
                foreach (Models.StoreReportItemDto result in response.StoreReportItemDto)
                {
                    if (!documentNum.Any(d => d == result.DocumentNum))
                    {
                        documentNum.Add(result.DocumentNum);
                        // A report number with no cached identifier belongs to no local act and
                        // gets no button.
                        ActCodeCache act = checkCache.Instanse.Items.FirstOrDefault(x => x.Code == result.DocumentNum);
                        if (act != null)
                        {
                            // Labeled from the first report row seen for this number: its date,
                            // number and product name.
                            var button = new Button
                            {
                                Background = Brushes.White,
                                Content = result.Date + " Номер документа : " + result.DocumentNum + " " +
                                Resto.Front.Api.PluginContext.Operations.GetProductById(new Guid(result.Product)).Name,
                                Uid = act.GuidCache.ToString()
                            };
                            button.Click += BtnOpenSendedClick;
                            stack.Children.Add(button);
                        }
                    }
                }
            }
            else
            {
                Resto.Front.Api.PluginContext.Operations.AddErrorMessage("Нет связи с сервером", "Kitchen", null);
            }
        }
        private void BtnOpenSendedClick(object sender, RoutedEventArgs e)
        {
            this.Close();
            // The Uid is read before the callback and passed to the editor as its document
            // argument, which it parses as the act identifier.
            var button = (Button)e.OriginalSource;
            UiDispatcher.DispatcherCallback(() =>
            {
                createDocWpf = new CreateDocWpf(viewManager, ActState.Sended, button.Uid);
                createDocWpf.Topmost = true;
                createDocWpf.ShowDialog();
            });
        }
        /// <summary>
        /// Same flow as BtnOpenSendedClick, but the editor opens in saved mode, where rows can
        /// still be edited.
        /// </summary>
        private void BtnOpenSavedClick(object sender, RoutedEventArgs e)
        {
            this.Close();
            var button = (Button)e.OriginalSource;
            UiDispatcher.DispatcherCallback(() =>
            {
                createDocWpf = new CreateDocWpf(viewManager, ActState.Saved, button.Uid);
                createDocWpf.Topmost = true;
                createDocWpf.ShowDialog();
            });
        }

        private void CloseButtonClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
