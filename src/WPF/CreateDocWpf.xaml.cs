/*
 * Edits, saves, sends and prints a production act shown as rows in a stack panel. Each row is a
 * read-only product name box, a count button with no Uid and a delete button whose Uid holds the
 * product Guid; the three share a TabIndex. GetProductsList rebuilds the act by pairing the nth
 * count with the nth Guid, so save, send and print all rely on that layout. Products are picked
 * from a grid of at most 21 buttons narrowed by search. Saving writes the act to ActToSendCache
 * under cacheGuide; sending saves first, posts the document and links the returned number to that
 * same identifier in ActToCheckCache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Security;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using LormeDor.Front.Plugin.Kitchen.Labels;
using LormeDor.Front.Plugin.Kitchen.Properties;
using Resto.Front.Api.UI;
using Resto.Front.Api.Data.View;
using LormeDor.Front.Plugin.Kitchen.Models;
using Resto.Front.Api.Data.Assortment;
using System.Security.Policy;

namespace LormeDor.Front.Plugin.Kitchen.WPF
{
    public partial class CreateDocWpf : Window
    {
        /// <summary>
        /// Active products, loaded in new and saved modes; search filters this list. It is not
        /// loaded in sent mode.
        /// </summary>
        private IReadOnlyList<IProduct> products;
        private IViewManager viewManager;
        /// <summary>
        /// Every product button generated so far, so a search can take them off the grid before
        /// adding new ones.
        /// </summary>
        private List<Button> allbuttons = new List<Button>();
        /// <summary>
        /// Product Guid to name for the buttons currently generated; replaced on each search.
        /// </summary>
        private Dictionary<Guid, string> allGuids = new Dictionary<Guid, string>();
        /// <summary>
        /// Row number shared by a row's three elements through TabIndex; it starts at 1 and only
        /// increases, so a deleted row's number is never reused.
        /// </summary>
        private int index = 1;
        /// <summary>
        /// Key under which the act is cached; a fresh Guid for a new act, replaced in the
        /// constructor when an existing act is opened.
        /// </summary>
        private Guid cacheGuide = Guid.NewGuid();

        public CreateDocWpf(IViewManager vm, ActState actState, string docNumber)
        {
            // docNumber is the act identifier taken from the list window's button Uid, not a
            // server number; an empty value keeps the fresh identifier.
            if (!string.IsNullOrEmpty(docNumber))
            {
                cacheGuide = new Guid(docNumber);
            }

            viewManager = vm;
            InitializeComponent();
            if (actState == ActState.New || actState == ActState.Saved)
            {
                products = Resto.Front.Api.PluginContext.Operations.GetActiveProducts();
                // Only the first 21 active products get buttons at first, the same cap
                // GenerateButtons applies.
                for (int i = 0; i < 21 && i < products.Count; i++)
                {
                    allGuids.Add(products[i].Id, products[i].Name);
                }
                GenerateButtons(allGuids);
                if (actState == ActState.Saved)
                {
                    var sendCache = new ActToSendCache();
                    var items = sendCache.CheckAct(new Guid(docNumber));
                    // Each stored product line becomes an editable row with the current index, so
                    // its count can be changed and the row deleted.
                    foreach (var item in items.Products)
                    {

                        TextBox result = new TextBox
                        {
                            IsReadOnly = true,
                            Text = Resto.Front.Api.PluginContext.Operations.GetProductById(item.ProductId).Name,
                            Margin = new Thickness(0, 0, -68, 0),
                            Uid = item.ProductId.ToString(),
                            TabIndex = index
                        };
                            
                        Button buttonAdd = new Button
                        {
                            Content = item.Count.ToString(),
                            Margin = new Thickness(68, 0, -43, 0),
                            TabIndex = index,
                            Background = Brushes.White
                        };
                        Button buttonDelete = new Button
                        {
                            Content = "❌",
                            Margin = new Thickness(43, 0, 0, 0),
                            TabIndex = index,
                            Background = Brushes.White,
                            Uid = item.ProductId.ToString()
                        };
                        buttonDelete.Click += BtnDeleteClick;
                        buttonAdd.Click += BtnAddCountClick;
                        index++;
                        stack.Children.Add(result);
                        stack.Children.Add(buttonAdd);
                        stack.Children.Add(buttonDelete);
                    }
                }
            }
            else
            {
                // Sent acts are read-only: rows get no TabIndex or click handlers, and the delete
                // button is blank but keeps its Uid so GetProductsList can still pair it with the
                // count when printing.
                var sendCache = new ActToSendCache();
                var items = sendCache.CheckAct(new Guid(docNumber));
                foreach (var item in items.Products)
                {

                    TextBox result = new TextBox
                    {
                        IsReadOnly = true,
                        Text = Resto.Front.Api.PluginContext.Operations.GetProductById(item.ProductId).Name,
                        Margin = new Thickness(0, 0, -68, 0),
                        Uid = item.ProductId.ToString()
                    };

                    Button buttonAdd = new Button
                    {
                        Content = item.Count.ToString(),
                        Margin = new Thickness(68, 0, -43, 0),
                        Background = Brushes.White
                    };
                    Button buttonDelete = new Button
                    {
                        Content = "",
                        Margin = new Thickness(43, 0, 0, 0),
                        Background = Brushes.White,
                        Uid = item.ProductId.ToString()
                    };
                    stack.Children.Add(result);
                    stack.Children.Add(buttonAdd);
                    stack.Children.Add(buttonDelete);

                    // These controls are hidden inside the loop, so an act with no product lines
                    // leaves save, send and search visible.
                    SaveButton.Visibility = Visibility.Hidden;
                    SendButton.Visibility = Visibility.Hidden;
                    btnSearch.Visibility = Visibility.Hidden;
                    searchTitle.Visibility = Visibility.Hidden;
                }
            }
        }
        private void BtnAddCountClick(object sender, RoutedEventArgs e)
        {
            // The window is hidden while the number dialog is open and is then shown modally
            // again; a cancelled dialog returns null and leaves the count unchanged.
            Hide();
            NumberInputDialogResult number = (NumberInputDialogResult)viewManager.ShowInputDialog("Введите количество", InputDialogTypes.Number);
            if (number != null)
            {
                var button = (Button)e.OriginalSource;
                button.Content = number.Number.ToString();
            }
            ShowDialog();
        }
        private void BtnAddClick(object sender, RoutedEventArgs e)
        {
            // The clicked grid button supplies the product name as its Content and the product
            // Guid as its Uid.
            Hide();
            NumberInputDialogResult number = (NumberInputDialogResult)viewManager.ShowInputDialog("Введите количество", InputDialogTypes.Number);
            if (number != null)
            {
                var button = (Button)e.OriginalSource;
                // The new row's elements share the current index as TabIndex so BtnDeleteClick
                // removes them together; the count button gets no Uid, which marks it as a count
                // for GetProductsList.
                TextBox result = new TextBox
                {
                    IsReadOnly = true,
                    Text = button.Content.ToString(),
                    Margin = new Thickness(0, 0, -68, 0),
                    Uid = button.Uid,
                    TabIndex = index
                };
                Button buttonAdd = new Button
                {
                    Content = number.Number.ToString(),
                    Margin = new Thickness(68, 0, -43, 0),
                    Background = Brushes.White,
                    TabIndex = index
                };
                Button buttonDelete = new Button
                {
                    Content = "❌",
                    Margin = new Thickness(43, 0, 0, 0),
                    Background = Brushes.White,
                    TabIndex = index,
                    Uid = button.Uid
                };
                buttonDelete.Click += BtnDeleteClick;
                buttonAdd.Click += BtnAddCountClick;
                index++;
                stack.Children.Add(result);
                stack.Children.Add(buttonAdd);
                stack.Children.Add(buttonDelete);
            }
            ShowDialog();
        }
        private void PrintButtonClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // A null list from GetProductsList throws in the loop below and ends in the catch,
                // which only logs.
                var reports = GetProductsList();
                foreach (var report in reports)
                {
                    var product = Resto.Front.Api.PluginContext.Operations.GetProductById(new Guid(report.Product));
                    // One label per unit: a line with amount 3 prints three copies of that
                    // product's label, each logged before printing.
                    for (int i = 0; i < report.Amount; i++)
                    {
                        var label = ProductLabel.GetActLabel(product);
                        Resto.Front.Api.PluginContext.Log.Info(label ?? "");
                        Printer.PrintLabel("Kitchen", label);
                    }
                }
            }
            catch (Exception ex)
            {
                Resto.Front.Api.PluginContext.Log.Error($"{ex}");
            }
        }

        /// <summary>
        /// Walks the stack in order, collecting count-button contents and delete-button Uids into
        /// two lists and pairing them by position; text boxes are skipped. Rows A with 3 and B with
        /// 5 give items (Num 0, A, 3) and (Num 1, B, 5).
        /// </summary>
        private List<Item> GetProductsList()
        {
            try
            {
                var productsGuid = new List<string>();
                var productsCount = new List<int>();
                foreach (UIElement item in stack.Children)
                {
                    if (item is Button)
                    {
                        // Count buttons are the ones with no Uid; delete buttons carry the product
                        // Guid.
                        if (string.IsNullOrEmpty(item.Uid))
                        {
                            var prod = (Button)item;
                            productsCount.Add(Convert.ToInt32(prod.Content));
                        }
                        else
                        {
                            productsGuid.Add(item.Uid);
                        }
                    }
                }
                var items = new List<Item>();
                for (int i = 0; i < productsGuid.Count; i++)
                {
                    // Parsing the Guid normalises its text and throws on a malformed Uid, and a
                    // count list shorter than the Guid list throws too; either way the method
                    // returns null.
                    var newItem = new Item { Product = new Guid(productsGuid[i]).ToString(), Amount = productsCount[i], Num = i };
                    items.Add(newItem);
                }
                return items;
            }
            catch (Exception)
            {
                return null;
            }

        }
        private void SendButtonClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // The act is saved locally first, so it stays in ActToSendCache even if sending
                // fails; an empty act is reported both by the save step and by the check below.
                SaveButtonClick(sender, e);
                var items = GetProductsList();
                if (items.Count > 0)
                {
                    // Store identifiers come from application settings; the date is the local time
                    // of sending.
                    var request = new ProductionDocumentModel
                    {
                        StoreTo = Configuration.Default.StoteTo,
                        StoreFrom = Configuration.Default.StoreFrom,
                        DateIncoming = DateTime.Now,
                        Status = "PROCESSED",
                        Items = new Items { Item = items }
                    };
                    var response = IikoApiClient.Instance.ProductionDocument(request);
                    var checkCache = new ActToCheckCache();
                    // On success the server's document number is linked to this act's identifier,
                    // which the list window uses to show the act as sent; an invalid response
                    // leaves the window open.
                    if (response.Valid)
                    {
                        var actCode = new ActCodeCache() { Code = response.DocumentNumber, GuidCache = cacheGuide };
                        checkCache.CheckAndAdd(actCode, cacheGuide);
                        Resto.Front.Api.PluginContext.Operations.AddNotificationMessage("Документ отправлен на сервер", "Kitchen", null);
                        this.Close();
                    }
                    else
                    {
                        Resto.Front.Api.PluginContext.Operations.AddErrorMessage("Документ не отправлен", "Kitchen", null);
                    }
                }
                else
                {
                    Resto.Front.Api.PluginContext.Operations.AddErrorMessage("Нельзя сохранить пустой документ", "Kitchen", null);
                }
            }
            catch (Exception ex)
            {
                // Any exception, including a null list from GetProductsList, reports failure, is
                // logged and closes the window.
                Resto.Front.Api.PluginContext.Operations.AddErrorMessage("Документ не отправлен", "Kitchen", null);
                Resto.Front.Api.PluginContext.Log.Error($"{ex}");
                this.Close();
            }

        }

        private void SaveButtonClick(object sender, RoutedEventArgs e)
        {
            var items = GetProductsList();
            if (items.Count > 0)
            {
                var local = new ActToSendCache();
                var products = new List<Product>();
                for (int i = 0; i < items.Count; i++)
                {
                    // Each item becomes a product line with its amount and Guid; the Num row
                    // number is not kept.
                    var prod = new Product { Count = items[i].Amount, ProductId = new Guid(items[i].Product) };
                    products.Add(prod);
                }
                var act = new NewActCache { Products = products, GuidCache = cacheGuide };
                // Written under cacheGuide, the same key that sending later links to a server
                // number.
                local.CheckAndAdd(act, cacheGuide);
                Resto.Front.Api.PluginContext.Operations.AddNotificationMessage("Документ сохранен", "Kitchen", null);
            }
            else
            {
                Resto.Front.Api.PluginContext.Operations.AddErrorMessage("Нельзя сохранить пустой документ", "Kitchen", null);
            }
        }

        private void BtnDeleteClick(object sender, RoutedEventArgs e)
        {
            try
            {
                var button = (Button)e.OriginalSource;
                // Every stack element whose TabIndex equals the delete button's, meaning the row's
                // text box, count button and this button, is removed.
                var rowIndex = button.TabIndex;
                // Iterates a snapshot so elements can be removed from stack during the loop.
                var stackChildren = stack.Children.OfType<UIElement>().ToList();
                foreach (var element in stackChildren)
                {
                    if (element is TextBox)
                    {
                        var result = (TextBox)element;
                        if (result.TabIndex == rowIndex)
                        {
                            stack.Children.Remove(element);
                        }
                    }
                    if (element is Button)
                    {
                        var result = (Button)element;
                        if (result.TabIndex == rowIndex)
                        {
                            stack.Children.Remove(element);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Resto.Front.Api.PluginContext.Log.Error(ex.ToString());
            }
        }
        /// <summary>
        /// Runs on each text change: removes the current product buttons, rebuilds allGuids from
        /// all active products whose name contains the text ignoring case, and regenerates the
        /// grid; an empty text matches every product.
        /// </summary>
        private void BtnSearchClick(object sender, TextChangedEventArgs e)
        {
            var tb = (TextBox)e.OriginalSource;
            foreach (var btn in allbuttons)
            {
                productGrid.Children.Remove(btn);
            }
            allGuids = new Dictionary<Guid, string>();
            foreach (IProduct product in products)
            {
                if (product.Name.ToLower().Contains(tb.Text.ToLower()))
                {
                    allGuids.Add(product.Id, product.Name);
                }
            }
            GenerateButtons(allGuids);
        }
        private void GenerateButtons(Dictionary<Guid, string> pairs)
        {
            // Caps the grid at 21 buttons, so 30 matches give 21 buttons, taken in the
            // dictionary's enumeration order.
            var count = pairs.Count > 21 ? 21 : pairs.Count;
            for (int i = 0; i < count; i++)
            {
                Button button = new Button
                {
                    Content = pairs.ToList()[i].Value ?? "",
                    Background = Brushes.White,
                    Height = 40,
                    Width = 160,
                    Uid = pairs.ToList()[i].Key.ToString()
                };
                button.Click += BtnAddClick;
                productGrid.Children.Add(button);
                // Recorded so the next search can remove it from the grid.
                allbuttons.Add(button);
            }
        }

        private void CloseButtonClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
