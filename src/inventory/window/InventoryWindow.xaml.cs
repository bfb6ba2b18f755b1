/*
 * Runs a stock count for one owner or supplier at a time. Choosing a supplier loads its products.
 * Clicking a product puts it in the count box, and Enter or the set button stores the counted
 * amount on that product and moves it in or out of the cart by its ShowIcon flag. Submit posts the
 * cart as before/after pairs, keeps the returned count sheet locally, prints it when enabled,
 * resyncs and reloads the same supplier. The product list and the cart hold the same product
 * objects, so a count set through one shows in both.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ValriRa.app;
using ValriRa.common;
using ValriRa.common.byenum;
using ValriRa.common.utils;
using ValriRa.confirm.window;
using ValriRa.inventory.control;
using ValriRa.inventory.model;
using ValriRa.inventory.service;
using ValriRa.print.model;
using ValriRa.print.utils;
using ValriRa.product.service;
using ValriRa.supply.model;
using ValriRa.supply.service;
using ValriRa.sync.service;

namespace ValriRa.inventory.window
{
    /// <summary>
    /// 盘点：选货主/供商，点商品填实盘数量，与库存不同的进入右边清单，提交后保存、打印
    /// </summary>
    public partial class InventoryWindow : Window
    {
        /// <summary>
        /// Bound in OnLoaded. Both collections hold the same InventoryProduct objects, so the
        /// cart's Contains and Remove find the object that was clicked in the product list.
        /// </summary>
        private readonly ObservableCollection<InventoryProduct> _observedProducts = new ObservableCollection<InventoryProduct>();
        private readonly ObservableCollection<InventoryProduct> _observedCart = new ObservableCollection<InventoryProduct>();
        /// <summary>
        /// The product the count box edits. It is null when nothing is picked, and then
        /// SetCount_Click does nothing.
        /// </summary>
        private InventoryProduct _selectedProduct;
        /// <summary>
        /// Stops a second submit while the first is awaiting the server; it is cleared in the
        /// finally block.
        /// </summary>
        private volatile bool _isOnSubmit = false;

        public InventoryWindow(Window owner)
        {
            InitializeComponent();
            Owner = owner;
            // Sizes the window to 80% of the primary screen, e.g. 1536 x 864 on a 1920 x 1080
            // screen.
            Width = SystemParameters.PrimaryScreenWidth * 0.8;
            Height = SystemParameters.PrimaryScreenHeight * 0.8;
        }

        private void InventoryWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
            ProductItemsControl.ItemsSource = _observedProducts;
            CartItemsControl.ItemsSource = _observedCart;
            var suppliers = new List<Supplier>();
            // Hz suppliers come first in the list and Gs ones after, so the default selection
            // below is the first Hz supplier when there is one.
            suppliers.AddRange(SupplierService.SelectAll(SupplierRoleEnum.Hz.Code));
            suppliers.AddRange(SupplierService.SelectAll(SupplierRoleEnum.Gs.Code));
            SupplierComboBox.ItemsSource = suppliers;
            // Setting the index raises SelectionChanged, which loads that supplier's products;
            // with no suppliers both lists stay empty.
            if (suppliers.Count > 0) SupplierComboBox.SelectedIndex = 0;
        }

        private void SupplierComboBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ReloadProducts();
        }

        /// <summary>
        /// 一张盘点单只含一个货主/供商的商品，换人时清单清空
        /// </summary>
        private void ReloadProducts()
        {
            // The cart is cleared together with the product list because its items belong to the
            // previous supplier.
            _observedProducts.Clear();
            _observedCart.Clear();
            SelectProduct(null);
            var supplier = SupplierComboBox.SelectedItem as Supplier;
            if (supplier == null) return;
            // New objects from the service replace the old ones, so counts that were typed but not
            // submitted are dropped.
            foreach (InventoryProduct product in ProductService.SelectAllInventoryProducts(supplier.Id, OrderStateEnum.Normal))
                _observedProducts.Add(product);
        }

        private void ProductWidget_OnClick(object sender, RoutedEventArgs e)
        {
            SelectProduct(((InventoryProductWidget)sender).Product);
        }

        private void SelectProduct(InventoryProduct product)
        {
            _selectedProduct = product;
            SelectedProductTextBlock.Text = product == null ? ""
                : product.ProductName + "  库存:" + MathCalculateUtil.ToString(product.BeforeCount, "0.####") + product.Unit;
            // Shows the count already entered for the product, so reopening a product that is in
            // the cart lets its count be changed.
            CountTextBox.Text = product == null ? "" : MathCalculateUtil.ToString(product.AfterCount, "0.####");
            if (product != null) CountTextBox.Focus();
        }

        private void CountTextBox_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // MakeDecimalValue cleans the typed text. When it changes the text, the new text
            // replaces it and the caret moves to the end. Setting Text raises this handler again,
            // which then returns at the equality check, so it does not loop.
            string value = InputCheck.MakeDecimalValue(CountTextBox.Text);
            if (value == CountTextBox.Text) return;
            CountTextBox.Text = value;
            CountTextBox.SelectionStart = value == null ? 0 : value.Length;
        }

        private void CountTextBox_OnKeyDown(object sender, KeyEventArgs e)
        {
            // Enter does what the set button does; passing null sender and args is fine because
            // SetCount_Click reads neither.
            if (e.Key == Key.Enter) SetCount_Click(null, null);
        }

        /// <summary>
        /// 实盘数量与库存相同的商品不进清单（已在清单的移出）
        /// </summary>
        private void SetCount_Click(object sender, RoutedEventArgs e)
        {
            if (_selectedProduct == null) return;
            if (string.IsNullOrWhiteSpace(CountTextBox.Text))
            {
                new MessageWindow("请填写盘点数量！", false, false, this).ShowDialog(false, true, 0);
                CountTextBox.Focus();
                return;
            }
            // The count is written onto the product before ShowIcon is read, so the flag reflects
            // the new count.
            _selectedProduct.AfterCount = Convert.ToDecimal(CountTextBox.Text);
            if (_selectedProduct.ShowIcon)
            {
                // Contains prevents a second cart row when a product already in the cart is
                // counted again.
                if (!_observedCart.Contains(_selectedProduct)) _observedCart.Add(_selectedProduct);
            }
            else
            {
                // Removing a product that is not in the cart does nothing.
                _observedCart.Remove(_selectedProduct);
            }
            // Clearing the selection blanks the count box, so a further Enter without a new click
            // does nothing.
            SelectProduct(null);
        }

        private void CartWidget_OnRemove(object sender, RoutedEventArgs e)
        {
            // Only takes the row out of the cart; the product keeps its AfterCount until the
            // supplier's products are reloaded.
            _observedCart.Remove(((CartInventoryProductWidget)sender).Product);
        }

        private async void Submit_Click(object sender, RoutedEventArgs e)
        {
            if (_observedCart.Count == 0)
            {
                new MessageWindow("请先盘点商品！", false, false, this).ShowDialog(false, true, 0);
                return;
            }
            // The empty-cart check comes before this guard, so its message shows even while a
            // submit is running.
            if (_isOnSubmit) return;
            _isOnSubmit = true;
            try
            {
                // Each cart product becomes one item holding its stock before and its counted
                // amount after; a blank note is sent as null.
                var postInventory = new PostInventory
                {
                    ProductList = new List<PostInventoryItem>(_observedCart.Count),
                    Description = StringUtils.GetNullIfNullOrWhiteSpaceAndTrim(DescriptionTextBox.Text)
                };
                foreach (InventoryProduct product in _observedCart)
                {
                    postInventory.ProductList.Add(new PostInventoryItem
                    {
                        ProductId = product.Id,
                        InventoryBefore = product.BeforeCount,
                        InventoryAfter = product.AfterCount
                    });
                }

                LoadingWindow.Current.Show(this);
                // The POST runs on a worker thread so the UI thread stays free. Any Code other
                // than "1" is handled as an error: the message is shown and the cart is kept for
                // another try.
                var result = await Task.Run(() => ByHttpClient.Post<Inventory>("/tenant/inventories", postInventory));
                if (result.Code != "1")
                {
                    LoadingWindow.Current.Hide();
                    ByHttpClient.HandleErrorMessage(result, this);
                    return;
                }

                Inventory inventory = result.Data;
                if (inventory != null)
                {
                    // 本地留存盘点单，打印时从本地取（带商品名、成本价）
                    SqliteHelper.Instance.Insert(inventory);
                    if (inventory.ProductList != null) SqliteHelper.Instance.Insert(inventory.ProductList);
                    try
                    {
                        // Print errors are only logged, so a count the server accepted is still
                        // reported as done. The printout uses the local record with details, or
                        // the returned one when that lookup gives null.
                        if (PrintUtils.HasEnablePrint() && PrintConfig.IsPrintItem("print_pd"))
                            PrintUtils.PrintInventory(InventoryService.SelectWithDetailsById(inventory.Id) ?? inventory, true);
                    }
                    catch (Exception ex)
                    {
                        App.log.Error(ex.Message);
                        App.log.Error(ex.StackTrace);
                    }
                }

                // 盘点改了库存：取回服务器的商品后重新显示
                await Task.Run(() => SyncService.DoSync(false));
                LoadingWindow.Current.Hide();
                DescriptionTextBox.Text = "";
                // Reloading the same supplier empties the cart and brings in the new stock
                // figures.
                ReloadProducts();
                new MessageWindow("盘点成功！", false, false, this, MessageType.Success).ShowDialog(false, true, 0);
            }
            finally
            {
                // Hiding again here covers the early error return and any exception.
                LoadingWindow.Current.Hide();
                _isOnSubmit = false;
            }
        }

        private void Help_Click(object sender, RoutedEventArgs e)
        {
            new InventoryHelpWindow(this).ShowDialog();
        }

        private void Header_MouseDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void Window_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape) Close();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
