/*
 * Shows one sale document in a WPF page and lets the user void it, print it, or edit it in place.
 * InitSale builds a read-only list from the sale's products plus rows for basket items and
 * VipSzItems. The Xg click runs a series of local and server-side checks before entering modify
 * mode, which fills a second editable list and shows the modify panels. ResetModifyTotalInfo
 * recomputes the summary texts after every edit. ButtonCashier_OnClick validates each row,
 * confirms that something changed, builds a new Sale and opens ModifySaleCashierWindow. UpdateSale
 * and Reload are the public methods that bring results back into the page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Input;
using ValriRa.app;
using ValriRa.common;
using ValriRa.sale.model;
using ValriRa.sale.window;
using ValriRa.common.byenum;
using ValriRa.common.interface1;
using ValriRa.common.utils;
using ValriRa.confirm.window;
using ValriRa.customize;
using ValriRa.print.model;
using ValriRa.print.utils;
using ValriRa.vip.model;
using ValriRa.tenant.model;
using ValriRa.basket.model;
using ValriRa.vip.service;
using ValriRa.common.cache;

namespace ValriRa.sale.page
{
    /// <summary>
    /// SaleOrderPage.xaml 的交互逻辑
    /// </summary>
    public partial class SaleOrderPage : Page
    {

        /// <summary>
        /// Re-entrancy guard for DoZf. It is set before the first await and cleared in DoZf's
        /// finally block, so a second Zf request that arrives while one is still pending returns at
        /// once.
        /// </summary>
        private volatile bool _onZf = false;

        /// <summary>
        /// Backs ProductListBox in normal view. It holds the sale's real products followed by rows
        /// built from basket items and VipSzItems, so each consumer has to check IsProduct, IsTy
        /// and IsSz to tell row kinds apart.
        /// </summary>
        private readonly ObservableCollection<SaleProduct> _observedSaleProducts = new ObservableCollection<SaleProduct>();

        /// <summary>
        /// Backs ModifyProductListBox. It is filled only by the Xg click and DealSzType, and it is
        /// emptied by ResetModify both when modify mode is entered and when it is left. Its order
        /// is the row index p that the validation and focus code uses to find a row's TextBoxes.
        /// </summary>
        private readonly ObservableCollection<ModifiableSaleProduct> _observedModifiableSaleProducts =
            new ObservableCollection<ModifiableSaleProduct>();

        /// <summary>
        /// Holds the VipSzItems currently present in modify mode, keyed by SzTypeId. It allows one
        /// entry per type id. DealSzType uses it to refuse a type that is already present,
        /// DeleteProduct_Click removes entries, and ResetModifyTotalInfo forces the Sz panels
        /// visible while it is non-empty.
        /// </summary>
        private readonly Dictionary<string, VipSzItem> _vipSzItemMap = new Dictionary<string, VipSzItem>();

        /// <summary>
        /// The sale the page is showing. InitSale sets it and a successful UpdateSale replaces it
        /// with the server's result. Most handlers return early while it is null.
        /// </summary>
        private Sale _selectedObservedSale = null;

        private readonly Window _ownerWindow;

        /// <summary>
        /// The owning screen's callbacks: ZfSuccess, ReloadEntity, RemoveCurrentAndReload and
        /// EntityUpdated. These are how the page reports a finished action.
        /// </summary>
        private readonly IOrderPageOutInterface<Sale> _outInterface;

        /// <summary>
        /// Both ItemsSources are bound once here. The collections are readonly and are only cleared
        /// and refilled, never reassigned, so these bindings stay valid for the page's lifetime.
        /// </summary>
        public SaleOrderPage(Window ownerWindow, IOrderPageOutInterface<Sale> outInterface)
        {
            InitializeComponent();
            _ownerWindow = ownerWindow;
            _outInterface = outInterface;
            ProductListBox.ItemsSource = _observedSaleProducts;
            ModifyProductListBox.ItemsSource = _observedModifiableSaleProducts;
        }

        /// <summary>
        /// Modify mode is the state in which ResetModify(true) has made ModifyDockPanel visible. In
        /// WPF, IsVisible is also false while the page itself is not displayed.
        /// </summary>
        public bool OnModifyMode()
        {
            return ModifyDockPanel.IsVisible;
        }

        /// <summary>
        /// Both collections are cleared before the null check, so InitSale(null) leaves an empty
        /// view and a null summary. Rows are added in a fixed order: products, then basket rows,
        /// then VipSzItem rows.
        /// </summary>
        public void InitSale(Sale sale)
        {
            this._selectedObservedSale = sale;
            SaleSummaryControl.Sale = sale;
            _observedSaleProducts.Clear();
            _observedModifiableSaleProducts.Clear();
            if (sale == null) return;
            if (sale.ProductList != null && sale.ProductList.Count > 0)
            {
                foreach (var saleProduct in sale.ProductList)
                {
                    _observedSaleProducts.Add(saleProduct);
                }
            }
            if (sale.BasketItemList != null && sale.BasketItemList.Count > 0)
            {
                foreach (var basketItem in sale.BasketItemList)
                {
                    // A basket row is shown unless the document is "XT", or it is "XS" with a
                    // count of zero or more. Traced: XS with count -3 is shown; XS with a null
                    // count is also shown, because a lifted null >= 0 is false; XT is never shown;
                    // any other document type is always shown.
                    if (!((sale.DocumentType == "XS" && basketItem.BasketCount >= 0) ||
                        sale.DocumentType == "XT"))
                    {
                        // The count and money keep their stored sign here, so an XS row stored as
                        // -3 displays as -3. The modify-mode copy of the same row negates it to 3.
                        _observedSaleProducts.Add(new SaleProduct
                        {
                            IsProduct = false,
                            IsTy = true,
                            ProductName = "退筐",
                            ProductCount = basketItem.BasketCount == null ? null : (decimal?)basketItem.BasketCount,
                            ProductPrice = basketItem.BasketPrice,
                            SaleMoney = basketItem.BasketMoney,
                            RealMoney = basketItem.BasketMoney
                        });
                    }
                }
            }
            if (sale.VipSzItemList != null && sale.VipSzItemList.Count > 0)
            {
                foreach (var vipSzItem in sale.VipSzItemList)
                {
                    // The SzTypeId is carried in ProductId so later code can match this row back
                    // to its type, for example as the _vipSzItemMap key.
                    _observedSaleProducts.Add(new SaleProduct
                    {
                        IsProduct = false,
                        IsSz = true,
                        ProductId = vipSzItem.SzTypeId,
                        ProductName = vipSzItem.SzTypeName,
                        SaleMoney = vipSzItem.SzMoney,
                        RealMoney = vipSzItem.SzMoney
                    });
                }
            }
        }

        /// <summary>
        /// 作废
        /// </summary>
        private void SaleSummaryControl_OnZfClick(object sender, RoutedEventArgs e)
        {
            // The Sale and Zf permissions are both required, and the check stops at the first one
            // that fails.
            if (_selectedObservedSale == null) return;
            // 权限
            if (!PermissionEnum.Check(PermissionEnum.Sale, _ownerWindow, true) ||
                !PermissionEnum.Check(PermissionEnum.Zf, _ownerWindow, true))
                return;

            // XS documents use ZfWindow, whose callback also supplies the reuse flag. Every other
            // document type uses ConfirmWithDescriptionWindow and always passes reuse as false.
            // Handlers are attached before the modal ShowDialog so they can fire while the dialog
            // is open.
            if (_selectedObservedSale.DocumentType == "XS")
            {
                var zfWindow = new ZfWindow("确认作废销售单据吗？", _ownerWindow);
                zfWindow.ZfButtonClick += (desc, reuse) =>
                {
                    DoZf(desc, reuse);
                };
                zfWindow.ShowDialog();
                return;
            }
            var confirmWithDescriptionWindow = new ConfirmWithDescriptionWindow("确认作废退货单据吗？", _ownerWindow);
            confirmWithDescriptionWindow.SubmitButtonClick += (desc) =>
            {
                DoZf(desc, false);
            };
            confirmWithDescriptionWindow.ShowDialog();
        }

        /// <summary>
        /// 作废操作
        /// </summary>
        private async void DoZf(string desc, bool reuse = false)
        {
            // Sends the Zf request for the current sale. It then decides between three outcomes:
            // ZfSuccess(reuse), ReloadEntity, or no callback. Printing and messages happen along
            // the way, and the loading window and the guard flag are always restored in finally.
            if (_onZf) return;
            _onZf = true;
            var zfSuccess = false;
            var needReload = false;
            // Only the sale Id and the normalized description are sent. The Zf payload carries no
            // product data.
            var postSale = new PostSale
            {
                Id = _selectedObservedSale.Id,
                Description = StringUtils.GetNullIfNullOrWhiteSpaceAndTrim(desc)
            };
            try
            {
                LoadingWindow.Current.Show(_ownerWindow);

                // The HTTP DELETE runs on the thread pool so the UI thread stays free. The
                // continuation resumes on the UI thread, where the message windows and callbacks
                // below run.
                var result = await Task.Run(() => ByHttpClient.Delete<Sale>("/tenant/sales", postSale, null, true));
                // The loading window is hidden here so the result dialogs are not covered. It is
                // hidden again in finally to cover the case where Delete throws.
                LoadingWindow.Current.Hide();
                if (result.Code == "1")
                {
                    try
                    {
                        // A print happens only when printing is enabled and both the "print_xs"
                        // and "print_zf" items are on. Any exception inside this block is logged
                        // and swallowed, so a print failure never blocks the success message or
                        // the ZfSuccess callback.
                        if (PrintUtils.HasEnablePrint() && PrintConfig.IsPrintItem("print_xs") && PrintConfig.IsPrintItem("print_zf"))
                        {
                            var sale = result.Data;
                            // The rejected time comes from the returned sale when present;
                            // otherwise the server's SysTime string is parsed. If that parse
                            // throws, the inner catch skips printing.
                            var rejectedTime = sale == null || sale.RejectedTime == null
                                ? DateTime.Parse(result.SysTime)
                                : sale.RejectedTime.Value;
                            // 账户余额
                            decimal accountBalance;
                            // The printed balance prefers the "accountBalance" value the server
                            // returned in Others. VipService is queried only when Others is null
                            // or lacks that key.
                            if (result.Others != null)
                            {
                                accountBalance = result.Others.ContainsKey("accountBalance")
                                    ? Convert.ToDecimal(result.Others["accountBalance"])
                                    : VipService.SelectAccountBalance(_selectedObservedSale.VipId);
                            }
                            else
                            {
                                accountBalance = VipService.SelectAccountBalance(_selectedObservedSale.VipId);
                            }

                            // The in-memory sale is changed before printing so the voucher shows
                            // who rejected it, with what description and when. DocumentType is
                            // then rewritten: "XS" becomes "XSFJ" and every other value becomes
                            // "XTFJ".
                            _selectedObservedSale.RejectedEmployeeName = TenantInfoCache.Employee.EmployeeName;
                            _selectedObservedSale.RejectedDescription = postSale.Description;
                            _selectedObservedSale.RejectedTime = rejectedTime;
                            _selectedObservedSale.DocumentType = _selectedObservedSale.DocumentType == "XS" ? "XSFJ" : "XTFJ";
                            PrintUtils.PrintSale(_selectedObservedSale, accountBalance, true);

                        }
                    }
                    catch (Exception exception)
                    {
                        App.log.Error(exception.Message);
                        App.log.Error(exception.StackTrace);
                    }
                    // This message is shown even when printing failed or was skipped. zfSuccess is
                    // set only after the user closes it.
                    new MessageWindow("作废成功！", false, false, _ownerWindow, MessageType.Success)
                        .ShowDialog(false, true, 0);
                    zfSuccess = true;
                }
                else
                {
                    // A "sync.000001" result can still carry a usable state. A state of 0 counts
                    // as success and 9 requests a reload; any other value, or one that will not
                    // convert, leads to neither. In every non-"1" case the error message is still
                    // shown below.
                    if (result.Code == "sync.000001")
                    {
                        if (result.Others != null && result.Others.ContainsKey("state"))
                        {
                            var localState = result.Others["state"];

                            try
                            {
                                // The value goes through Convert.ToString and then ToInt32, so a
                                // boxed number and a numeric string both work. For example, "9"
                                // and 9L both give 9.
                                var intState = Convert.ToInt32(Convert.ToString(localState));
                                if (intState == 0)
                                {
                                    zfSuccess = true;
                                }
                                else if (intState == 9)
                                {
                                    needReload = true;
                                }
                            }
                            catch (Exception ex2)
                            {
                                App.log.Error(ex2.Message);
                                App.log.Error(ex2.StackTrace);
                            }
                        }
                    }
                    ByHttpClient.HandleErrorMessage(result, _ownerWindow, false);
                }
            }
            finally
            {
                LoadingWindow.Current.Hide();
                // Success takes precedence over reload. The guard is cleared only after the
                // callback returns, so a Zf request triggered during the callback is still
                // ignored.
                if (zfSuccess)
                {
                    _outInterface.ZfSuccess(reuse);
                }
                else if (needReload)
                {
                    _outInterface.ReloadEntity();
                }
                _onZf = false;
            }
        }

        /// <summary>
        /// 打印
        /// </summary>
        private void SaleSummaryControl_OnPrintClick(object sender, RoutedEventArgs e)
        {
            // Manual printing always asks VipService for the current balance. It passes false as
            // the third PrintSale argument, where the Zf path passes true.
            if (_selectedObservedSale == null) return;
            if (!PrintUtils.CanPrint(_ownerWindow)) return;

            // 账户余额
            var accountBalance = VipService.SelectAccountBalance(_selectedObservedSale.VipId);

            PrintUtils.PrintSale(_selectedObservedSale, accountBalance, false);
        }

        /// <summary>
        /// A null list fails the check, and so does any product whose ProductId is null, empty or
        /// whitespace. An empty list passes, and the Hs check in the Xg handler is the one that
        /// stops it.
        /// </summary>
        private bool IsSaleProductsValidBeforeModify(List<SaleProduct> saleProducts)
        {
            if (saleProducts == null) return false;

            foreach (var saleProduct in saleProducts)
            {
                if (string.IsNullOrWhiteSpace(saleProduct.ProductId))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Enters modify mode for the current sale. The gates run in order: local data checks,
        /// rejection of XT, the Sale and OrderEdit permissions, a server check, and a product Hs
        /// check. Only when all pass is the editable list built and the panels and totals set up.
        /// Any exception is logged and leaves the page as it was.
        /// </summary>
        private async void SaleSummaryControl_OnXgClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Step1 检查
                if (_selectedObservedSale == null)
                    return;

                // isValid
                if (!IsSaleProductsValidBeforeModify(_selectedObservedSale.ProductList) ||
                    string.IsNullOrWhiteSpace(_selectedObservedSale.VipId) ||
                    !_selectedObservedSale.CreatedTime.HasValue)
                {
                    // Editing needs every product to have a ProductId, the sale to have a VipId,
                    // and CreatedTime to be set. Later steps rely on these, for example the VIP
                    // lookup in ButtonCashier_OnClick.
                    new MessageWindow("数据异常！", false, false, _ownerWindow, MessageType.Info).ShowDialog(false, true, 0);
                    return;
                }

                // 退货单不允许修改
                if (_selectedObservedSale.DocumentType == "XT")
                {
                    new MessageWindow("退货单不允许修改！", false, false, _ownerWindow, MessageType.Info).ShowDialog(false, true, 0);
                    return;
                }

                // 权限
                if (!PermissionEnum.Check(PermissionEnum.Sale, _ownerWindow, true) ||
                    !PermissionEnum.Check(PermissionEnum.OrderEdit, _ownerWindow, true))
                    return;

                // 校验单据结账状态!=9
                try
                {
                    // The server is asked GET /tenant/docs/{DocumentType}/{Id}/check/9. Only code
                    // "1" lets editing continue. Any other code shows the server message, and an
                    // exception is logged and aborts with no message.
                    LoadingWindow.Current.Show(_ownerWindow);
                    var result = await Task.Run(() => ByHttpClient.Get<Dictionary<string, object>>(
                    $"/tenant/docs/{_selectedObservedSale.DocumentType}/{_selectedObservedSale.Id}/check/9",
                    null, true
                    ));
                    LoadingWindow.Current.Hide();
                    if (result.Code != "1")
                    {
                        ByHttpClient.HandleErrorMessage(result, _ownerWindow, false);
                        return;
                    }
                }
                catch (Exception ex)
                {
                    App.log.Error(ex.Message);
                    App.log.Error(ex.StackTrace);
                    return;
                }
                finally
                {
                    LoadingWindow.Current.Hide();
                }

                // 检查商品核算状态
                var saleProductList = _selectedObservedSale.ProductList;

                // isHsYes becomes true as soon as one product has a SupplyBatchState other than 3.
                // Traced: states [3, 3] show the Info message and stop; states [3, 1] continue
                // into modify mode.
                var isHsYes = false; // 存在未核算商品
                foreach (var saleProduct in saleProductList)
                {
                    if (saleProduct.SupplyBatchState == 3)
                        continue;

                    isHsYes = true;
                    break;
                }
                if (!isHsYes)
                {
                    new MessageWindow("商品已核算！", false, false, _ownerWindow, MessageType.Info).ShowDialog(false, true, 0);
                    return;
                }

                // ResetModify(true) clears the editable list and swaps the panels before rows are
                // added, so the list never mixes rows from an earlier edit.
                ResetModify(true);

                var allowSaleFreePrice = TenantConfig.AllowSaleFreePrice();

                var hasPeelProduct = false;
                var hasBasketProduct = false;
                var hasZyItem = false;
                var hasSzItem = false;
                var hasExtraProduct = false;
                bool hasZcRole = false;
                // Each product is wrapped for editing. The loop also records whether any product
                // uses peel, basket or extra values, and whether any has SupplierRole 1, which
                // hides AddZcButton.
                foreach (var saleProduct in saleProductList)
                {
                    _observedModifiableSaleProducts.Add(new ModifiableSaleProduct(saleProduct, true));
                    if (saleProduct.SupplierRole == 1)
                        hasZcRole = true;
                    if (saleProduct.PeelCount.GetValueOrDefault() != 0)
                        hasPeelProduct = true;
                    if (saleProduct.BasketCount.GetValueOrDefault() != 0)
                        hasBasketProduct = true;
                    if (saleProduct.ExtraCount.GetValueOrDefault() != 0)
                        hasExtraProduct = true;
                }
                AddZcButton.Visibility = hasZcRole
                        ? Visibility.Collapsed
                        : Visibility.Visible;
                // This uses the same filter as InitSale, but the count and money are negated so
                // the user edits a positive number. A stored -3 becomes 3 here, and
                // ButtonCashier_OnClick negates it back when posting.
                if (_selectedObservedSale.BasketItemList != null && _selectedObservedSale.BasketItemList.Count > 0)
                {
                    foreach (var basketItem in _selectedObservedSale.BasketItemList)
                    {
                        if ((_selectedObservedSale.DocumentType == "XS" && basketItem.BasketCount >= 0) ||
                            _selectedObservedSale.DocumentType == "XT")
                        {
                        }
                        else
                        {
                            hasZyItem = true;
                            _observedModifiableSaleProducts.Add(new ModifiableSaleProduct(new SaleProduct
                            {
                                IsProduct = false,
                                IsTy = true,
                                ProductName = "退筐",
                                ProductCount = basketItem.BasketCount == null ? null : (decimal?)-basketItem.BasketCount.Value,
                                ProductPrice = basketItem.BasketPrice,
                                SaleMoney = basketItem.BasketMoney == null ? null : (decimal?)-basketItem.BasketMoney.Value,
                                RealMoney = basketItem.BasketMoney == null ? null : (decimal?)-basketItem.BasketMoney.Value
                            }, true));
                        }
                    }
                }
                // The map is rebuilt from the sale. If two items share a SzTypeId, the first is
                // kept in the map, but both still get an editable row.
                _vipSzItemMap.Clear();
                if (_selectedObservedSale.VipSzItemList != null && _selectedObservedSale.VipSzItemList.Count > 0)
                {
                    hasSzItem = true;
                    foreach (var vipSzItem in _selectedObservedSale.VipSzItemList)
                    {
                        if (!_vipSzItemMap.ContainsKey(vipSzItem.SzTypeId))
                        {
                            _vipSzItemMap.Add(vipSzItem.SzTypeId, vipSzItem);
                        }
                        _observedModifiableSaleProducts.Add(new ModifiableSaleProduct(new SaleProduct
                        {
                            IsProduct = false,
                            IsSz = true,
                            ProductId = vipSzItem.SzTypeId,
                            ProductName = vipSzItem.SzTypeName,
                            SaleMoney = vipSzItem.SzMoney,
                            RealMoney = vipSzItem.SzMoney,
                        }, true));
                    }
                }
                // Each optional summary panel is shown only when at least one row needs it.
                // TotalMoneySummaryPanel appears whenever any component besides product money is
                // present.
                MzTextBox.Visibility = hasPeelProduct ? Visibility.Visible : Visibility.Collapsed;
                BasketSummaryPanel1.Visibility = hasBasketProduct ? Visibility.Visible : Visibility.Collapsed;
                BasketSummaryPanel2.Visibility = hasZyItem ? Visibility.Visible : Visibility.Collapsed;
                ExtraSummaryPanel.Visibility = hasExtraProduct ? Visibility.Visible : Visibility.Collapsed;
                TotalSzSummaryPanel.Visibility = hasSzItem ? Visibility.Visible : Visibility.Collapsed;
                if (hasPeelProduct || hasBasketProduct || hasZyItem || hasExtraProduct || hasSzItem)
                {
                    TotalMoneySummaryPanel.Visibility = Visibility.Visible;
                }
                else
                {
                    TotalMoneySummaryPanel.Visibility = Visibility.Collapsed;
                }
                // Fills the summary texts for the rows just added. The Xg click calls it directly
                // here; the TextChanged handlers call it after later edits.
                ResetModifyTotalInfo();
            }
            catch (Exception ex)
            {
                App.log.Error(ex.Message);
                App.log.Error(ex.StackTrace);
            }
        }



        /// <summary>
        /// Both entering and leaving modify mode discard the editable rows. Leaving mode therefore
        /// throws away unsaved edits, and entering always starts from the sale's stored values. The
        /// summary buttons are shown only outside modify mode.
        /// </summary>
        private void ResetModify(bool isModify)
        {
            _observedModifiableSaleProducts.Clear();
            NormalDockPanel.Visibility = isModify ? Visibility.Collapsed : Visibility.Visible;
            ModifyDockPanel.Visibility = isModify ? Visibility.Visible : Visibility.Collapsed;
            SaleSummaryControl.ShowHideButtons(!isModify);
        }

        /// <summary>
        /// Recomputes every modify-mode total from the current rows. Product rows add their count,
        /// basket money, total money, net weight and extra money. IsSz rows add TotalMoney to the
        /// Sz total and IsTy rows add it to the Zy total, while rows of any other kind are ignored.
        /// The grand total is the sum of the five money totals. For example, product money 100,
        /// basket 10, extra 5, Sz 20 and Zy 6 display as 141.00.
        /// </summary>
        private void ResetModifyTotalInfo()
        {
            var totalProductCount = 0M;
            var totalProductMoney = 0M;
            var totalZyMoney = 0M;
            var totalBasketMoney = 0M;
            var totalSzMoney = 0M;
            var totalProductWeight = 0M;
            var totalExtraMoney = 0M;
            var hasZcRole = false;
            foreach (var modifiableSaleProduct in _observedModifiableSaleProducts)
            {
                if (modifiableSaleProduct.SaleProduct.IsProduct)
                {
                    totalProductCount += modifiableSaleProduct.ProductCount;
                    totalBasketMoney += modifiableSaleProduct.BasketMoney;
                    totalProductMoney += modifiableSaleProduct.TotalMoney;
                    totalProductWeight += modifiableSaleProduct.NetWeight;
                    totalExtraMoney += modifiableSaleProduct.ExtraMoney;
                    if (modifiableSaleProduct.SaleProduct.SupplierRole == 1)
                    {
                        hasZcRole = true;
                    }
                    continue;
                }
                if (modifiableSaleProduct.SaleProduct.IsSz)
                {
                    totalSzMoney += modifiableSaleProduct.TotalMoney;
                    continue;
                }
                if (modifiableSaleProduct.SaleProduct.IsTy)
                {
                    totalZyMoney += modifiableSaleProduct.TotalMoney;
                }
            }

            // Visibility is recomputed from the current rows. Deleting the last product with
            // SupplierRole 1 therefore makes AddZcButton visible again.
            AddZcButton.Visibility = hasZcRole
                    ? Visibility.Collapsed
                    : Visibility.Visible;
            // The count and weight panels appear only for positive totals. All-zero or empty lists
            // hide them.
            ModifyTotalCountPanel.Visibility = totalProductCount > 0 ? Visibility.Visible : Visibility.Collapsed;
            TotalWeightSummaryPanel.Visibility = totalProductWeight > 0 ? Visibility.Visible : Visibility.Collapsed;
            // While any VipSzItem is present, both panels are forced visible. This method never
            // collapses them, so that only happens when the Xg click rebuilds modify mode.
            if (_vipSzItemMap != null && _vipSzItemMap.Count > 0)
            {
                TotalSzSummaryPanel.Visibility = Visibility.Visible;
                TotalMoneySummaryPanel.Visibility = Visibility.Visible;
            }
            // Counts and weights show up to four decimals, and money always shows exactly two.
            // ButtonCashier_OnClick parses these texts back with Convert.ToDecimal, so the format
            // here decides the amounts that get posted.
            ModifyTotalProductCount.Text = MathCalculateUtil.ToString(totalProductCount, "0.####");
            ModifyTotalProductWeight.Text = MathCalculateUtil.ToString(totalProductWeight, "0.####");
            ModifyTotalProductMoney.Text = MathCalculateUtil.RoundAsStringWithDecimalExactly(totalProductMoney, 2);
            ModifyTotalBasketMoney1.Text = MathCalculateUtil.RoundAsStringWithDecimalExactly(totalBasketMoney, 2);
            ModifyTotalBasketMoney2.Text = MathCalculateUtil.RoundAsStringWithDecimalExactly(totalZyMoney, 2);
            ModifyTotalSzMoney.Text = MathCalculateUtil.RoundAsStringWithDecimalExactly(totalSzMoney, 2);
            ModifyTotalExtraMoney.Text = MathCalculateUtil.RoundAsStringWithDecimalExactly(totalExtraMoney, 2);
            ModifyTotalMoney.Text = MathCalculateUtil.RoundAsStringWithDecimalExactly(totalSzMoney + totalBasketMoney + totalZyMoney + totalProductMoney + totalExtraMoney, 2);
        }

        /// <summary>
        /// 删除商品
        /// </summary>
        private void DeleteProduct_Click(object sender, RoutedEventArgs e)
        {
            // The button's Tag is the row it belongs to. Rows whose NotHs is false cannot be
            // changed at all.
            var deleteButton = (ByButton)sender;
            var modifiableSaleProduct = (ModifiableSaleProduct)deleteButton.Tag;
            if (!modifiableSaleProduct.NotHs) return;
            // RemoveButton1, RemoveButton2 and RemoveButton3 do not remove the row. They turn off
            // the row's peel, basket or extra part by clearing the matching flag.
            if (deleteButton.Name == "RemoveButton2")
            {
                modifiableSaleProduct.BasketFlag = false;
            }
            else if (deleteButton.Name == "RemoveButton1")
            {
                modifiableSaleProduct.PeelFlag = false;
            }
            else if (deleteButton.Name == "RemoveButton3")
            {
                modifiableSaleProduct.ExtraFlag = false;
            }
            else if (modifiableSaleProduct.SaleProduct.IsSz)
            {
                // Dropping the map entry lets the same Sz type be added again later through
                // DealSzType.
                if (_vipSzItemMap.ContainsKey(modifiableSaleProduct.SaleProduct.ProductId))
                {
                    _vipSzItemMap.Remove(modifiableSaleProduct.SaleProduct.ProductId);
                }
                if (_observedModifiableSaleProducts.Contains(modifiableSaleProduct))
                {
                    _observedModifiableSaleProducts.Remove(modifiableSaleProduct);
                    ResetModifyTotalInfo();
                }
            }
            else if (modifiableSaleProduct.SaleProduct.IsTy)
            {
                if (_observedModifiableSaleProducts.Contains(modifiableSaleProduct))
                {
                    _observedModifiableSaleProducts.Remove(modifiableSaleProduct);
                    ResetModifyTotalInfo();
                }
            }
            else
            {
                // Only IsProduct rows are counted. When one or none remain, deletion is refused
                // with a message, so modify mode always keeps at least one product.
                var productCount = 0;
                foreach (var item in _observedModifiableSaleProducts)
                {
                    if (item.SaleProduct.IsProduct)
                    {
                        productCount++;
                    }
                }
                if (productCount <= 1)
                {
                    new MessageWindow("删除销售商品  请走作废操作", false, false, _ownerWindow, MessageType.Info)
                        .ShowDialog(false, true, 0);

                }
                else
                {
                    if (_observedModifiableSaleProducts.Contains(modifiableSaleProduct))
                    {
                        _observedModifiableSaleProducts.Remove(modifiableSaleProduct);
                        ResetModifyTotalInfo();
                    }
                }
            }
        }

        /// <summary>
        /// 取消按钮
        /// </summary>
        private void ButtonQX_OnClick(object sender, RoutedEventArgs e)
        {
            // Leaves modify mode. Because ResetModify clears the editable list, all edits are
            // discarded and the normal view still shows the unchanged sale.
            ResetModify(false);
        }

        /// <summary>
        /// 结算按钮
        /// </summary>
        private void ButtonCashier_OnClick(object sender, RoutedEventArgs e)
        {
            // 权限
            if (!PermissionEnum.Check(PermissionEnum.Sale, _ownerWindow, true))
                return;
            // Validates every editable row in list order and stops at the first problem, showing a
            // message and focusing the offending TextBox. It also decides whether anything differs
            // from the stored sale, refuses if nothing does, and builds a new Sale. That Sale goes
            // to ModifySaleCashierWindow together with the VIP data and two amounts. An empty list
            // is refused first.
            if (_observedModifiableSaleProducts.Count == 0)
            {
                new MessageWindow("无商品！", false, false, _ownerWindow, MessageType.Info).ShowDialog(false, true, 0);
                return;
            }
            // p is the row index into ModifyProductListBox, used to reach a row's TextBoxes. Every
            // row kind increments it exactly once, so it stays equal to the row's position. The
            // TextBox indices are: 0 ProductCount, 1 or 2 ProductWeight (1 when PeelFlag is set),
            // 3 ProductPrice, 4 the Sz TotalMoney, 5 and 6 ExtraCount and ExtraPrice, 7 and 8
            // PeelCount and UnitPeelWeight, 9 and 10 BasketCount and UnitBasketPrice.
            var p = 0;

            // The stored sale's expected row count is its products, plus its VipSzItems, plus its
            // basket items with a null ProductId.
            var vipSzItemCount = _selectedObservedSale.VipSzItemList == null ? 0 : _selectedObservedSale.VipSzItemList.Count;
            var basketItemWithProductIdNull = 0;
            if (_selectedObservedSale.BasketItemList != null)
            {
                foreach (var basketItem in _selectedObservedSale.BasketItemList)
                {
                    if (basketItem.ProductId == null)
                    {
                        basketItemWithProductIdNull++;
                    }
                }
            }
            // modifyValid starts true when the row count differs from that expected count. For
            // example, 3 products, 1 VipSzItem and 2 such basket items expect 6 rows; after one
            // product is deleted there are 5, so a change is already detected. Once true, the
            // per-row comparisons below are skipped.
            var modifyValid = _observedModifiableSaleProducts.Count != _selectedObservedSale.ProductList.Count
                + vipSzItemCount + basketItemWithProductIdNull;

            foreach (var modifiableSaleProduct in _observedModifiableSaleProducts)
            {
                // Sz rows need a non-blank, positive TotalMoney. A change is detected when that
                // money differs from the row's original RealMoney.
                if (modifiableSaleProduct.SaleProduct.IsSz)
                {
                    if (!CheckZc(modifiableSaleProduct, p, "请填写支出！", "支出不能为0！"))
                        return;
                    if (!modifyValid)
                    {
                        if (modifiableSaleProduct.TotalMoney != modifiableSaleProduct.SaleProduct.RealMoney.GetValueOrDefault())
                        {
                            modifyValid = true;
                        }
                    }
                    ++p;
                }
                else if (modifiableSaleProduct.SaleProduct.IsTy)
                {
                    if (!CheckProductCount(modifiableSaleProduct, p, "请填写退筐数量！", "退筐数量不能为0！"))
                        return;
                    if (!modifyValid)
                    {
                        if (modifiableSaleProduct.ProductCount != modifiableSaleProduct.SaleProduct.ProductCount.GetValueOrDefault())
                        {
                            modifyValid = true;
                        }
                    }
                    // 校验退筐价格
                    if (string.IsNullOrWhiteSpace(modifiableSaleProduct.ProductPriceAsString))
                    {
                        new MessageWindow("请填写退筐价格！", false, false, _ownerWindow, MessageType.Info).ShowDialog(false, true, 0);
                        try
                        {
                            var inputTextBoxes = ControlHelper.GetChildObjects<TextBox>(ModifyProductListBox.ItemContainerGenerator.ContainerFromItem(ModifyProductListBox.Items[p]), "");
                            inputTextBoxes[3].Focus();
                        }
                        catch (Exception ex)
                        {
                            App.log.Error(ex.StackTrace);
                            App.log.Error(ex.Message);
                        }
                        return;
                    }
                    if (!modifyValid)
                    {
                        if (modifiableSaleProduct.ProductPrice != modifiableSaleProduct.SaleProduct.ProductPrice.GetValueOrDefault())
                        {
                            modifyValid = true;
                        }
                    }
                    ++p;
                }
                else
                {
                    // On product rows, a SupplyMode of 1 skips the count check entirely. The
                    // weight is checked only when the row shows a weight input, and the TextBox
                    // focused on error depends on PeelFlag.
                    bool showWeightTextBox = modifiableSaleProduct.ShowWeightInput;
                    bool isZc = modifiableSaleProduct.SaleProduct.SupplyMode == 1;

                    // These comparisons run before validation and regardless of the flags. They
                    // set modifyValid whenever the peel, basket or extra count differs from the
                    // stored one.
                    if (!modifyValid)
                    {
                        if (modifiableSaleProduct.PeelCount != modifiableSaleProduct.SaleProduct.PeelCount.GetValueOrDefault())
                        {
                            modifyValid = true;
                        }
                        if (modifiableSaleProduct.BasketCount != modifiableSaleProduct.SaleProduct.BasketCount.GetValueOrDefault())
                        {
                            modifyValid = true;
                        }
                        if (modifiableSaleProduct.ExtraCount != modifiableSaleProduct.SaleProduct.ExtraCount.GetValueOrDefault())
                        {
                            modifyValid = true;
                        }
                    }

                    if (!isZc)
                    {
                        if (!CheckProductCount(modifiableSaleProduct, p, "请填写商品件数！", "商品件数不能为0！"))
                            return;
                    }

                    if (showWeightTextBox)
                    {
                        if (modifiableSaleProduct.PeelFlag)
                        {
                            if (!CheckProductWeight(modifiableSaleProduct, p, 1))
                                return;
                        }
                        else
                        {
                            if (!CheckProductWeight(modifiableSaleProduct, p, 2))
                                return;
                        }
                    }
                    // 校验商品价格
                    if (string.IsNullOrWhiteSpace(modifiableSaleProduct.ProductPriceAsString))
                    {
                        new MessageWindow("请填写商品价格！", false, false, _ownerWindow, MessageType.Info).ShowDialog(false, true, 0);
                        try
                        {
                            var inputTextBoxes = ControlHelper.GetChildObjects<TextBox>(ModifyProductListBox.ItemContainerGenerator.ContainerFromItem(ModifyProductListBox.Items[p]), "");
                            inputTextBoxes[3].Focus();
                        }
                        catch (Exception ex)
                        {
                            App.log.Error(ex.StackTrace);
                            App.log.Error(ex.Message);
                        }
                        return;
                    }
                    // Unlike IsTy rows, product rows reject a price of zero or less.
                    if (modifiableSaleProduct.ProductPrice <= 0)
                    {
                        new MessageWindow("商品价格不能为0！", false, false, _ownerWindow, MessageType.Info).ShowDialog(false, true, 0);
                        try
                        {
                            var inputTextBoxes = ControlHelper.GetChildObjects<TextBox>(ModifyProductListBox.ItemContainerGenerator.ContainerFromItem(ModifyProductListBox.Items[p]), "");
                            inputTextBoxes[3].Focus();
                        }
                        catch (Exception ex)
                        {
                            App.log.Error(ex.StackTrace);
                            App.log.Error(ex.Message);
                        }
                        return;
                    }
                    // 校验去皮个数
                    if (modifiableSaleProduct.PeelFlag)
                    {
                        // When PeelFlag is set, the peel count and the unit peel weight must both
                        // be filled in and non-zero.
                        if (string.IsNullOrWhiteSpace(modifiableSaleProduct.PeelCountAsString))
                        {
                            new MessageWindow("请填写去皮个数！", false, false, _ownerWindow, MessageType.Info).ShowDialog(false, true, 0);
                            try
                            {
                                var inputTextBoxes = ControlHelper.GetChildObjects<TextBox>(ModifyProductListBox.ItemContainerGenerator.ContainerFromItem(ModifyProductListBox.Items[p]), "");
                                inputTextBoxes[7].Focus();
                            }
                            catch (Exception ex)
                            {
                                App.log.Error(ex.StackTrace);
                                App.log.Error(ex.Message);
                            }
                            return;
                        }
                        // 个数不为0
                        if (modifiableSaleProduct.PeelCount == 0)
                        {
                            new MessageWindow("去皮个数不能为0！", false, false, _ownerWindow, MessageType.Info).ShowDialog(false, true, 0);
                            try
                            {
                                var inputTextBoxes = ControlHelper.GetChildObjects<TextBox>(ModifyProductListBox.ItemContainerGenerator.ContainerFromItem(ModifyProductListBox.Items[p]), "");
                                inputTextBoxes[7].Focus();
                            }
                            catch (Exception ex)
                            {
                                App.log.Error(ex.StackTrace);
                                App.log.Error(ex.Message);
                            }
                            return;
                        }

                        // 校验皮重
                        if (string.IsNullOrWhiteSpace(modifiableSaleProduct.UnitPeelWeightAsString))
                        {
                            new MessageWindow("请填写单个皮重！", false, false, _ownerWindow, MessageType.Info).ShowDialog(false, true, 0);
                            try
                            {
                                var inputTextBoxes = ControlHelper.GetChildObjects<TextBox>(ModifyProductListBox.ItemContainerGenerator.ContainerFromItem(ModifyProductListBox.Items[p]), "");
                                inputTextBoxes[8].Focus();
                            }
                            catch (Exception ex)
                            {
                                App.log.Error(ex.StackTrace);
                                App.log.Error(ex.Message);
                            }
                            return;
                        }
                        // 皮重不为0
                        if (modifiableSaleProduct.UnitPeelWeight == 0)
                        {
                            new MessageWindow("单个皮重不能为0！", false, false, _ownerWindow, MessageType.Info).ShowDialog(false, true, 0);
                            try
                            {
                                var inputTextBoxes = ControlHelper.GetChildObjects<TextBox>(ModifyProductListBox.ItemContainerGenerator.ContainerFromItem(ModifyProductListBox.Items[p]), "");
                                inputTextBoxes[8].Focus();
                            }
                            catch (Exception ex)
                            {
                                App.log.Error(ex.StackTrace);
                                App.log.Error(ex.Message);
                            }
                            return;
                        }
                    }
                    // 校验押筐个数
                    if (modifiableSaleProduct.BasketFlag)
                    {
                        // When BasketFlag is set, the basket count must be filled in and non-zero,
                        // and the unit price must be filled in; a zero price is accepted.
                        if (string.IsNullOrWhiteSpace(modifiableSaleProduct.BasketCountAsString))
                        {
                            new MessageWindow("请填写押筐个数！", false, false, _ownerWindow, MessageType.Info).ShowDialog(false, true, 0);
                            try
                            {
                                var inputTextBoxes = ControlHelper.GetChildObjects<TextBox>(ModifyProductListBox.ItemContainerGenerator.ContainerFromItem(ModifyProductListBox.Items[p]), "");
                                inputTextBoxes[9].Focus();
                            }
                            catch (Exception ex)
                            {
                                App.log.Error(ex.StackTrace);
                                App.log.Error(ex.Message);
                            }
                            return;
                        }
                        // 个数不为0
                        if (modifiableSaleProduct.BasketCount == 0)
                        {
                            new MessageWindow("押筐个数不能为0！", false, false, _ownerWindow, MessageType.Info).ShowDialog(false, true, 0);
                            try
                            {
                                var inputTextBoxes = ControlHelper.GetChildObjects<TextBox>(ModifyProductListBox.ItemContainerGenerator.ContainerFromItem(ModifyProductListBox.Items[p]), "");
                                inputTextBoxes[9].Focus();
                            }
                            catch (Exception ex)
                            {
                                App.log.Error(ex.StackTrace);
                                App.log.Error(ex.Message);
                            }
                            return;
                        }

                        // 校验押筐价格
                        if (string.IsNullOrWhiteSpace(modifiableSaleProduct.UnitBasketPriceAsString))
                        {
                            new MessageWindow("请填写押筐单价！", false, false, _ownerWindow, MessageType.Info).ShowDialog(false, true, 0);
                            try
                            {
                                var inputTextBoxes = ControlHelper.GetChildObjects<TextBox>(ModifyProductListBox.ItemContainerGenerator.ContainerFromItem(ModifyProductListBox.Items[p]), "");
                                inputTextBoxes[10].Focus();
                            }
                            catch (Exception ex)
                            {
                                App.log.Error(ex.StackTrace);
                                App.log.Error(ex.Message);
                            }
                            return;
                        }
                    }
                    // 校验随货个数
                    if (modifiableSaleProduct.ExtraFlag)
                    {
                        // When ExtraFlag is set, the count and price get the same checks as the
                        // basket part. The message label comes from
                        // SaleWindow.Current.GetExtraName().
                        if (string.IsNullOrWhiteSpace(modifiableSaleProduct.ExtraCountAsString))
                        {
                            new MessageWindow("请填写" + SaleWindow.Current.GetExtraName() + "个数！", false, false, _ownerWindow, MessageType.Info).ShowDialog(false, true, 0);
                            try
                            {
                                var inputTextBoxes = ControlHelper.GetChildObjects<TextBox>(ModifyProductListBox.ItemContainerGenerator.ContainerFromItem(ModifyProductListBox.Items[p]), "");
                                inputTextBoxes[5].Focus();
                            }
                            catch (Exception ex)
                            {
                                App.log.Error(ex.StackTrace);
                                App.log.Error(ex.Message);
                            }
                            return;
                        }
                        // 个数不为0
                        if (modifiableSaleProduct.ExtraCount == 0)
                        {
                            new MessageWindow(SaleWindow.Current.GetExtraName() + "个数不能为0！", false, false, _ownerWindow, MessageType.Info).ShowDialog(false, true, 0);
                            try
                            {
                                var inputTextBoxes = ControlHelper.GetChildObjects<TextBox>(ModifyProductListBox.ItemContainerGenerator.ContainerFromItem(ModifyProductListBox.Items[p]), "");
                                inputTextBoxes[5].Focus();
                            }
                            catch (Exception ex)
                            {
                                App.log.Error(ex.StackTrace);
                                App.log.Error(ex.Message);
                            }
                            return;
                        }

                        // 校验随货单价
                        if (string.IsNullOrWhiteSpace(modifiableSaleProduct.ExtraPriceAsString))
                        {
                            new MessageWindow("请填写" + SaleWindow.Current.GetExtraName() + "单价！", false, false, _ownerWindow, MessageType.Info).ShowDialog(false, true, 0);
                            try
                            {
                                var inputTextBoxes = ControlHelper.GetChildObjects<TextBox>(ModifyProductListBox.ItemContainerGenerator.ContainerFromItem(ModifyProductListBox.Items[p]), "");
                                inputTextBoxes[6].Focus();
                            }
                            catch (Exception ex)
                            {
                                App.log.Error(ex.StackTrace);
                                App.log.Error(ex.Message);
                            }
                            return;
                        }
                    }

                    if (modifiableSaleProduct.PeelFlag)
                    {
                        // The peel weight must be below the product weight. For example, 4 peels
                        // of 0.5 give 2.0, so a weight of 2.0 is rejected and focus goes to
                        // TextBox 1.
                        if (modifiableSaleProduct.PeelWeight >= modifiableSaleProduct.ProductWeight)
                        {
                            new MessageWindow("商品毛重必须大于皮重！", false, false, _ownerWindow, MessageType.Info).ShowDialog(false, true, 0);
                            try
                            {
                                var inputTextBoxes = ControlHelper.GetChildObjects<TextBox>(ModifyProductListBox.ItemContainerGenerator.ContainerFromItem(ModifyProductListBox.Items[p]), "");
                                inputTextBoxes[1].Focus();
                            }
                            catch (Exception ex)
                            {
                                App.log.Error(ex.StackTrace);
                                App.log.Error(ex.Message);
                            }
                            return;
                        }
                    }
                    // p is incremented before the change checks so that their continue statements
                    // cannot skip it.
                    ++p;
                    if (modifyValid)
                        continue;
                    // These checks only run while no change has been found yet. They compare
                    // price, count and net weight against the stored values, then the peel, extra
                    // and basket details only where the flag is on. Each continue simply stops
                    // comparing once a difference is found.
                    if (modifiableSaleProduct.SaleProduct.ProductPrice != modifiableSaleProduct.ProductPrice)
                    {
                        modifyValid = true;
                        continue;
                    }
                    if (modifiableSaleProduct.SaleProduct.ProductCount.GetValueOrDefault() != modifiableSaleProduct.ProductCount ||
                        modifiableSaleProduct.SaleProduct.ProductWeight.GetValueOrDefault() != modifiableSaleProduct.NetWeight)
                    {
                        modifyValid = true;
                        continue;
                    }
                    if (modifiableSaleProduct.PeelFlag)
                    {
                        if (modifiableSaleProduct.PeelCount != modifiableSaleProduct.SaleProduct.PeelCount.GetValueOrDefault() ||
                            modifiableSaleProduct.UnitPeelWeight != modifiableSaleProduct.SaleProduct.UnitPeelWeight.GetValueOrDefault())
                        {
                            modifyValid = true;
                            continue;
                        }
                    }
                    if (modifiableSaleProduct.ExtraFlag)
                    {
                        if (modifiableSaleProduct.ExtraCount != modifiableSaleProduct.SaleProduct.ExtraCount.GetValueOrDefault() ||
                            modifiableSaleProduct.ExtraPrice != modifiableSaleProduct.SaleProduct.ExtraPrice.GetValueOrDefault())
                        {
                            modifyValid = true;
                            continue;
                        }
                    }
                    if (modifiableSaleProduct.BasketFlag)
                    {
                        if (modifiableSaleProduct.BasketCount != modifiableSaleProduct.SaleProduct.BasketCount.GetValueOrDefault()
                            || modifiableSaleProduct.BasketPrice != modifiableSaleProduct.SaleProduct.BasketPrice.GetValueOrDefault())
                        {
                            modifyValid = true;
                            continue;
                        }
                        continue;
                    }
                }
            }
            // All rows passed validation but none differs from the stored sale, so nothing is
            // sent.
            if (!modifyValid)
            {
                new MessageWindow("销售信息无修改！", false, false, _ownerWindow, MessageType.Info)
                    .ShowDialog(false, true, 0);
                return;
            }

            // These amounts are read back from the two-decimal summary texts, not summed again
            // from the rows.
            var originTotalProductMoney = Convert.ToDecimal(ModifyTotalProductMoney.Text);

            var outBasketCount = 0;
            var inBasketCount = 0;
            var extraCount = 0;

            var outBasketMoney = 0.00m;
            var inBasketMoney = 0.00m;
            var totalSzMoney = Convert.ToDecimal(ModifyTotalSzMoney.Text);
            var totalExtraMoney = Convert.ToDecimal(ModifyTotalExtraMoney.Text);
            var allTotalMoney = Convert.ToDecimal(ModifyTotalMoney.Text);
            // The grand total is capped at Constants.MaxPayMoney before any VIP request is made.
            if (allTotalMoney > Constants.MaxPayMoney)
            {
                new MessageWindow("金额过大  请分步操作！", false, false, _ownerWindow, MessageType.Info).ShowDialog(false, true, 0);
                return;
            }

            // A VipCode of "0000" means no VIP account is involved, and vip stays null.
            var needSendVipAmountChange = _selectedObservedSale.VipCode != "0000";

            // VIP账户余额
            Vip vip = null;
            if (needSendVipAmountChange)
            {
                // This VIP lookup runs synchronously on the UI thread. A non-"1" result returns
                // without showing any message.
                var vipResult = ByHttpClient.Get<Vip>("/tenant/vips/" + _selectedObservedSale.VipId,
                    null, true);
                if (vipResult.Code == "1")
                {
                    if (vipResult.Data.VipCode != "0000")
                    {
                        vip = vipResult.Data;
                        // The balance passed on is the current balance plus this sale's YE and SZ
                        // payments, rounded to two decimals. For example, a balance of 50 with a
                        // 30 YE payment is passed as 80.
                        foreach (var pay in _selectedObservedSale.PayList)
                        {
                            if (pay.PayMode == PayModeEnum.YE.Code || pay.PayMode == PayModeEnum.SZ.Code)
                            {
                                vip.AccountBalance = MathCalculateUtil.Round((vip.AccountBalance ?? 0) + (pay.Money ?? 0), 2);
                            }
                        }
                    }
                }
                else
                {
                    return;
                }
            }

            // A new Sale is posted rather than the edited original, so the stored sale stays
            // unchanged until UpdateSale replaces it.
            var postSale = new Sale
            {
                SaleMoney = 0.00M,
                ProductList = new List<SaleProduct>(),
                VipSzItemList = new List<VipSzItem>(),
                BasketItemList = new List<BasketItem>()
            };

            var totalAmount = 0.00m;
            var totalAmountXt = 0.00m;
            foreach (var modifiableSaleProduct in _observedModifiableSaleProducts)
            {
                var saleProduct = modifiableSaleProduct.SaleProduct;

                if (saleProduct.IsSz)
                {
                    postSale.VipSzItemList.Add(new VipSzItem()
                    {
                        SzTypeId = saleProduct.ProductId,
                        SzTypeName = saleProduct.ProductName,
                        SzMoney = modifiableSaleProduct.TotalMoney
                    });
                    continue;
                }
                if (saleProduct.IsTy)
                {
                    // Basket rows go back to their stored sign. The count is floored and negated,
                    // so 3 becomes -3 and 2.5 becomes -2. inBasketCount therefore adds up negative
                    // counts, while inBasketMoney adds the row's TotalMoney as it stands.
                    var ty = new BasketItem()
                    {
                        BasketCount = -Convert.ToInt32(Math.Floor(modifiableSaleProduct.ProductCount)),
                        BasketPrice = modifiableSaleProduct.ProductPrice,
                        BasketMoney = modifiableSaleProduct.TotalMoney,
                    };
                    postSale.BasketItemList.Add(ty);
                    inBasketCount += ty.BasketCount.Value;
                    inBasketMoney += modifiableSaleProduct.TotalMoney;
                    continue;
                }
                // Display fields are copied from the original product and the editable values from
                // the row. The flags are sent as 1 or 0.
                var product = new SaleProduct()
                {
                    ProductId = saleProduct.ProductId,
                    ProductCount = modifiableSaleProduct.ProductCount,
                    ProductPrice = modifiableSaleProduct.ProductPrice,
                    ProductWeight = modifiableSaleProduct.NetWeight,
                    ProductName = saleProduct.ProductName,
                    ProductCode = saleProduct.ProductCode,
                    ProductSpec = saleProduct.ProductSpec,
                    ProductPackageName = saleProduct.ProductPackageName,
                    SaleMode = modifiableSaleProduct.SaleProduct.SaleMode,
                    PeelFlag = modifiableSaleProduct.PeelFlag ? 1 : 0,
                    BasketFlag = modifiableSaleProduct.BasketFlag ? 1 : 0,
                    ExtraFlag = modifiableSaleProduct.ExtraFlag ? 1 : 0,
                    SaleMoney = modifiableSaleProduct.TotalMoney,
                    SupplyMode = saleProduct.SupplyMode,
                };
                // The basket, peel and extra values are sent only when their flag is on. The
                // sale-level basket-out and extra totals count only those products.
                if (product.BasketFlag == 1)
                {
                    product.BasketCount = modifiableSaleProduct.BasketCount;
                    product.BasketPrice = modifiableSaleProduct.BasketPrice;
                    product.BasketMoney = modifiableSaleProduct.BasketMoney;
                    outBasketCount += modifiableSaleProduct.BasketCount;
                    outBasketMoney += modifiableSaleProduct.BasketMoney;
                }
                if (product.PeelFlag == 1)
                {
                    product.PeelCount = modifiableSaleProduct.PeelCount;
                    product.UnitPeelWeight = modifiableSaleProduct.UnitPeelWeight;
                    product.PeelWeight = modifiableSaleProduct.PeelWeight;
                }
                if (product.ExtraFlag == 1)
                {
                    product.ExtraCount = modifiableSaleProduct.ExtraCount;
                    product.ExtraPrice = modifiableSaleProduct.ExtraPrice;
                    product.ExtraMoney = modifiableSaleProduct.ExtraMoney;
                    extraCount += modifiableSaleProduct.ExtraCount;
                }

                postSale.ProductList.Add(product);

                // Rows with NotHs set add their full edited TotalMoney to totalAmountXt. Other
                // rows add their stored SaleMoney minus RealMoney to both totals. For example,
                // SaleMoney 100 and RealMoney 80 add 20 to each.
                if (modifiableSaleProduct.NotHs)
                {
                    totalAmountXt += modifiableSaleProduct.TotalMoney;
                }
                else
                {
                    var hsProductAmount = (saleProduct.SaleMoney ?? 0M) - (saleProduct.RealMoney ?? 0M);
                    totalAmount += hsProductAmount;
                    totalAmountXt += hsProductAmount;
                }
            }
            // The sale-level money is the product-only total; basket, extra and Sz money are
            // carried in their own fields.
            postSale.SaleMoney = originTotalProductMoney;
            postSale.BasketCount = outBasketCount;
            postSale.BasketMoney = outBasketMoney;
            postSale.BasketInCount = inBasketCount;
            postSale.BasketInMoney = inBasketMoney;

            postSale.VipSzMoney = totalSzMoney;
            postSale.ExtraCount = extraCount;
            postSale.ExtraMoney = totalExtraMoney;
            postSale.Id = _selectedObservedSale.Id;
            postSale.SaleCode = _selectedObservedSale.SaleCode;
            postSale.RecordedTime = _selectedObservedSale.RecordedTime;
            postSale.Description = _selectedObservedSale.Description;
            postSale.EmployeeName = _selectedObservedSale.EmployeeName;
            postSale.EmployeeCode = _selectedObservedSale.EmployeeCode;
            // The window is opened non-modally and receives this page, so the page stays in modify
            // mode until a result comes back.
            new ModifySaleCashierWindow(_ownerWindow, this, postSale, vip, totalAmount, totalAmountXt).Show();
        }
        /// <summary>
        /// Keeps the summary texts current while the user types in a row's inputs.
        /// </summary>
        private void Count_TextChanged(object sender, TextChangedEventArgs e)
        {
            ResetModifyTotalInfo();
        }

        public void Reload()
        {
            _outInterface.ReloadEntity();
        }

        /// <summary>
        /// 结算完成
        /// </summary>
        public void UpdateSale(Sale modifiedResultSale, bool isZf, bool isFresh, bool isReset)
        {
            // Applies a result to the page. The flags are checked in order isZf, isFresh, then
            // isReset, and the first one set leaves modify mode and defers to the owning screen or
            // stops. With none set, a null sale returns without leaving modify mode. Otherwise the
            // returned sale is completed from the stored one and shown in normal view.
            _ownerWindow.Activate();
            if (isZf)
            {
                ResetModify(false);
                _outInterface.RemoveCurrentAndReload();
                return;
            }

            if (isFresh)
            {
                ResetModify(false);
                _outInterface.ReloadEntity();
                return;
            }

            if (isReset)
            {
                ResetModify(false);
                return;
            }

            if (modifiedResultSale == null) return;

            ResetModify(false);
            // Original products are indexed by ProductId, with the first kept for duplicate ids.
            // Every returned ProductId must be present, because the indexer lookup below requires
            // it.
            var dictionary = new Dictionary<string, SaleProduct>(_selectedObservedSale.ProductList.Count);
            foreach (var item in _selectedObservedSale.ProductList)
            {
                if (!dictionary.ContainsKey(item.ProductId))
                {
                    dictionary.Add(item.ProductId, item);
                }
            }

            // Supplier names are collected without duplicates. Only when exactly one distinct name
            // remains is it set on both the old and the new sale.
            var supplierNames = new List<string>();
            foreach (var saleProduct_ in modifiedResultSale.ProductList)
            {
                var orginSaleProduct = dictionary[saleProduct_.ProductId];
                saleProduct_.ProductName = orginSaleProduct.ProductName;
                saleProduct_.ProductCode = orginSaleProduct.ProductCode;
                saleProduct_.SupplyBatchCode = orginSaleProduct.SupplyBatchCode;
                saleProduct_.SupplyCarNo = orginSaleProduct.SupplyCarNo;
                saleProduct_.SupplierName = orginSaleProduct.SupplierName;
                saleProduct_.SupplyBatchState = orginSaleProduct.SupplyBatchState;
                saleProduct_.ProductSpec = orginSaleProduct.ProductSpec;
                saleProduct_.ProductPackageName = orginSaleProduct.ProductPackageName;
                if (!supplierNames.Contains(orginSaleProduct.SupplierName))
                {
                    supplierNames.Add(orginSaleProduct.SupplierName);
                }
            }

            // VIP identity, CreatedTime, phone and employee fields are carried over from the
            // stored sale.
            modifiedResultSale.VipId = _selectedObservedSale.VipId;
            modifiedResultSale.CreatedTime = _selectedObservedSale.CreatedTime;
            modifiedResultSale.VipCode = _selectedObservedSale.VipCode;
            modifiedResultSale.VipName = _selectedObservedSale.VipName;
            if (supplierNames.Count == 1)
            {
                modifiedResultSale.SupplierName = _selectedObservedSale.SupplierName = supplierNames.FirstOrDefault();
            }
            modifiedResultSale.VipMobilePhone = _selectedObservedSale.VipMobilePhone;
            modifiedResultSale.EmployeeCode = _selectedObservedSale.EmployeeCode;
            modifiedResultSale.EmployeeName = _selectedObservedSale.EmployeeName;

            // The normal view is rebuilt in a different order from InitSale: products, then
            // VipSzItems, then basket rows. A product without SaleMoney has it computed first.
            _observedSaleProducts.Clear();
            foreach (var saleProduct in modifiedResultSale.ProductList)
            {
                var p = saleProduct;
                if (p.SaleMoney == null)
                {
                    p.CalculateSaleMoney();
                }
                _observedSaleProducts.Add(p);
            }

            if (modifiedResultSale.VipSzItemList != null && modifiedResultSale.VipSzItemList.Count > 0)
            {
                foreach (var vipSzItem in modifiedResultSale.VipSzItemList)
                {
                    _observedSaleProducts.Add(new SaleProduct
                    {
                        IsProduct = false,
                        IsSz = true,
                        ProductId = vipSzItem.SzTypeId,
                        ProductName = vipSzItem.SzTypeName,
                        SaleMoney = vipSzItem.SzMoney,
                        RealMoney = vipSzItem.SzMoney
                    });
                }
            }
            if (modifiedResultSale.BasketItemList != null && modifiedResultSale.BasketItemList.Count > 0)
            {
                foreach (var basketItem in modifiedResultSale.BasketItemList)
                {
                    // This is the same basket filter as in InitSale, and the count keeps its
                    // stored sign.
                    if (!((modifiedResultSale.DocumentType == "XS" && basketItem.BasketCount >= 0) || modifiedResultSale.DocumentType == "XT"))
                    {
                        _observedSaleProducts.Add(new SaleProduct
                        {
                            IsProduct = false,
                            IsTy = true,
                            ProductName = "退筐",
                            ProductCount = (basketItem.BasketCount != null) ? ((decimal?)basketItem.BasketCount.GetValueOrDefault()) : null,
                            ProductPrice = basketItem.BasketPrice,
                            SaleMoney = basketItem.BasketMoney,
                            RealMoney = basketItem.BasketMoney
                        });
                    }
                }
            }
            // The returned sale becomes the page's sale, so later edits, voids and prints use the
            // updated data.
            _selectedObservedSale = modifiedResultSale;
            // The control is handed null before the new sale, so it is assigned a new value twice
            // rather than possibly receiving the same reference.
            SaleSummaryControl.Sale = null;
            SaleSummaryControl.Sale = _selectedObservedSale;
            _outInterface.EntityUpdated(_selectedObservedSale);
        }

        /// <summary>
        /// With CanExecute left at its default of false and Handled set, WPF reports any command
        /// bound to this handler as unable to execute and stops routing the query.
        /// </summary>
        private void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
        }

        private void CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// 回车、Tab及上下按键切换输入框焦点
        /// </summary>
        private void TextBox_OnKeyDown(object sender, KeyEventArgs e)
        {
            // Spaces are swallowed so they never enter an input. Navigation reads the live key
            // state through Keyboard.IsKeyDown rather than e.Key. Each row's TextBoxes are located
            // by index through ControlHelper.GetChildObjects. Any exception from these lookups is
            // logged, and the event is left marked as handled.
            try
            {
                if (e.Key == Key.Space)
                {
                    e.Handled = true;
                    return;
                }
                var textBox = (TextBox)sender;
                // Enter or Tab moves forward within the row along 0 to 1, 2 or 3, then 3 to 5, 7
                // or 9, 5 to 6 to 7 or 9, 7 to 8 to 9, and 9 to 10, choosing the first visible
                // target. When no target remains, focus moves to the next row.
                if (Keyboard.IsKeyDown(Key.Return) || Keyboard.IsKeyDown(Key.Tab)) //回车或Tab
                {
                    e.Handled = true;
                    var effectiveness = textBox.Tag as ModifiableSaleProduct;
                    if (effectiveness == null)
                    {
                        return;
                    }
                    // The row index comes from the TextBox's Tag. A TextBox whose Tag is not a row
                    // is ignored.
                    var p = _observedModifiableSaleProducts.IndexOf(effectiveness);
                    var pList = ControlHelper.GetChildObjects<TextBox>(ModifyProductListBox.ItemContainerGenerator.ContainerFromItem(ModifyProductListBox.Items[p]), "");
                    if (pList[0] == textBox)
                    {
                        if (pList[1].IsVisible)
                        {
                            pList[1].Focus();
                        }
                        else if (pList[2].IsVisible)
                        {
                            pList[2].Focus();
                        }
                        else
                        {
                            pList[3].Focus();
                        }
                        return;
                    }
                    if (pList[1] == textBox || pList[2] == textBox)
                    {
                        pList[3].Focus();
                        return;
                    }
                    // If none of 5, 7 or 9 is visible, control falls through to the next-row move.
                    // So do TextBoxes 4 and 10, which have no forward target.
                    if (pList[3] == textBox)
                    {
                        if (pList[5].IsVisible)
                        {
                            pList[5].Focus();
                            return;
                        }
                        if (pList[7].IsVisible)
                        {
                            pList[7].Focus();
                            return;
                        }
                        if (pList[9].IsVisible)
                        {
                            pList[9].Focus();
                            return;
                        }
                    }
                    if (pList[5] == textBox)
                    {
                        pList[6].Focus();
                        return;
                    }
                    if (pList[6] == textBox)
                    {
                        if (pList[7].IsVisible)
                        {
                            pList[7].Focus();
                            return;
                        }
                        if (pList[9].IsVisible)
                        {
                            pList[9].Focus();
                            return;
                        }
                    }
                    if (pList[7] == textBox)
                    {
                        pList[8].Focus();
                        return;
                    }
                    if (pList[8] == textBox)
                    {
                        if (pList[9].IsVisible)
                        {
                            pList[9].Focus();
                            return;
                        }
                    }
                    if (pList[9] == textBox)
                    {
                        pList[10].Focus();
                        return;
                    }
                    // Moving past the last row wraps to row 0. The new row is focused at TextBox 4
                    // for Sz rows, 0 for IsTy rows, or the first visible of 0, 1 and 2.
                    if (p != _observedModifiableSaleProducts.Count - 1)
                    {
                        p++;
                    }
                    else
                    {
                        p = 0;
                    }
                    var pList1 = ControlHelper.GetChildObjects<TextBox>(ModifyProductListBox.ItemContainerGenerator.ContainerFromItem(ModifyProductListBox.Items[p]), "");
                    if (_observedModifiableSaleProducts[p].SaleProduct.IsSz)
                    {
                        pList1[4].Focus();
                        return;
                    }
                    if (_observedModifiableSaleProducts[p].SaleProduct.IsTy)
                    {
                        pList1[0].Focus();
                        return;
                    }
                    if (pList1[0].IsVisible)
                    {
                        pList1[0].Focus();
                    }
                    else if (pList1[1].IsVisible)
                    {
                        pList1[1].Focus();
                    }
                    else if (pList1[2].IsVisible)
                    {
                        pList1[2].Focus();
                    }
                }
                else if (Keyboard.IsKeyDown(Key.Up)) //向上按键
                {
                    // In the upper TextBoxes (0 to 4), pp records the column and focus moves to
                    // the previous row. TextBox 4 is treated like 3. TextBoxes 5 to 10 move upward
                    // inside the same row and return.
                    e.Handled = true;
                    var effectiveness = textBox.Tag as ModifiableSaleProduct;
                    if (effectiveness == null)
                    {
                        return;
                    }
                    var p = _observedModifiableSaleProducts.IndexOf(effectiveness);
                    var pList = ControlHelper.GetChildObjects<TextBox>(ModifyProductListBox.ItemContainerGenerator.ContainerFromItem(ModifyProductListBox.Items[p]), "");
                    var pp = 0;
                    if (pList[0] == textBox)
                    {
                        pp = 0;
                    }
                    else if (pList[1] == textBox)
                    {
                        pp = 1;
                    }
                    else if (pList[2] == textBox)
                    {
                        pp = 2;
                    }
                    else if (pList[3] == textBox)
                    {
                        pp = 3;
                    }
                    else if (pList[4] == textBox)
                    {
                        pp = 3;
                    }
                    else
                    {
                        if (pList[5] == textBox)
                        {
                            pList[0].Focus();
                            return;
                        }
                        if (pList[6] == textBox)
                        {
                            pList[3].Focus();
                            return;
                        }
                        if (pList[7] == textBox)
                        {
                            if (pList[5].IsVisible)
                            {
                                pList[5].Focus();
                                return;
                            }
                            pList[0].Focus();
                            return;
                        }
                        if (pList[8] == textBox)
                        {
                            if (pList[6].IsVisible)
                            {
                                pList[6].Focus();
                                return;
                            }
                            pList[3].Focus();
                            return;
                        }
                        if (pList[9] == textBox)
                        {
                            if (pList[7].IsVisible)
                            {
                                pList[7].Focus();
                                return;
                            }
                            if (pList[5].IsVisible)
                            {
                                pList[5].Focus();
                                return;
                            }
                            pList[0].Focus();
                            return;
                        }
                        if (pList[10] == textBox)
                        {
                            if (pList[8].IsVisible)
                            {
                                pList[8].Focus();
                                return;
                            }
                            if (pList[6].IsVisible)
                            {
                                pList[6].Focus();
                                return;
                            }
                            pList[3].Focus();
                            return;
                        }
                    }
                    // A single row has nowhere to go. Otherwise, moving up from row 0 wraps to the
                    // last row.
                    if (_observedModifiableSaleProducts.Count == 1)
                        return;
                    if (p == 0)
                    {
                        p = _observedModifiableSaleProducts.Count - 1;
                    }
                    else
                    {
                        p--;
                    }
                    var pList1 = ControlHelper.GetChildObjects<TextBox>(ModifyProductListBox.ItemContainerGenerator.ContainerFromItem(ModifyProductListBox.Items[p]), "");
                    if (_observedModifiableSaleProducts[p].SaleProduct.IsSz)
                    {
                        pList1[4].Focus();
                        return;
                    }
                    if (_observedModifiableSaleProducts[p].SaleProduct.IsTy)
                    {
                        pList1[0].Focus();
                        return;
                    }
                    // Landing from above targets the lowest visible TextBox in the same column. pp
                    // 0 tries 9, 7, 5, 0, 2; pp 1 or 2 tries 8, 6, 2, 1, 3; pp 3 tries 10, 8, 6,
                    // 3.
                    if (pp == 0)
                    {
                        if (pList1[9].IsVisible)
                        {
                            pList1[9].Focus();
                        }
                        else if (pList1[7].IsVisible)
                        {
                            pList1[7].Focus();
                        }
                        else if (pList1[5].IsVisible)
                        {
                            pList1[5].Focus();
                        }
                        else if (pList1[0].IsVisible)
                        {
                            pList1[0].Focus();
                        }
                        else if (pList1[2].IsVisible)
                        {
                            pList1[2].Focus();
                        }
                    }
                    else if (pp == 1 || pp == 2)
                    {
                        if (pList1[8].IsVisible)
                        {
                            pList1[8].Focus();
                        }
                        else if (pList1[6].IsVisible)
                        {
                            pList1[6].Focus();
                        }
                        else if (pList1[2].IsVisible)
                        {
                            pList1[2].Focus();
                        }
                        else if (pList1[1].IsVisible)
                        {
                            pList1[1].Focus();
                        }
                        else
                        {
                            pList1[3].Focus();
                        }
                    }
                    else if (pp == 3)
                    {
                        if (pList1[10].IsVisible)
                        {
                            pList1[10].Focus();
                        }
                        else if (pList1[8].IsVisible)
                        {
                            pList1[8].Focus();
                        }
                        else if (pList1[6].IsVisible)
                        {
                            pList1[6].Focus();
                        }
                        else if (pList1[3].IsVisible)
                        {
                            pList1[3].Focus();
                        }
                    }
                }
                else if (Keyboard.IsKeyDown(Key.Down)) //向下按键
                {
                    // Moving down first tries the TextBox below in the same row. When none is
                    // visible, pp records the column and focus moves to the next row, wrapping
                    // from the last row to row 0.
                    e.Handled = true;
                    var effectiveness = textBox.Tag as ModifiableSaleProduct;
                    if (effectiveness != null)
                    {
                        var p = _observedModifiableSaleProducts.IndexOf(effectiveness);
                        var pList = ControlHelper.GetChildObjects<TextBox>(ModifyProductListBox.ItemContainerGenerator.ContainerFromItem(ModifyProductListBox.Items[p]), "");
                        var pp = 0;
                        if (pList[0] == textBox)
                        {
                            if (pList[5].IsVisible)
                            {
                                pList[5].Focus();
                                return;
                            }
                            if (pList[7].IsVisible)
                            {
                                pList[7].Focus();
                                return;
                            }
                            if (pList[9].IsVisible)
                            {
                                pList[9].Focus();
                                return;
                            }
                            pp = 0;
                        }
                        else if (pList[1] == textBox || pList[2] == textBox)
                        {
                            if (pList[6].IsVisible)
                            {
                                pList[6].Focus();
                                return;
                            }
                            if (pList[8].IsVisible)
                            {
                                pList[8].Focus();
                                return;
                            }
                            if (pList[10].IsVisible)
                            {
                                pList[10].Focus();
                                return;
                            }
                            pp = pList[1] == textBox ? 1 : 2;
                        }
                        else if (pList[3] == textBox)
                        {
                            if (pList[6].IsVisible)
                            {
                                pList[6].Focus();
                                return;
                            }
                            if (pList[8].IsVisible)
                            {
                                pList[8].Focus();
                                return;
                            }
                            if (pList[10].IsVisible)
                            {
                                pList[10].Focus();
                                return;
                            }
                            pp = 3;
                        }
                        else if (pList[4] == textBox)
                        {
                            pp = 4;
                        }
                        else if (pList[5] == textBox)
                        {
                            if (pList[7].IsVisible)
                            {
                                pList[7].Focus();
                                return;
                            }
                            if (pList[9].IsVisible)
                            {
                                pList[9].Focus();
                                return;
                            }
                            pp = 5;
                        }
                        else if (pList[6] == textBox)
                        {
                            if (pList[8].IsVisible)
                            {
                                pList[8].Focus();
                                return;
                            }
                            if (pList[10].IsVisible)
                            {
                                pList[10].Focus();
                                return;
                            }
                            pp = 6;
                        }
                        else if (pList[7] == textBox)
                        {
                            if (pList[9].IsVisible)
                            {
                                pList[9].Focus();
                                return;
                            }
                            pp = 7;
                        }
                        else if (pList[8] == textBox)
                        {
                            if (pList[10].IsVisible)
                            {
                                pList[10].Focus();
                                return;
                            }
                            pp = 8;
                        }
                        else if (pList[9] == textBox)
                        {
                            pp = 9;
                        }
                        else if (pList[10] == textBox)
                        {
                            pp = 10;
                        }
                        if (_observedModifiableSaleProducts.Count == 1)
                            return;
                        if (p == _observedModifiableSaleProducts.Count - 1)
                        {
                            p = 0;
                        }
                        else
                        {
                            p++;
                        }
                        var pList1 = ControlHelper.GetChildObjects<TextBox>(ModifyProductListBox.ItemContainerGenerator.ContainerFromItem(ModifyProductListBox.Items[p]), "");
                        if (_observedModifiableSaleProducts[p].SaleProduct.IsSz)
                        {
                            pList1[4].Focus();
                            return;
                        }
                        // On an IsTy row, left-column positions (0, 1, 2, 5, 7, 9) land on TextBox
                        // 0 and the others on TextBox 3.
                        if (_observedModifiableSaleProducts[p].SaleProduct.IsTy)
                        {
                            if (pp == 0 || pp == 1 || pp == 2 || pp == 5 || pp == 7 || pp == 9)
                            {
                                pList1[0].Focus();
                            }
                            else
                            {
                                pList1[3].Focus();
                            }
                            return;
                        }
                        // On a product row, left columns land on the first visible of 0, 1 and 2.
                        // Middle columns (1, 2, 6) try 1, 2, then 0, and right columns (3, 4, 8,
                        // 10) land on 3.
                        if (pp == 0 || pp == 5 || pp == 7 || pp == 9)
                        {
                            if (pList1[0].IsVisible)
                            {
                                pList1[0].Focus();
                                return;
                            }
                            if (pList1[1].IsVisible)
                            {
                                pList1[1].Focus();
                                return;
                            }
                            if (pList1[2].IsVisible)
                            {
                                pList1[2].Focus();
                                return;
                            }
                        }
                        else if (pp == 6 || pp == 1 || pp == 2)
                        {
                            if (pList1[1].IsVisible)
                            {
                                pList1[1].Focus();
                                return;
                            }
                            if (pList1[2].IsVisible)
                            {
                                pList1[2].Focus();
                                return;
                            }
                            if (pList1[0].IsVisible)
                            {
                                pList1[0].Focus();
                                return;
                            }
                        }
                        else if (pp == 3 || pp == 8 || pp == 10 || pp == 4)
                        {
                            pList1[3].Focus();
                            return;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                App.log.Error(ex.Message);
                App.log.Error(ex.StackTrace);
            }
        }

        /// <summary>
        /// Adds an Sz type as a new editable row unless its id is already in _vipSzItemMap.
        /// RealMoney starts at the type's DefaultMoney only when DefaultFlag is 1 and that money is
        /// non-zero, and SaleMoney starts null. The row is added before the map entry and the
        /// totals are then recomputed.
        /// </summary>
        public void DealSzType(WrapperSzType wrapperSzType)
        {
            if (_vipSzItemMap.ContainsKey(wrapperSzType.SzType.Id)) return;
            var vipSzItem = new VipSzItem()
            {
                SzTypeId = wrapperSzType.SzType.Id,
                SzTypeName = wrapperSzType.SzType.SzTypeName,
            };
            _observedModifiableSaleProducts.Add(new ModifiableSaleProduct(new SaleProduct()
            {
                IsProduct = false,
                IsSz = true,
                ProductId = vipSzItem.SzTypeId,
                ProductName = vipSzItem.SzTypeName,
                SaleMoney = null,
                RealMoney = wrapperSzType.SzType.DefaultFlag == 1 && wrapperSzType.SzType.DefaultMoney != 0 ? wrapperSzType.SzType.DefaultMoney : null,
            }, true));
            _vipSzItemMap.Add(vipSzItem.SzTypeId, vipSzItem);
            ResetModifyTotalInfo();
        }

        private void ButtonZC_OnClick(object sender, RoutedEventArgs e)
        {
            // The type picker is shown non-modally and receives this page. DealSzType is the
            // page's public method for adding a chosen type.
            var vipSzTypeWindow = new VipSzTypeWindow(_ownerWindow);
            vipSzTypeWindow.InitSaleOrderPage(this);
            vipSzTypeWindow.Show();
        }

        /// <summary>
        /// An Sz row passes only with a non-blank, positive TotalMoney. On failure it shows msg1 or
        /// msg2, focuses TextBox 4 of row i, and returns false so the caller aborts. A failure to
        /// focus is only logged.
        /// </summary>
        private bool CheckZc(ModifiableSaleProduct modifiableSaleProduct, int i, string msg1, string msg2)
        {
            if (string.IsNullOrWhiteSpace(modifiableSaleProduct.TotalMoneyAsString))
            {
                new MessageWindow(msg1, false, false, _ownerWindow, MessageType.Info).ShowDialog(false, true, 0);
                try
                {
                    var inputTextBoxes = ControlHelper.GetChildObjects<TextBox>(ModifyProductListBox.ItemContainerGenerator.ContainerFromItem(ModifyProductListBox.Items[i]), "");
                    inputTextBoxes[4].Focus();
                }
                catch (Exception ex)
                {
                    App.log.Error(ex.StackTrace);
                    App.log.Error(ex.Message);
                }
                return false;
            }
            if (modifiableSaleProduct.TotalMoney <= 0)
            {
                new MessageWindow(msg2, false, false, _ownerWindow, MessageType.Info).ShowDialog(false, true, 0);
                try
                {
                    var inputTextBoxes = ControlHelper.GetChildObjects<TextBox>(ModifyProductListBox.ItemContainerGenerator.ContainerFromItem(ModifyProductListBox.Items[i]), "");
                    inputTextBoxes[4].Focus();
                }
                catch (Exception ex)
                {
                    App.log.Error(ex.StackTrace);
                    App.log.Error(ex.Message);
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Uses the same pattern on the count. It fails for a blank or non-positive ProductCount
        /// and focuses TextBox 0 of row i.
        /// </summary>
        private bool CheckProductCount(ModifiableSaleProduct modifiableSaleProduct, int i, string msg1, string msg2)
        {
            if (string.IsNullOrWhiteSpace(modifiableSaleProduct.ProductCountAsString))
            {
                new MessageWindow(msg1, false, false, _ownerWindow, MessageType.Info).ShowDialog(false, true, 0);
                try
                {
                    var inputTextBoxes = ControlHelper.GetChildObjects<TextBox>(ModifyProductListBox.ItemContainerGenerator.ContainerFromItem(ModifyProductListBox.Items[i]), "");
                    inputTextBoxes[0].Focus();
                }
                catch (Exception ex)
                {
                    App.log.Error(ex.StackTrace);
                    App.log.Error(ex.Message);
                }
                return false;
            }
            if (modifiableSaleProduct.ProductCount <= 0)
            {
                new MessageWindow(msg2, false, false, _ownerWindow, MessageType.Info).ShowDialog(false, true, 0);
                try
                {
                    var inputTextBoxes = ControlHelper.GetChildObjects<TextBox>(ModifyProductListBox.ItemContainerGenerator.ContainerFromItem(ModifyProductListBox.Items[i]), "");
                    inputTextBoxes[0].Focus();
                }
                catch (Exception ex)
                {
                    App.log.Error(ex.StackTrace);
                    App.log.Error(ex.Message);
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// The caller picks the TextBox to focus, 1 or 2, according to the row's PeelFlag. The
        /// weight must be filled in and greater than zero.
        /// </summary>
        private bool CheckProductWeight(ModifiableSaleProduct modifiableSaleProduct, int i, int textBoxIndex)
        {
            if (string.IsNullOrWhiteSpace(modifiableSaleProduct.ProductWeightAsString))
            {
                new MessageWindow("请填写过称重量！", false, false, _ownerWindow, MessageType.Info).ShowDialog(false, true, 0);
                try
                {
                    var inputTextBoxes = ControlHelper.GetChildObjects<TextBox>(ModifyProductListBox.ItemContainerGenerator.ContainerFromItem(ModifyProductListBox.Items[i]), "");
                    inputTextBoxes[textBoxIndex].Focus();
                }
                catch (Exception ex)
                {
                    App.log.Error(ex.StackTrace);
                    App.log.Error(ex.Message);
                }
                return false;
            }
            if (modifiableSaleProduct.ProductWeight <= 0)
            {
                new MessageWindow("商品过称重量不能为0！", false, false, _ownerWindow, MessageType.Info).ShowDialog(false, true, 0);
                try
                {
                    var inputTextBoxes = ControlHelper.GetChildObjects<TextBox>(ModifyProductListBox.ItemContainerGenerator.ContainerFromItem(ModifyProductListBox.Items[i]), "");
                    inputTextBoxes[textBoxIndex].Focus();
                }
                catch (Exception ex)
                {
                    App.log.Error(ex.StackTrace);
                    App.log.Error(ex.Message);
                }
                return false;
            }
            return true;
        }

		/// <summary>
		/// Edits to the Sz money also refresh the totals, including the Sz and grand-total texts.
		/// </summary>
		private void ZcMoney_TextChanged(object sender, TextChangedEventArgs e)
		{
			ResetModifyTotalInfo();
		}
    }
}
