/*
 * Dialog that sets one product's sale mode and price. The constructor picks the starting mode and
 * checks a radio button; the Checked handler fills the price box with that mode's stored price,
 * and the TextChanged handler keeps the text a valid decimal. Save_Click sends the change on a
 * background thread, writes it to the local table, copies it onto the caller's product, closes and
 * asks the sale window to reload. It must be opened through its own ShowDialog.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ValriRa.app;
using ValriRa.common;
using ValriRa.common.utils;
using ValriRa.confirm.window;
using ValriRa.main.window;
using ValriRa.product.model;
using ValriRa.sale.model;
using ValriRa.sale.window;
using ValriRa.tenant.model;

namespace ValriRa.product.window
{
    /// <summary>
    /// 设置商品售价: the sale mode (称重价 1 / 按件价 2) and the price of that mode, saved to the
    /// server (PATCH /tenant/products/batch) and the local product table, then the sale screen
    /// shows the supplier's products again.
    /// </summary>
    public partial class SalePriceSettingWindow : Window
    {
        /// <summary>
        /// This is the caller's product object; it receives the saved values after a successful
        /// save, so the caller's view of it stays current.
        /// </summary>
        private readonly Product _product;
        private readonly bool _isSaleModeLocked;
        private ShadeWindow _shadeWindow;
        /// <summary>
        /// Set for the whole save, including the awaited request, so a second Enter press or click
        /// during the round trip returns at once.
        /// </summary>
        private volatile bool _isSaving;

        /// <param name="isSaleModeLocked">true keeps the product's sale mode; only its price is set.</param>
        public SalePriceSettingWindow(Window owner, Product product, bool isSaleModeLocked)
        {
            if (owner == null || product == null)
            {
                throw new Exception("缺少必要的参数！");
            }
            InitializeComponent();
            Owner = owner;
            _product = product;
            _isSaleModeLocked = isSaleModeLocked;
            TitleTextBlock.Text = "设置售价:" + product.ProductName;
            if (product.CostPrice.HasValue)
            {
                CostTextBlock.Text = "成本价:" + MathCalculateUtil.RoundAsStringWithDecimalExactly(product.CostPrice.Value, 2);
            }
            // A product without a sale mode yet takes the way it was supplied: by weight or by package.
            int saleMode = product.SaleMode.GetValueOrDefault();
            // Example: SaleMode null gives 0, so with IsSupplyByPackage true the mode becomes 2
            // and the package button is checked; a null supply flag gives 1.
            if (saleMode != 1 && saleMode != 2)
            {
                saleMode = product.IsSupplyByPackage.GetValueOrDefault() ? 2 : 1;
            }
            if (saleMode == 2) PackageRadioButton.IsChecked = true;
            else WeightRadioButton.IsChecked = true;
            WeightRadioButton.IsEnabled = PackageRadioButton.IsEnabled = !_isSaleModeLocked;
        }

        private int SelectedSaleMode
        {
            get { return PackageRadioButton.IsChecked == true ? 2 : 1; }
        }

        private void Window_OnLoaded(object sender, RoutedEventArgs e)
        {
            PriceTextBox.Focus();
            PriceTextBox.SelectAll();
        }

        private void SaleMode_OnChecked(object sender, RoutedEventArgs e)
        {
            // Returns when the price box does not exist yet, so the handler does nothing while the
            // window is still being built.
            if (PriceTextBox == null) return;
            decimal? price = SelectedSaleMode == 2 ? _product.PackagePrice : _product.WeightPrice;
            PriceTitle.Text = SelectedSaleMode == 2 ? "售价(元/件)" : "售价(元/" + TenantConfig.GetProductWeightUnit() + ")";
            // A missing or zero price shows an empty box, and 12.5 shows as "12.50". The caret
            // goes to the end so typing appends.
            PriceTextBox.Text = price.GetValueOrDefault() == 0 ? "" : MathCalculateUtil.RoundAsStringWithDecimalExactly(price.Value, 2);
            PriceTextBox.SelectionStart = PriceTextBox.Text.Length;
        }

        /// <summary>
        /// Only a price with two decimals at most is kept, as in the sale dialog.
        /// </summary>
        private void PriceTextBox_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            string value = InputCheck.MakeDecimalValue(PriceTextBox.Text);
            if (value != PriceTextBox.Text)
            {
                // Replacing Text moves the caret, so it is put back at the end of the cleaned
                // text.
                PriceTextBox.Text = value;
                PriceTextBox.SelectionStart = PriceTextBox.Text.Length;
            }
        }

        private async void Save_Click(object sender, RoutedEventArgs e)
        {
            if (_isSaving) return;
            decimal price;
            // Empty, unparsable, zero and negative text all count as missing; the dialog stays
            // open with focus back in the box.
            if (!decimal.TryParse(PriceTextBox.Text, out price) || price <= 0)
            {
                new MessageWindow("请填写售价！", false, false, this, MessageType.Info).ShowDialog(false, true, 0d);
                PriceTextBox.Focus();
                return;
            }
            price = MathCalculateUtil.Round(price, 2);
            int saleMode = SelectedSaleMode;
            // Only the chosen mode's price is set on the request; the other mode's price is left
            // unset.
            var postProduct = new PostProduct { Id = _product.Id, SaleMode = saleMode };
            if (saleMode == 2) postProduct.PackagePrice = price;
            else postProduct.WeightPrice = price;
            try
            {
                _isSaving = true;
                LoadingWindow.Current.Show(this);
                // The request runs on a thread-pool thread, and the await resumes on the UI
                // thread, so the code after it can touch controls.
                var result = await Task.Run(() => ByHttpClient.Patch<int>("/tenant/products/batch", new List<PostProduct> { postProduct }));
                // Hidden before any error message so the loader does not stay over it; the finally
                // block hides it again on the exception path.
                LoadingWindow.Current.Hide();
                if (result.Code != "1")
                {
                    ByHttpClient.HandleErrorMessage(result, this);
                    return;
                }
                var changed = new Product { Id = _product.Id, SaleMode = saleMode };
                if (saleMode == 2) changed.PackagePrice = price;
                else changed.WeightPrice = price;
                try
                {
                    SqliteHelper.Instance.Update(changed);
                }
                catch (Exception exception)
                {
                    // A local write failure is only logged: the server already holds the new
                    // price, so the dialog still closes and the sale window reloads.
                    App.log.Error(exception.Message);
                    App.log.Error(exception.StackTrace);
                }
                _product.CopyFrom(changed);
                DoClose();
                if (SaleWindow.Current != null)
                {
                    SaleWindow.Current.ReloadProductAndRender(_product.SupplierId);
                }
            }
            finally
            {
                LoadingWindow.Current.Hide();
                _isSaving = false;
            }
        }

        private void Header_MouseDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void Window_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // Enter saves just as the button does; _isSaving stops a repeat while a save is
                // running.
                Save_Click(null, null);
            }
            else if (e.Key == Key.Escape)
            {
                DoClose();
            }
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            DoClose();
        }

        /// <summary>
        /// As in the other dialogs: the shade window set in ShowDialog is the Owner, and the caller
        /// is its Owner.
        /// </summary>
        private void DoClose()
        {
            // The caller is activated before the shade closes, so focus goes back to it and not to
            // another window.
            Window ownerOfOwner = Owner.Owner;
            if (ownerOfOwner != null)
            {
                ownerOfOwner.Activate();
            }
            Close();
            Owner.Close();
        }

        /// <summary>
        /// Declared with new, so it runs only when called through a SalePriceSettingWindow
        /// reference. The shade takes the caller as its owner and then becomes this window's owner,
        /// which is the chain DoClose walks.
        /// </summary>
        public new void ShowDialog()
        {
            _shadeWindow = new ShadeWindow { Owner = Owner };
            _shadeWindow.Show();
            Owner = _shadeWindow;
            base.ShowDialog();
        }
    }
}
