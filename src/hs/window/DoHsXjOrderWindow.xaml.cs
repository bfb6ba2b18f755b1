/*
 * A dialog that settles one supply batch: it copies the batch's products and supplier charge items
 * into an `HsSummaryModel`, lets the user choose how the Dx fee is entered, checks the input,
 * posts a balance to `/tenant/supply-balances` and can print the result. The constructor fills the
 * model through `RenderHsData` before the window loads, and the Loaded handler then binds the
 * lists to the model's observable collections. `ShowDialog` puts a shade window between the
 * caller's owner and this dialog, and `DoClose` depends on that owner chain. The confirm button
 * validates and asks for a description, then `DoHs` posts; on success the local batch data is
 * deleted in the background and the owning list is reloaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ValriRa.app;
using ValriRa.common;
using ValriRa.common.byenum;
using ValriRa.common.cache;
using ValriRa.common.utils;
using ValriRa.confirm.window;
using ValriRa.customize;
using ValriRa.hs.model;
using ValriRa.main.window;
using ValriRa.print.model;
using ValriRa.print.utils;
using ValriRa.product.model;
using ValriRa.product.service;
using ValriRa.result;
using ValriRa.supply.model;
using ValriRa.supply.service;
using ValriRa.system.model;

namespace ValriRa.hs.window
{
    /// <summary>
    /// DoHsXjOrderWindow.xaml 的交互逻辑
    /// </summary>
    public partial class DoHsXjOrderWindow : Window
    {
        /// <summary>
        /// Keeps the caller's window because `ShowDialog` replaces `Owner` with the shade window;
        /// `DoHs` uses this field to reload the caller's list.
        /// </summary>
        private readonly Window _owner;
        private readonly Supplier _supplier;
        private readonly HsSummaryModel _hsSummaryModel = new HsSummaryModel();
        /// <summary>
        /// Set from the batch in `RenderHsData` and sent as the batch id on post and to the
        /// charge-item window.
        /// </summary>
        private string _selectedSupplyBatchId;
        private ShadeWindow _shadeWindow;

        /// <summary>
        /// Set while a post is in flight so a second confirm during the await returns at once
        /// instead of posting twice.
        /// </summary>
        private volatile bool _isOnHs = false;

        public DoHsXjOrderWindow(Window owner, SupplyBatch supplyBatch, Supplier supplier)
        {
            InitializeComponent();
            Owner = _owner = owner;
            _supplier = supplier;
            // Runs before `InitializeComponent`'s Loaded event fires, so the model already holds
            // products and charge items when the Loaded handler binds the lists.
            RenderHsData(supplyBatch);

            // Sizes the window from the screen and the `BasicWidth` resource: width is 65% of the
            // screen, and height leaves 5 units above and below; for example, a 1920-wide screen
            // gives width 1248 and left 336, which centres it horizontally.
            double bw = (double)System.Windows.Application.Current.Resources["BasicWidth"];
            Width = SystemParameters.PrimaryScreenWidth * 0.65;
            Height = SystemParameters.PrimaryScreenHeight - bw * 10;
            Top = bw * 5;
            Left = (SystemParameters.PrimaryScreenWidth - Width) / 2;
        }

        private void SupplyProductWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
            // The summary panel binds to the same model instance that `RenderHsData` already
            // filled.
            HsSummaryDockPanel.DataContext = _hsSummaryModel;

            HsTypeModeComboBox.ItemsSource = new List<HsTypeEnum>
            {
                HsTypeEnum.ProductUnit,
                HsTypeEnum.Batch
            };

            // Both product views share one collection, so a fee typed in the fill-in list shows in
            // the other list too.
            ProductListBox.ItemsSource = _hsSummaryModel.ObservedHsProducts;

            ProductFillInListView.ItemsSource = _hsSummaryModel.ObservedHsProducts;

            SupplierZcListView.ItemsSource = _hsSummaryModel.ObservedSupplierSzs;

            // Setting the selection raises `SelectionChanged`, which enables or disables the typed
            // total and recomputes `TotalDxMoney` for the mode loaded from settings.
            HsTypeModeComboBox.SelectedItem = (HsTypeEnum)_hsSummaryModel.HsTypeCode;
            PrintCheckBox.IsChecked = PrintConfig.IsPrintItem("print_hs");
        }

        /// <summary>
        /// The chosen mode decides where the fee total comes from: the per-product fees (Batch) or
        /// the one typed total (ProductUnit).
        /// </summary>
        private void HsTypeModeComboBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (HsTypeModeComboBox.SelectedItem == null) return;
            _hsSummaryModel.HsTypeCode = (int)(HsTypeEnum)HsTypeModeComboBox.SelectedItem;
            // The single total box is editable only when fees are not filled per product.
            DxMoneyTextBox.IsEnabled = !_hsSummaryModel.ShowProductForFillDx;
            if (_hsSummaryModel.ShowProductForFillDx)
                DxFee_OnTextChanged(null, null);
            else
                _hsSummaryModel.TotalDxMoney = string.IsNullOrWhiteSpace(_hsSummaryModel.TotalDxMoneyAsString) ? 0 : Convert.ToDecimal(_hsSummaryModel.TotalDxMoneyAsString);
        }

        private void PrintCheckBox_OnChecked(object sender, RoutedEventArgs e)
        {
            // Stores the print choice under `print_hs`, the same key the Loaded handler and `DoHs`
            // read, so the choice persists across openings.
            PrintConfig.Set("print_hs", "1");
        }

        private void PrintCheckBox_OnUnchecked(object sender, RoutedEventArgs e)
        {
            PrintConfig.Set("print_hs", "0");
        }

        private void Window_OnKeyDown(object sender, KeyEventArgs e)
        {
            // Reads the live keyboard state rather than `e.Key`, so Escape held down during any
            // key press closes the dialog.
            if (Keyboard.IsKeyDown(Key.Escape))
            {
                DoClose();
            }
        }

        private void HeaderGrid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Lets the user drag the window by its header.
            DragMove();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            DoClose();
        }

        /// <summary>
        /// Hides `Window.ShowDialog`, so this version runs only when called through a
        /// `DoHsXjOrderWindow` reference; it shows a non-modal shade over the caller's owner and
        /// makes the shade this dialog's owner.
        /// </summary>
        new public void ShowDialog()
        {
            _shadeWindow = new ShadeWindow { Owner = Owner };
            _shadeWindow.Show();
            Owner = _shadeWindow;
            base.ShowDialog();
        }

        private void DoClose()
        {
            // Assumes the dialog was opened through the `ShowDialog` above, so `Owner` is the
            // shade and `Owner.Owner` is the original window; that window is activated first, then
            // this dialog and the shade are closed.
            Owner.Owner.Activate();
            Close();
            Owner.Close();
        }

        /// <summary>
        /// Ignores its arguments and rebuilds the total from every product's `TotalDxFee`; for
        /// example, fees of 12.5 and 7.5 give 20. The selection handler also calls it with nulls.
        /// </summary>
        private void DxFee_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            decimal temp = 0;
            foreach (HsProduct hsProduct in _hsSummaryModel.ObservedHsProducts)
            {
                temp += hsProduct.TotalDxFee;
            }

            _hsSummaryModel.TotalDxMoney = temp;
        }

        private void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        { }

        /// <summary>
        /// Marks the event handled without setting `CanExecute`, which keeps its default of false,
        /// so the bound command stays disabled and the query does not route further.
        /// </summary>
        private void CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.Handled = true;
        }

        private void AddSz_OnClick(object sender, RoutedEventArgs e)
        {
            // Passes the live charge collection so the quick window edits the same list this
            // dialog posts.
            new HsSzQuickOptWindow(this, _selectedSupplyBatchId, _hsSummaryModel.ObservedSupplierSzs).ShowDialog();
        }

        /// <summary>
        /// `AddSz` and `RemoveSz` only adjust `TotalZcMoney`; the caller must also change the
        /// collection. Rounding to 2 places after each change keeps the running total at money
        /// precision.
        /// </summary>
        public void AddSz(HsSz hsSz)
        {
            _hsSummaryModel.TotalZcMoney = MathCalculateUtil.Round(_hsSummaryModel.TotalZcMoney + hsSz.Money, 2);
        }

        public void RemoveSz(HsSz hsSz)
        {
            _hsSummaryModel.TotalZcMoney = MathCalculateUtil.Round(_hsSummaryModel.TotalZcMoney - hsSz.Money, 2);
        }

        private void RenderHsData(SupplyBatch supplyBatch)
        {
            // A null charge list becomes an empty list on the passed batch itself, so the loop
            // below and later readers see an empty list.
            if (supplyBatch.SzList == null) supplyBatch.SzList = new List<SupplyBalanceSz>(0);

            decimal temp = 0;
            foreach (SupplyBalanceSz supplierSz in supplyBatch.SzList)
            {
                _hsSummaryModel.ObservedSupplierSzs.Add(new HsSz()
                {
                    SzTypeId = supplierSz.SzTypeId,
                    SzTypeName = supplierSz.SzTypeName,
                    SzId = supplierSz.Id,
                    PayModes = supplierSz.PayModes,
                    Money = supplierSz.PayMoney.GetValueOrDefault()
                });
                // A missing pay amount counts as 0, both in the item and in the starting charge
                // total.
                temp += supplierSz.PayMoney.GetValueOrDefault();
            }

            _hsSummaryModel.TotalZcMoney = temp;
            _selectedSupplyBatchId = supplyBatch.Id;

            decimal totalSaleMoney = 0;

            string hsType = SystemParam.Get("hs_type");
            // A blank `hs_type` setting defaults to code 1; a non-numeric value makes
            // `Convert.ToInt32` throw.
            _hsSummaryModel.HsTypeCode = string.IsNullOrWhiteSpace(hsType) ? 1 : Convert.ToInt32(hsType);

            bool mustBatch = false;
            foreach (Product product in supplyBatch.ProductList)
            {
                _hsSummaryModel.ObservedHsProducts.Add(new HsProduct(product)
                {
                    HsTypeCode = _hsSummaryModel.HsTypeCode
                });
                totalSaleMoney += product.SaleRealMoney.GetValueOrDefault();

                // Once one product forces the mode, the remaining products are only added and
                // summed.
                if (!mustBatch)
                {
                    // A product supplied by package with no sale count, or by weight with no sale
                    // weight, forces the mode; package is checked first, so weight is only looked
                    // at when the package flag is false or null.
                    if (product.IsSupplyByPackage.GetValueOrDefault())
                    {
                        if (product.SaleCount.GetValueOrDefault() == 0)
                        {
                            mustBatch = true;
                        }
                    }
                    else if (product.IsSupplyByWeight.GetValueOrDefault())
                    {
                        if (product.SaleWeight.GetValueOrDefault() == 0)
                        {
                            mustBatch = true;
                        }
                    }
                }
            }

            // When forced, the mode selector is disabled and the code is set to 1; otherwise the
            // user may switch modes.
            if (mustBatch)
            {
                _hsSummaryModel.HsTypeEnabled = false;
                if (_hsSummaryModel.HsTypeCode != 1)
                {
                    _hsSummaryModel.HsTypeCode = 1;
                }
            }
            else
            {
                _hsSummaryModel.HsTypeEnabled = true;
            }

            _hsSummaryModel.SupplierName = _supplier.SupplierName;
            _hsSummaryModel.SupplyBatchCode = supplyBatch.BatchCode;
            _hsSummaryModel.CarNo = supplyBatch.CarNo;
            _hsSummaryModel.CarMode = supplyBatch.CarMode.GetValueOrDefault();
            _hsSummaryModel.TotalSaleMoney = totalSaleMoney;
        }

        /// <summary>
        /// `async void` called from a click callback: exceptions inside the `try` are not caught
        /// here, but the `finally` still hides the loading window, reloads the list and clears the
        /// guard.
        /// </summary>
        private async void DoHs(string desc)
        {
            if (_isOnHs) return;
            _isOnHs = true;

            try
            {
                var postSupplyBalance = new PostSupplyBalance
                {
                    SupplyBatchId = _selectedSupplyBatchId
                };

                // ProductUnit sends one rounded fee total; any other mode sends one entry per
                // product instead and leaves `DxMoney` unset.
                if (_hsSummaryModel.HsTypeCode == (int)HsTypeEnum.ProductUnit)
                {
                    postSupplyBalance.DxMoney = MathCalculateUtil.Round(_hsSummaryModel.TotalDxMoney, 2);
                    postSupplyBalance.HsType = (int)_hsSummaryModel.HsTypeCode;
                    postSupplyBalance.HsMoney = MathCalculateUtil.Round(_hsSummaryModel.BalanceMoney, 2);
                }
                else
                {
                    postSupplyBalance.HsType = (int)_hsSummaryModel.HsTypeCode;
                    postSupplyBalance.ProductList = new List<PostSupplyBalanceProduct>(_hsSummaryModel.ObservedHsProducts.Count);
                    foreach (HsProduct hsProduct in _hsSummaryModel.ObservedHsProducts)
                    {
                        postSupplyBalance.ProductList.Add(new PostSupplyBalanceProduct
                        {
                            ProductId = hsProduct.Product.Id,
                            UnitDxFee = _hsSummaryModel.HsTypeCode == (int)HsTypeEnum.Batch ? Convert.ToDecimal(hsProduct.DxFee) : 0
                        });
                    }

                    postSupplyBalance.HsMoney = MathCalculateUtil.Round(_hsSummaryModel.BalanceMoney, 2);
                }

                // The charge list is sent only when there are items; otherwise `SzList` stays
                // unset on the request.
                if (_hsSummaryModel.ObservedSupplierSzs.Count > 0)
                {
                    postSupplyBalance.SzList = new List<PostSupplyBalanceSz>(_hsSummaryModel.ObservedSupplierSzs.Count);

                    foreach (HsSz hsSz in _hsSummaryModel.ObservedSupplierSzs)
                    {
                        postSupplyBalance.SzList.Add(new PostSupplyBalanceSz()
                        {
                            SzTypeId = hsSz.SzTypeId,
                            PayModes = hsSz.PayModes,
                            PayMoney = hsSz.Money
                        });
                    }
                }

                postSupplyBalance.DocumentType = DocumentTypeEnum.DXHS.Code;
                postSupplyBalance.Description = desc;

                LoadingWindow.Current.Show(this);
                // The HTTP post runs on a worker thread so the loading window stays responsive;
                // execution resumes on the UI thread afterwards.
                Result<SupplyBalance> postResult = await Task.Run(() =>
                    ByHttpClient.Post<SupplyBalance>("/tenant/supply-balances", postSupplyBalance, null, true));
                LoadingWindow.Current.Hide();

                // Code "1" means success; any other code goes to the shared error handler.
                if (postResult.Code == "1")
                {
                    // Printing sits in its own try so a print failure is only logged, and the
                    // success path still deletes local data and closes.
                    try
                    {
                        SupplyBalance supplyBalance = postResult.Data;
                        if (PrintUtils.HasEnablePrint() && PrintConfig.IsPrintItem("print_hs") && supplyBalance != null)
                        {
                            supplyBalance.DocumentType = "DXHS";
                            // The print copy takes its totals and product lines from this dialog's
                            // model rather than from the server response.
                            supplyBalance.SaleRealMoney = _hsSummaryModel.TotalSaleMoney;
                            supplyBalance.DxMoney = _hsSummaryModel.TotalDxMoney;
                            supplyBalance.SzMoney = _hsSummaryModel.TotalZcMoney;
                            supplyBalance.HsMoney = _hsSummaryModel.BalanceMoney;
                            supplyBalance.HsType = _hsSummaryModel.HsTypeCode;
                            supplyBalance.ProductList = new List<SupplyBalanceProduct>(_hsSummaryModel.ObservedHsProducts.Count);
                            foreach (HsProduct hsProduct in _hsSummaryModel.ObservedHsProducts)
                            {
                                supplyBalance.ProductList.Add(new SupplyBalanceProduct()
                                {
                                    ProductName = hsProduct.Product.ProductName,
                                    SaleCount = hsProduct.Product.SaleCount,
                                    SaleMoney = hsProduct.Product.SaleMoney,
                                    SaleWeight = hsProduct.Product.SaleWeight,
                                    SupplyCount = hsProduct.Product.SupplyCount,
                                    SupplyWeight = hsProduct.Product.SupplyWeight,
                                    SupplyMode = hsProduct.Product.SupplyMode,
                                    UnitDxFee = _hsSummaryModel.HsTypeCode == (int)HsTypeEnum.Batch ? Convert.ToDecimal(hsProduct.DxFee) : 0,
                                    SaleOrderCount = hsProduct.Product.SaleOrderCount,
                                    SaleRealMoney = hsProduct.Product.SaleRealMoney
                                });
                            }

                            if (_hsSummaryModel.ObservedSupplierSzs.Count > 0)
                            {
                                supplyBalance.SzList = new List<SupplyBalanceSz>(_hsSummaryModel.ObservedSupplierSzs.Count);
                                foreach (HsSz hsSz in _hsSummaryModel.ObservedSupplierSzs)
                                {
                                    supplyBalance.SzList.Add(new SupplyBalanceSz()
                                    {
                                        SzTypeName = hsSz.SzTypeName,
                                        PayMoney = hsSz.Money
                                    });
                                }
                            }

                            supplyBalance.SupplyBatchCode = _hsSummaryModel.SupplyBatchCode;
                            supplyBalance.SupplierName = _supplier.SupplierName;
                            supplyBalance.SupplierCode = _supplier.SupplierCode;
                            supplyBalance.EmployeeName = TenantInfoCache.Employee.EmployeeName;
                            supplyBalance.EmployeeCode = TenantInfoCache.Employee.EmployeeCode;
                            supplyBalance.CarNo = _hsSummaryModel.CarNo;
                            supplyBalance.CarMode = _hsSummaryModel.CarMode;
                            supplyBalance.Description = desc;
                            // Reads the account balance from the response's `Others` map under
                            // `accountBalance` and passes it to the printer.
                            PrintUtils.PrintSupplyBalance(supplyBalance, Convert.ToDecimal(postResult.Others["accountBalance"]), true);
                        }
                    }
                    catch (Exception ex)
                    {
                        App.log.Error(ex.Message);
                        App.log.Error(ex.StackTrace);
                    }

                    // The local batch and its products are deleted on a worker thread that is not
                    // awaited, so the success message shows without waiting for the deletes.
                    Task.Run(() =>
                    {
                        SupplyBatchService.DeleteById(postSupplyBalance.SupplyBatchId);
                        ProductService.DeleteBySupplyBatchId(postSupplyBalance.SupplyBatchId);
                    });
                    new MessageWindow("核算成功！", false, false, this, MessageType.Success).ShowDialog(false, true, 0);
                    // Closes both this dialog and its shade through `DoClose`; the `finally` below
                    // still runs afterwards.
                    Close_Click(null, null);
                }
                else if (postResult.Code == "sync_batch.000001")
                {
                    // For this code, a reported `state` other than 1 also removes the local batch
                    // data; a `state` that cannot be parsed is logged and the data is kept.
                    if (postResult.Others != null && postResult.Others.ContainsKey("state"))
                    {
                        object state = postResult.Others["state"];
                        try
                        {
                            int stateValue = Convert.ToInt32(Convert.ToString(state));
                            if (stateValue != 1)
                            {
                                Task.Run(() =>
                                {
                                    SupplyBatchService.DeleteById(postSupplyBalance.SupplyBatchId);
                                    ProductService.DeleteBySupplyBatchId(postSupplyBalance.SupplyBatchId);
                                });
                            }
                        }
                        catch (Exception ex)
                        {
                            App.log.Error(ex.Message);
                            App.log.Error(ex.StackTrace);
                        }
                    }

                    // The error is shown in both failure branches, after any local cleanup.
                    ByHttpClient.HandleErrorMessage<SupplyBalance>(postResult, this, false);
                }
                else
                {
                    ByHttpClient.HandleErrorMessage<SupplyBalance>(postResult, this, false);
                }
            }
            finally
            {
                LoadingWindow.Current.Hide();

                (_owner as XjOrderListWindow)?.Reload();
                _isOnHs = false;
            }
        }

        private void ConfirmButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Per-product mode requires a fee on every product; the first blank one gets a
            // message, and its row's first text box gets focus.
            if (_hsSummaryModel.ShowProductForFillDx)
            {
                // Counts rows in step with the loop so the matching list item and its container
                // can be found.
                int index = 0;
                foreach (HsProduct hsProduct in _hsSummaryModel.ObservedHsProducts)
                {
                    if (string.IsNullOrWhiteSpace(hsProduct.DxFee))
                    {
                        new MessageWindow("请填写代销费！", false, false, this).ShowDialog(false, true, 0);

                        List<TextBox> childObjects = ControlHelper.GetChildObjects<TextBox>(ProductFillInListView.ItemContainerGenerator.ContainerFromItem(ProductFillInListView.Items[index]), "");
                        childObjects[0].Focus();
                        return;
                    }
                    index++;
                }
            }
            else
            {
                // Single-total mode requires only the typed total.
                if (string.IsNullOrWhiteSpace(_hsSummaryModel.TotalDxMoneyAsString))
                {
                    new MessageWindow("请填写代销费！", false, false, this).ShowDialog(false, true, 0);
                    DxMoneyTextBox.Focus();
                    return;
                }
            }

            // A negative balance needs explicit consent: the flag is set only by the confirm
            // button's callback, and since `ShowDialog` blocks, the flag is read after the user
            // answers.
            if (_hsSummaryModel.BalanceMoney < 0)
            {
                bool isContinue = false;
                MessageWindow messageWindow = new MessageWindow("核算货款为负，是否继续核算？", true, false, this)
                {
                    ConfirmButtonText = "继续核算"
                };

                messageWindow.ConfirmButtonClick += () =>
                {
                    isContinue = true;
                };
                messageWindow.ShowDialog(false, true, 0);

                if (!isContinue) return;
            }

            ConfirmWithDescriptionWindow confirmWithDescriptionWindow = new ConfirmWithDescriptionWindow("确认代销核算", this);
            // The post starts only when the description window is submitted, and the entered text
            // becomes the balance description.
            confirmWithDescriptionWindow.SubmitButtonClick += desc =>
            {
                DoHs(desc);
            };
            confirmWithDescriptionWindow.ShowDialog();
        }

        /// <summary>
        /// 移除随供应商结算项目
        /// </summary>
        private void RemoveSz_Click(object sender, RoutedEventArgs e)
        {
            // Each remove button carries its charge item in `Tag`; removing it from the collection
            // and then subtracting its money keeps the total in step, so removing 50.00 from a
            // total of 150.00 leaves 100.00.
            ByButton byButton = (ByButton)sender;
            HsSz hsSz = (HsSz)byButton.Tag;
            if (hsSz == null) return;

            _hsSummaryModel.ObservedSupplierSzs.Remove(hsSz);
            RemoveSz(hsSz);
        }
    }
}
