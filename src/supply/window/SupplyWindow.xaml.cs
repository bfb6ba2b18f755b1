/*
 * Collects one incoming batch of goods: a supplier, a car number or custom batch, and product rows
 * ticked in a separate picker window, then posts it as a Supply and records the result locally.
 * The picker feeds rows through its ProductSelect event into AddOrRemoveRow, and its close event
 * decides whether it is kept hidden for reuse. Every row change calls ResetTotal, which writes the
 * count, weight and money totals into the SupplyInfo bound as DataContext. Submit_Click runs
 * CheckInput and, for a non-Hz supplier, first reveals PayPanel; the next press calls DoSubmit,
 * which builds the request, posts it off the UI thread, saves and prints the result, then calls
 * Reset.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ValriRa.app;
using ValriRa.common;
using ValriRa.common.byenum;
using ValriRa.common.utils;
using ValriRa.confirm.window;
using ValriRa.print.model;
using ValriRa.print.utils;
using ValriRa.sale.window;
using ValriRa.supply.model;
using ValriRa.supply.service;
using ValriRa.system.model;

namespace ValriRa.supply.window
{
    /// <summary>
    /// 商品上架: goods received from a consignor (货主, DXJH, sent at once) or bought from a
    /// supplier (供商, JH, then paid: discount and way of paying). POST /tenant/supplies; the new
    /// batch and its products are kept locally for the sale screen.
    /// </summary>
    public partial class SupplyWindow : Window
    {
        /// <summary>
        /// Shared by the bindings and the code: holds the form fields, the supplier type, the
        /// car-number mode and the three totals ResetTotal computes.
        /// </summary>
        private readonly SupplyInfo _supplyInfo = new SupplyInfo();
        /// <summary>
        /// Rows in display order; each row's SelectedIndex is its 1-based position and is
        /// renumbered on removal.
        /// </summary>
        private readonly ObservableCollection<WrapperProductTemplate> _observedRows = new ObservableCollection<WrapperProductTemplate>();
        /// <summary>
        /// Non-null only while a picker is hidden and waiting to be shown again; null means the
        /// next ChooseProduct_Click builds a new one.
        /// </summary>
        private SupplyProductWindow _supplyProductWindow;
        /// <summary>
        /// Set during a post so a second submit that arrives while the request is awaited returns
        /// early.
        /// </summary>
        private volatile bool _isOnSubmit;

        public SupplyWindow(Window owner)
        {
            InitializeComponent();
            Owner = owner;
            DataContext = _supplyInfo;
            ProductListView.ItemsSource = _observedRows;
            // XJ comes first in the list and is preselected by index 0.
            PayModeComboBox.ItemsSource = new List<PayModeEnum> { PayModeEnum.XJ, PayModeEnum.WZF, PayModeEnum.ZFB, PayModeEnum.YLK, PayModeEnum.SZ };
            PayModeComboBox.SelectedIndex = 0;
            var province = SystemParam.Get("default_province");
            // A blank or missing parameter falls back to the built-in province and letter
            // defaults.
            ProvinceComboBox.SelectedValue = string.IsNullOrWhiteSpace(province) ? "鲁" : province;
            var letter = SystemParam.Get("car_no_first_letter");
            LetterComboBox.SelectedValue = string.IsNullOrWhiteSpace(letter) ? "A" : letter;
            // The last choices (sj_type, car_no_type) are kept by SupplyInfo.
            if (SystemParam.Get("sj_type") == "1") HzRadioButton.IsChecked = true; else GsRadioButton.IsChecked = true;
            // Any value other than "2" selects the car-number mode, and any sj_type other than "1"
            // selects Gs.
            if (SystemParam.Get("car_no_type") == "2") CustomRadioButton.IsChecked = true; else CarNoRadioButton.IsChecked = true;
        }

        private void SjType_OnChecked(object sender, RoutedEventArgs e)
        {
            _supplyInfo.SjTypeCode = HzRadioButton.IsChecked == true ? SupplierRoleEnum.Hz.Code : SupplierRoleEnum.Gs.Code;
            // A null result from SelectAll is treated as an empty list; a supplier is kept when
            // DelFlag is null or 0 and EnableFlag is null or 1, so a record with both flags null
            // is listed.
            SupplierComboBox.ItemsSource = (SupplierService.SelectAll(_supplyInfo.SjTypeCode) ?? new List<Supplier>())
                .Where(s => s.DelFlag.GetValueOrDefault() == 0 && s.EnableFlag.GetValueOrDefault(1) == 1).ToList();
            // Clears the selection so a supplier of the previous type cannot be submitted under
            // the new type.
            SupplierComboBox.SelectedIndex = -1;
            // The supplier type decides whether a pay step exists, so the pay panel is collapsed
            // and the button text refreshed.
            Back_Click(null, null);
        }

        private void CarNoType_OnChecked(object sender, RoutedEventArgs e)
        {
            // 2 means a custom batch and 1 a car number; CheckInput and DoSubmit branch on this
            // code.
            _supplyInfo.CarNoTypeCode = CustomRadioButton.IsChecked == true ? 2 : 1;
        }

        private void ChooseProduct_Click(object sender, RoutedEventArgs e)
        {
            // Reusing the hidden picker keeps its ticks in step with the rows already listed.
            if (_supplyProductWindow != null)
            {
                _supplyProductWindow.DoShow();
                return;
            }
            var window = new SupplyProductWindow(this);
            window.ProductSelect += AddOrRemoveRow;
            window.SupplyProductWindowClose += CloseProductWindow;
            window.ShowDialog();
        }

        private void AddOrRemoveRow(WrapperProductTemplate wrapper)
        {
            if (wrapper.Selected)
            {
                // A wrapper already listed is not added twice.
                if (_observedRows.Contains(wrapper)) return;
                // Numbers the new row after the existing ones: with two rows listed it gets 3.
                wrapper.SelectedIndex = _observedRows.Count + 1;
                _observedRows.Add(wrapper);
            }
            else
            {
                // An unticked product leaves the list through the same path as the row's remove
                // button, which also renumbers.
                RemoveRow(wrapper);
            }
            ResetTotal();
        }

        /// <summary>
        /// The picker is hidden and kept while rows exist, so its ticks stay; with none it closes.
        /// </summary>
        private void CloseProductWindow(SupplyProductWindow window)
        {
            if (_observedRows.Count > 0)
            {
                // Remembered so ChooseProduct_Click shows this same window again instead of
                // building a new one.
                _supplyProductWindow = window;
                window.DoHide();
            }
            else
            {
                window.DoClose();
                // Forgotten so the next ChooseProduct_Click creates a fresh picker.
                _supplyProductWindow = null;
            }
        }

        private void RemoveRow(WrapperProductTemplate wrapper)
        {
            _observedRows.Remove(wrapper);
            // Clears Selected on the wrapper so it matches its removal from the list.
            wrapper.Selected = false;
            var i = 1;
            // Renumbers from 1: removing row 2 of three makes the former row 3 become row 2.
            foreach (var row in _observedRows) row.SelectedIndex = i++;
        }

        private void RemoveRow_Click(object sender, RoutedEventArgs e)
        {
            // The button's Tag holds the row wrapper it belongs to.
            RemoveRow((WrapperProductTemplate)((FrameworkElement)sender).Tag);
            ResetTotal();
        }

        /// <summary>
        /// A row's count, weight, price or supply mode changed: its money is recomputed, the totals follow.
        /// </summary>
        private void Row_TextChanged(object sender, RoutedEventArgs e)
        {
            ResetTotal();
        }

        private void ResetTotal()
        {
            // Count sums only package-mode rows and weight only weight-mode rows, so a row adds to
            // exactly the total its mode selects.
            _supplyInfo.TotalSupplyCount = _observedRows.Where(r => r.IsPackageMode).Sum(r => r.SupplyCount);
            _supplyInfo.TotalSupplyWeight = _observedRows.Where(r => r.IsWeightMode).Sum(r => r.SupplyWeight);
            // Money sums every row and rounds to two places after each addition: rows of 10.004
            // and 5.003 give 10.00, then 15.003 rounds to 15.00.
            _supplyInfo.TotalSupplyMoney = _observedRows.Aggregate(0m, (sum, r) => MathCalculateUtil.Round(sum + r.SupplyMoney, 2));
        }

        private void Back_Click(object sender, RoutedEventArgs e)
        {
            PayPanel.Visibility = Visibility.Collapsed;
            // The button text comes from SupplyInfo, which depends on the supplier type.
            SubmitButton.Content = _supplyInfo.SubmitButtonText;
        }

        /// <summary>
        /// Returns the first failing message or null when all checks pass; the order of checks
        /// decides which message the user sees.
        /// </summary>
        private string CheckInput(Supplier supplier)
        {
            if (supplier == null) return "请" + _supplyInfo.SupplierNameWithCode + "！";
            if (_observedRows.Count == 0) return "请添加商品！";
            // In car-number mode the number is optional and is validated only when filled in.
            if (_supplyInfo.CarNoTypeCode == 1 && !string.IsNullOrWhiteSpace(_supplyInfo.CarNo) && !InputCheck.NameCheck(_supplyInfo.CarNo))
                return "车号只能为汉字，字母和数字！";
            // In custom-batch mode the batch text is required and must also pass NameCheck.
            if (_supplyInfo.CarNoTypeCode == 2 && string.IsNullOrWhiteSpace(_supplyInfo.CustomBatch))
                return "请填写自定义批次！";
            if (_supplyInfo.CarNoTypeCode == 2 && !InputCheck.NameCheck(_supplyInfo.CustomBatch))
                return "批次号只能为汉字，字母和数字！";
            foreach (var row in _observedRows)
            {
                // Each row needs a mode, a non-zero count or weight for that mode, and a non-blank
                // price text.
                if (!row.IsPackageMode && !row.IsWeightMode) return "请选择商品[" + row.ProductTemplate.ProductName + "]的上架方式！";
                if (row.IsPackageMode && row.SupplyCount == 0) return "请填写商品上架件数！";
                if (row.IsWeightMode && row.SupplyWeight == 0) return "请填写商品上架重量！";
                if (string.IsNullOrWhiteSpace(row.ProductPriceAsString)) return "请填写商品进货单价！";
            }
            // The total is capped by Constants.MaxPayMoney, and the message asks the user to split
            // the batch.
            if (_supplyInfo.TotalSupplyMoney > Constants.MaxPayMoney) return "总金额过大  请分步操作！";
            return null;
        }

        private void Submit_Click(object sender, RoutedEventArgs e)
        {
            // The permission check comes before any validation.
            if (!PermissionEnum.Check(PermissionEnum.Supply, this, true)) return;
            // Recomputed first so validation and the posted totals match the latest row edits.
            ResetTotal();
            var supplier = SupplierComboBox.SelectedItem as Supplier;
            var message = CheckInput(supplier);
            if (message != null)
            {
                new MessageWindow(message, false, false, this, MessageType.Info).ShowDialog();
                return;
            }
            // A supplier's purchase is paid in a second step (下一步).
            if (!_supplyInfo.IsHzSj && PayPanel.Visibility != Visibility.Visible)
            {
                PayPanel.Visibility = Visibility.Visible;
                SubmitButton.Content = "确定";
                MlTextBox.Focus();
                return;
            }
            DoSubmit(supplier);
        }

        private async void DoSubmit(Supplier supplier)
        {
            var mlText = InputCheck.MakeDecimalValue(MlTextBox.Text ?? "");
            // For Hz the amount is always 0; otherwise blank text also gives 0 and anything else
            // is converted.
            var mlMoney = _supplyInfo.IsHzSj || string.IsNullOrWhiteSpace(mlText) ? 0 : Convert.ToDecimal(mlText);
            // A non-null message from CheckMlMoney about the amount against the total stops the
            // submit before any request is made.
            var check = SupplyCashier.CheckMlMoney(_supplyInfo.TotalSupplyMoney, mlMoney);
            if (check != null)
            {
                new MessageWindow(check, false, false, this, MessageType.Info).ShowDialog();
                return;
            }
            // The guard is checked and set on the UI thread before the first await, so a repeated
            // click during the post returns here.
            if (_isOnSubmit) return;
            _isOnSubmit = true;
            try
            {
                // CarNo takes the trimmed custom batch in mode 2; in mode 1 a blank number gives
                // null, otherwise province, letter, a space and the trimmed number, e.g. 鲁 + A + "
                // " + 12345 gives "鲁A 12345". Each item sets only the count or the weight its mode
                // uses and leaves the other null.
                var supply = new Supply
                {
                    SupplierId = supplier.Id,
                    SupplierCode = supplier.SupplierCode,
                    SupplierName = supplier.SupplierName,
                    SupplierMobilePhone = supplier.MobilePhone,
                    SupplierRole = _supplyInfo.SjTypeCode,
                    DocumentType = _supplyInfo.IsHzSj ? "DXJH" : "JH",
                    CarMode = _supplyInfo.CarNoTypeCode,
                    CarNo = _supplyInfo.CarNoTypeCode == 2 ? _supplyInfo.CustomBatch.Trim()
                        : string.IsNullOrWhiteSpace(_supplyInfo.CarNo) ? null
                        : ProvinceComboBox.SelectedValue + (string)LetterComboBox.SelectedValue + " " + _supplyInfo.CarNo.Trim(),
                    Description = _supplyInfo.Description,
                    SupplyCount = _supplyInfo.TotalSupplyCount,
                    SupplyWeight = _supplyInfo.TotalSupplyWeight,
                    SupplyMoney = _supplyInfo.TotalSupplyMoney,
                    ItemList = _observedRows.Select(r => new SupplyItem
                    {
                        ProductTemplateId = r.ProductTemplate.Id,
                        ProductCode = r.ProductTemplate.ProductCode,
                        ProductName = r.ProductTemplate.ProductName,
                        ProductPackageName = r.ProductTemplate.ProductPackageName,
                        ProductSpec = r.ProductTemplate.ProductSpec,
                        SupplyMode = r.SupplyMode,
                        SupplyCount = r.IsPackageMode ? r.SupplyCount : (decimal?)null,
                        SupplyWeight = r.IsWeightMode ? r.SupplyWeight : (decimal?)null,
                        SupplyPrice = r.ProductPrice,
                        SupplyMoney = r.SupplyMoney
                    }).ToList()
                };
                // Hz submissions send no pay mode; otherwise the selected enum's code is sent.
                var payMode = _supplyInfo.IsHzSj ? null : ((PayModeEnum)PayModeComboBox.SelectedItem).Code;
                var postSupply = SupplyCashier.MakePostSupply(supply, mlMoney, payMode);
                LoadingWindow.Current.Show(this);
                var result = await Task.Run(() => ByHttpClient.Post<Supply>("/tenant/supplies", postSupply));
                // Hidden before any message is shown; the finally block hides it again if an
                // exception skips this line.
                LoadingWindow.Current.Hide();
                // Any code other than "1" is handed to HandleErrorMessage and the form is left as
                // it was.
                if (result.Code != "1")
                {
                    ByHttpClient.HandleErrorMessage(result, this);
                    return;
                }
                // Falls back to the local object when the response has no data; the lines and
                // supplier fields are then always taken from the local supply.
                var saved = result.Data ?? supply;
                saved.ItemList = supply.ItemList;
                saved.SupplierCode = supply.SupplierCode;
                saved.SupplierName = supply.SupplierName;
                saved.SupplierMobilePhone = supply.SupplierMobilePhone;
                // Starts background work and does not wait for it, so the success message can
                // appear before the local tables are updated.
                SaveBatchAndProducts(saved, supplier);
                try
                {
                    // A printing failure is only logged and does not stop the success message or
                    // the reset.
                    if (PrintUtils.HasEnablePrint() && PrintConfig.IsPrintItem("print_sj"))
                    {
                        // The balance comes from the response's Others map when it has the
                        // accountBalance key, otherwise it is queried by supplier id; only a JH
                        // supply prints it, others print 0.
                        var accountBalance = result.Others != null && result.Others.ContainsKey("accountBalance")
                            ? Convert.ToDecimal(result.Others["accountBalance"]) : SupplierService.SelectAccountBalance(supplier.Id);
                        PrintUtils.PrintSupply(saved, saved.IsJh ? accountBalance : 0, false);
                    }
                }
                catch (Exception exception)
                {
                    App.log.Error(exception.Message);
                    App.log.Error(exception.StackTrace);
                }
                new MessageWindow("上架成功！", false, false, this, MessageType.Success).ShowDialog();
                Reset();
            }
            finally
            {
                LoadingWindow.Current.Hide();
                _isOnSubmit = false;
            }
        }

        /// <summary>
        /// The new batch and the products the server made of the lines go into the local tables
        /// at once (the sync brings them too), and the sale screen drops the supplier's cached
        /// products.
        /// </summary>
        private static void SaveBatchAndProducts(Supply saved, Supplier supplier)
        {
            // Runs on a worker thread; any exception is logged and is not seen by the caller.
            Task.Run(() =>
            {
                try
                {
                    // With no products in the response, neither the batch nor any product is
                    // written.
                    if (saved.ProductList == null || saved.ProductList.Count == 0) return;
                    // The batch id and code are taken from the first product only.
                    var first = saved.ProductList[0];
                    SqliteHelper.Instance.InsertOrUpdate(new SupplyBatch
                    {
                        Id = first.SupplyBatchId, BatchCode = first.SupplyBatchCode, SupplyCode = saved.SupplyCode,
                        SupplierId = supplier.Id, SupplierName = supplier.SupplierName, SupplierRole = supplier.SupplierRole,
                        CarNo = saved.CarNo, CarMode = saved.CarMode, State = 1
                    });
                    // Products without an Id are skipped.
                    foreach (var product in saved.ProductList)
                        if (!string.IsNullOrWhiteSpace(product.Id))
                            SqliteHelper.Instance.InsertOrUpdate(product);
                    // Does nothing when no sale window is current.
                    SaleWindow.Current?.ReloadProductAndRender(supplier.Id);
                }
                catch (Exception exception)
                {
                    App.log.Error(exception.Message);
                    App.log.Error(exception.StackTrace);
                }
            });
        }

        private void Reset()
        {
            // Selected is cleared on every wrapper before the list is emptied, then any hidden
            // picker is closed and forgotten.
            foreach (var row in _observedRows) row.Selected = false;
            _observedRows.Clear();
            _supplyProductWindow?.DoClose();
            _supplyProductWindow = null;
            _supplyInfo.CarNo = "";
            _supplyInfo.CustomBatch = "";
            _supplyInfo.Description = "";
            MlTextBox.Text = "";
            // Collapses the pay panel so the next submit starts at the first step again.
            Back_Click(null, null);
            ResetTotal();
        }

        private void Help_Click(object sender, RoutedEventArgs e)
        {
            new SupplyHelpWindow(this).ShowDialog();
        }

        private void Window_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape) Close();
        }

        protected override void OnClosed(EventArgs e)
        {
            // A picker kept hidden is closed here as well, so it does not outlive this window.
            _supplyProductWindow?.DoClose();
            _supplyProductWindow = null;
            base.OnClosed(e);
            Owner?.Activate();
        }
    }
}
