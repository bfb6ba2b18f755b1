/*
 * Edits a held sale's lines and saves them back to the server. The constructor converts each held
 * line with PendingSaleEdit.ToSaleProduct, wraps it in a ModifiableSaleProduct and recomputes the
 * total on every property change. Save checks the lines with PendingSaleEdit.Check, builds a new
 * held sale with MakePendingSale, sends it with a PUT and gives the old and new sale to the owning
 * list window. PendingSaleEdit keeps the conversion, check and build rules apart from the window.
 * _saving blocks a second save, and closing, while a save is pending.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using ValriRa.common;
using ValriRa.common.utils;
using ValriRa.confirm.window;
using ValriRa.pending.model;
using ValriRa.sale.model;
using ValriRa.tenant.model;

namespace ValriRa.pending.window
{
    /// <summary>
    /// 修改挂单：编辑挂单的商品行（件数、重量、单价、皮重、押筐、附加费）和备注，保存后交回挂单窗口
    /// </summary>
    public partial class PendingSaleWindow : Window
    {
        private readonly PendingSaleOrderWindow _owner;
        private readonly PendingSale _pendingSale;
        /// <summary>
        /// The rows the list view edits; any change to a row recomputes the total.
        /// </summary>
        private readonly ObservableCollection<ModifiableSaleProduct> _observedLines = new ObservableCollection<ModifiableSaleProduct>();
        private volatile bool _saving;

        public PendingSaleWindow(PendingSaleOrderWindow owner, PendingSale pendingSale)
        {
            InitializeComponent();
            Owner = owner;
            _owner = owner;
            _pendingSale = pendingSale;

            VipNameTextBlock.Text = pendingSale.VipName;
            ExtraTitle.Text = TenantConfig.GetExtraName();
            DescriptionTextBox.Text = pendingSale.Description;
            if (pendingSale.ProductList != null)
            {
                foreach (var pendingSaleProduct in pendingSale.ProductList)
                {
                    // Each change to a row re-sums every row, so the total follows edits as they
                    // are typed.
                    var line = new ModifiableSaleProduct(PendingSaleEdit.ToSaleProduct(pendingSaleProduct), true);
                    line.PropertyChanged += (s, e) => ResetTotal();
                    _observedLines.Add(line);
                }
            }
            ProductListView.ItemsSource = _observedLines;
            ResetTotal();
        }

        private void ResetTotal()
        {
            // Sums TotalMoney over all rows and shows it with exactly two decimals, e.g. rows of
            // 12.5 and 3 show 15.50.
            TotalMoneyTextBlock.Text = MathCalculateUtil.RoundAsStringWithDecimalExactly(_observedLines.Sum(l => l.TotalMoney), 2);
        }

        private async void Save_Click(object sender, RoutedEventArgs e)
        {
            // Returns before validating while a save runs, so a second click neither checks nor
            // posts.
            if (_saving) return;
            var msg = PendingSaleEdit.Check(_observedLines);
            if (msg != null)
            {
                new MessageWindow(msg, false, false, this).ShowDialog(false, true);
                return;
            }

            // The new sale is a separate object, and _pendingSale stays as it was, so the owner
            // can still find the old one.
            var newPendingSale = PendingSaleEdit.MakePendingSale(_pendingSale, _observedLines, DescriptionTextBox.Text);
            _saving = true;
            try
            {
                LoadingWindow.Current.Show(this);
                var result = await Task.Run(() => ByHttpClient.Put<PendingSale>("/tenant/pending-sales", newPendingSale));
                LoadingWindow.Current.Hide();
                if (result.Code == "1")
                {
                    // Uses the server's saved sale, or the sent copy when the reply carries none,
                    // to replace the old sale in the owner.
                    _owner.Reset(_pendingSale, result.Data ?? newPendingSale);
                    Close();
                    // The message is owned by the list window because this window is already
                    // closed.
                    new MessageWindow("保存成功！", false, false, _owner, type: MessageType.Success).ShowDialog(false, true);
                }
                else
                {
                    ByHttpClient.HandleErrorMessage(result, this);
                }
            }
            finally
            {
                // This Hide covers the exception path; the success and error paths have already
                // hidden the loader.
                LoadingWindow.Current.Hide();
                _saving = false;
            }
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            if (_saving) return;
            Close();
        }

        private void Header_MouseDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void Window_OnKeyDown(object sender, KeyEventArgs e)
        {
            // Escape is ignored during a save, as the close button is.
            if (e.Key == Key.Escape && !_saving)
            {
                Close();
            }
        }

        private void Window_OnClosed(object sender, System.EventArgs e)
        {
            // Brings the list window back to the front after this one closes.
            _owner.Activate();
        }
    }

    /// <summary>
    /// The rules of editing a held order, apart from the window.
    /// </summary>
    public static class PendingSaleEdit
    {
        /// <summary>
        /// The held line as a sale line, so that ModifiableSaleProduct edits it with the rules of
        /// the sale edit. A part (tare, basket, extra charge) is switched on when its count is not
        /// zero, as the checkout of a held order copies it.
        /// </summary>
        public static SaleProduct ToSaleProduct(PendingSaleProduct pendingSaleProduct)
        {
            var saleProduct = new SaleProduct();
            BeanUtils.CopyProperties(pendingSaleProduct, saleProduct);
            // Null counts read as zero: PeelCount 3 gives PeelFlag 1, while null or 0 gives 0.
            // Basket and extra work the same way.
            saleProduct.PeelFlag = pendingSaleProduct.PeelCount.GetValueOrDefault() != 0 ? 1 : 0;
            saleProduct.BasketFlag = pendingSaleProduct.BasketCount.GetValueOrDefault() != 0 ? 1 : 0;
            saleProduct.ExtraFlag = pendingSaleProduct.ExtraCount.GetValueOrDefault() != 0 ? 1 : 0;
            return saleProduct;
        }

        /// <summary>
        /// The first thing missing or wrong in the edited lines, as the sale edit checks them
        /// (count, weight, price, tare, basket, extra charge); null when all are right.
        /// </summary>
        public static string Check(IList<ModifiableSaleProduct> lines)
        {
            // Checks run line by line in a fixed order and the first failure wins, so a line with
            // both a blank price and a blank tare reports the price.
            if (lines.Count == 0) return "无商品！";
            foreach (var line in lines)
            {
                // Lines with SupplyMode 1 have no count to check.
                if (line.SaleProduct.SupplyMode != 1)
                {
                    if (string.IsNullOrWhiteSpace(line.ProductCountAsString)) return "请填写商品件数！";
                    if (line.ProductCount <= 0) return "商品件数不能为0！";
                }
                if (line.ShowWeightInput)
                {
                    if (string.IsNullOrWhiteSpace(line.ProductWeightAsString)) return "请填写过称重量！";
                    if (line.ProductWeight <= 0) return "商品过称重量不能为0！";
                }
                if (string.IsNullOrWhiteSpace(line.ProductPriceAsString)) return "请填写商品价格！";
                if (line.ProductPrice <= 0) return "商品价格不能为0！";
                if (line.PeelFlag)
                {
                    if (string.IsNullOrWhiteSpace(line.PeelCountAsString)) return "请填写去皮个数！";
                    if (line.PeelCount == 0) return "去皮个数不能为0！";
                    if (string.IsNullOrWhiteSpace(line.UnitPeelWeightAsString)) return "请填写单个皮重！";
                    if (line.UnitPeelWeight == 0) return "单个皮重不能为0！";
                }
                if (line.BasketFlag)
                {
                    if (string.IsNullOrWhiteSpace(line.BasketCountAsString)) return "请填写押筐个数！";
                    if (line.BasketCount == 0) return "押筐个数不能为0！";
                    // Basket and extra prices are only checked for being filled in, so a price of
                    // zero passes.
                    if (string.IsNullOrWhiteSpace(line.UnitBasketPriceAsString)) return "请填写押筐单价！";
                }
                if (line.ExtraFlag)
                {
                    if (string.IsNullOrWhiteSpace(line.ExtraCountAsString)) return "请填写" + TenantConfig.GetExtraName() + "个数！";
                    if (line.ExtraCount == 0) return TenantConfig.GetExtraName() + "个数不能为0！";
                    if (string.IsNullOrWhiteSpace(line.ExtraPriceAsString)) return "请填写" + TenantConfig.GetExtraName() + "单价！";
                }
                // Tare is compared with the gross weight only when tare is on, e.g. weight 10 with
                // tare 10 is refused, and weight 10.5 with tare 10 passes.
                if (line.PeelFlag && line.PeelWeight >= line.ProductWeight) return "商品毛重必须大于皮重！";
            }
            return null;
        }

        /// <summary>
        /// The held order to save: its header with the new note, the edited lines (net weight
        /// for weight sales, the line money, tare, basket and extra parts only where switched on)
        /// and the totals of those lines.
        /// </summary>
        public static PendingSale MakePendingSale(PendingSale pendingSale, IEnumerable<ModifiableSaleProduct> lines, string description)
        {
            var newPendingSale = new PendingSale();
            // The copy keeps the held sale's id, code and other header fields; only the note, the
            // lines and the totals are replaced.
            BeanUtils.CopyProperties(pendingSale, newPendingSale);
            newPendingSale.Description = description;
            newPendingSale.ProductList = new List<PendingSaleProduct>();
            foreach (var line in lines)
            {
                var product = new PendingSaleProduct();
                // Line fields come from the wrapped SaleProduct first, and the edited values below
                // then overwrite them.
                BeanUtils.CopyProperties(line.SaleProduct, product);
                product.ProductCount = line.ProductCount;
                // Weighed lines store the net weight; other lines keep the weight copied from the
                // SaleProduct.
                if (line.ShowWeightInput)
                    product.ProductWeight = line.NetWeight;
                product.ProductPrice = line.ProductPrice;
                product.SaleMoney = line.TotalMoney;

                // Each part that is switched off is written as zero, so an old tare, basket or
                // extra value does not survive the switch-off.
                product.PeelFlag = line.PeelFlag ? 1 : 0;
                product.PeelCount = line.PeelFlag ? line.PeelCount : 0;
                product.UnitPeelWeight = line.PeelFlag ? line.UnitPeelWeight : 0;
                product.PeelWeight = line.PeelFlag ? line.PeelWeight : 0;

                product.BasketFlag = line.BasketFlag ? 1 : 0;
                product.BasketCount = line.BasketFlag ? line.BasketCount : 0;
                product.BasketPrice = line.BasketFlag ? line.BasketPrice : 0;
                product.BasketMoney = line.BasketFlag ? line.BasketMoney : 0;

                product.ExtraFlag = line.ExtraFlag ? 1 : 0;
                product.ExtraCount = line.ExtraFlag ? line.ExtraCount : 0;
                product.ExtraPrice = line.ExtraFlag ? line.ExtraPrice : 0;
                product.ExtraMoney = line.ExtraFlag ? line.ExtraMoney : 0;

                newPendingSale.ProductList.Add(product);
            }

            var list = newPendingSale.ProductList;
            // Totals add up the built lines with null counted as zero. Only the money total is
            // rounded, e.g. 10.004 + 5.003 gives 15.01.
            newPendingSale.ProductCount = list.Sum(p => p.ProductCount.GetValueOrDefault());
            newPendingSale.ProductWeight = list.Sum(p => p.ProductWeight.GetValueOrDefault());
            newPendingSale.SaleMoney = MathCalculateUtil.Round(list.Sum(p => p.SaleMoney.GetValueOrDefault()), 2);
            newPendingSale.PeelCount = list.Sum(p => p.PeelCount.GetValueOrDefault());
            newPendingSale.PeelWeight = list.Sum(p => p.PeelWeight.GetValueOrDefault());
            newPendingSale.BasketCount = list.Sum(p => p.BasketCount.GetValueOrDefault());
            newPendingSale.BasketMoney = list.Sum(p => p.BasketMoney.GetValueOrDefault());
            newPendingSale.ExtraCount = list.Sum(p => p.ExtraCount.GetValueOrDefault());
            newPendingSale.ExtraMoney = list.Sum(p => p.ExtraMoney.GetValueOrDefault());
            return newPendingSale;
        }
    }
}
