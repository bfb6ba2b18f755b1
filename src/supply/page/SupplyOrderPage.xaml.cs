/*
 * Displays one supply document and lets the user void it, reprint it, or edit its product rows in
 * place. InitSupply loads a document into _selectedObservedSupply and the read-only item list. The
 * summary control's void, print and modify clicks all act on that document. Modify mode swaps the
 * layout to ModifyProductListBox, whose rows come from the document's items and from the product
 * picker window. Submitting sends IsJh documents to ModifySupplyCashierWindow as an in-memory
 * Supply, and sends other documents straight to a PUT request in DoModify; results flow back
 * through UpdateSupplyItem or the public UpdateSupply and are reported outward through the
 * IOrderPageOutInterface callbacks. Several handlers read _selectedObservedSupply without a null
 * check, so InitSupply must have run with a non-null document before modify mode is entered or
 * submitted.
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
using ValriRa.common.cache;
using ValriRa.common.interface1;
using ValriRa.common.utils;
using ValriRa.confirm.window;
using ValriRa.customize;
using ValriRa.product.model;
using ValriRa.product.service;
using ValriRa.print.model;
using ValriRa.print.utils;
using ValriRa.sale.window;
using ValriRa.supply.control;
using ValriRa.supply.model;
using ValriRa.supply.service;
using ValriRa.supply.window;

namespace ValriRa.supply.page
{
    public partial class SupplyOrderPage
    {
        /// <summary>
        /// Product picker kept alive after CloseProductSelectWindow hides it, so
        /// ButtonProduct_OnClick can reshow it with its selections intact. ResetModify closes it
        /// and sets this back to null.
        /// </summary>
        private XGSupplyProductWindow _xgSupplyProductWindow;

        /// <summary>
        /// Document currently on screen. InitSupply sets it. After a void, a direct modify or
        /// UpdateSupply, it is changed in place, so the summary control and the owner see the new
        /// values on the same instance.
        /// </summary>
        private model.Supply _selectedObservedSupply;

        /// <summary>
        /// Read-only rows of the shown document. Both GsProductListBox and HzProductListBox bind to
        /// this one collection; ResetNormalPanel decides which of the two is visible.
        /// </summary>
        private readonly ObservableCollection<SupplyItem> _observedSupplyItems = new ObservableCollection<SupplyItem>();
        /// <summary>
        /// Editable rows in modify mode, bound to ModifyProductListBox. Keyboard navigation, the
        /// validation focus logic and the SelectedIndex numbering all follow the order of this
        /// collection.
        /// </summary>
        private readonly ObservableCollection<WrapperProductTemplate> _observedWrapperProductTemplates = new ObservableCollection<WrapperProductTemplate>();
        /// <summary>
        /// Snapshot of the document's original items keyed by ProductTemplateId. It is filled when
        /// modify mode is entered, and SubmitModifyButton_OnClick compares each edited row against
        /// it to decide whether anything changed.
        /// </summary>
        private readonly Dictionary<string, SupplyItem> _supplyItems = new Dictionary<string, SupplyItem>();

        private readonly Window _ownerWindow;
        private readonly IOrderPageOutInterface<model.Supply> _outInterface;

        /// <summary>
        /// Re-entry guard for DoModify. The method sets it on entry and clears it in finally, so a
        /// second confirm while the PUT is running returns at once.
        /// </summary>
        private volatile bool _isOnModifying;
        /// <summary>
        /// Same kind of guard for DoZf, cleared in that method's finally block.
        /// </summary>
        private volatile bool _isOnZf = false;

        public SupplyOrderPage(Window ownerWindow, IOrderPageOutInterface<model.Supply> outInterface)
        {
            // The ItemsSource assignments below must follow InitializeComponent, because the named
            // list boxes exist only after it runs.
            InitializeComponent();
            _ownerWindow = ownerWindow;
            _outInterface = outInterface;
            GsProductListBox.ItemsSource = _observedSupplyItems;
            HzProductListBox.ItemsSource = _observedSupplyItems;
            ModifyProductListBox.ItemsSource = _observedWrapperProductTemplates;
        }

        /// <summary>
        /// Modify mode is identified purely by ModifyDockPanel's visibility, which ResetModify
        /// switches on or off.
        /// </summary>
        public bool OnModifyMode()
        {
            return ModifyDockPanel.IsVisible;
        }

        /// <summary>
        /// Clears both collections before loading, so rows from the previous document never linger.
        /// A null supply leaves the view empty and returns before ResetModify, which reads CarMode
        /// from the document and would fail on null.
        /// </summary>
        public void InitSupply(model.Supply supply)
        {
            _selectedObservedSupply = supply;
            SupplySummaryControl.SupplyOrder = supply;
            _observedSupplyItems.Clear();
            _observedWrapperProductTemplates.Clear();
            if(supply == null)
                return;
            if (supply.ItemList != null && supply.ItemList.Count > 0)
            {
                foreach (var item in supply.ItemList)
                {
                    _observedSupplyItems.Add(item);
                }
            }
            ResetModify(false);
        }

       

        /// <summary>
        /// Checks run in order: a document must be loaded, Id and SupplierId must be present, then
        /// both the Supply and Zf permissions are checked, and finally a confirmation window with a
        /// description box opens. Its submit event passes the typed description to DoZf.
        /// </summary>
        private void SupplySummaryControl_OnZFClick(object sender, RoutedEventArgs e)
        {
            if(_selectedObservedSupply == null)
                return;
            if (string.IsNullOrWhiteSpace(_selectedObservedSupply.Id) || string.IsNullOrWhiteSpace(_selectedObservedSupply.SupplierId))
            {
                new MessageWindow("数据异常！", false, false, _ownerWindow, MessageType.Info).ShowDialog();
                return;
            }
            if (!PermissionEnum.Check(PermissionEnum.Supply, _ownerWindow) || !PermissionEnum.Check(PermissionEnum.Zf, _ownerWindow))
                return;
            var confirmWindow = new ConfirmWithDescriptionWindow("确定作废该单据吗？", _ownerWindow);
            confirmWindow.SubmitButtonClick += desc =>
            {
                DoZf(desc);
            };
            confirmWindow.ShowDialog();
        }

        /// <summary>
        /// Sends the void request and handles the reply. The two flags record which owner refresh
        /// is needed, and finally applies it only after the loading window is hidden and regardless
        /// of exceptions.
        /// </summary>
        private async void DoZf(string desc)
        {
            // canOpRefresh leads to ZfSuccess(false), and canLocalRefresh leads to ReloadEntity.
            // If both stay false, the owner is not notified at all.
            var canOpRefresh = false;
            var canLocalRefresh = false;
            if (_isOnZf)
                return;
            _isOnZf = true;
            try
            {
                // Only Id and an optional trimmed description are sent. A blank or whitespace
                // description is left unset rather than sent as an empty string.
                var postSupply = new PostSupply{ Id = _selectedObservedSupply.Id };
                if (!string.IsNullOrWhiteSpace(desc))
                {
                    postSupply.Description = desc.Trim();
                }
                // Hide is called right after the await and again in finally, so the loading window
                // also closes when Task.Run throws.
                LoadingWindow.Current.Show(_ownerWindow);
                var result = await Task.Run(()=> ByHttpClient.Delete<model.Supply>("/tenant/supplies", postSupply));
                LoadingWindow.Current.Hide();

                // Code "1" means the void succeeded. Printing sits in its own try block, so a
                // print failure is only logged and still reaches the success message and the
                // refresh.
                if (result.Code == "1")
                {
                    try
                    {
                        if (PrintUtils.HasEnablePrint() && PrintConfig.IsPrintItem("print_sj") && PrintConfig.IsPrintItem("print_zf"))
                        {
                            var modifiedSupply = result.Data;

                            decimal accountBalance = 0;
                            DateTime handleDate;
                            // The handle date printed on the void slip prefers RejectedTime from
                            // the returned document and falls back to parsing the reply's SysTime.
                            if (modifiedSupply != null && modifiedSupply.RejectedTime != null)
                            {
                                handleDate = (DateTime)modifiedSupply.RejectedTime;
                            }
                            else
                            {
                                handleDate = DateTime.Parse(result.SysTime);
                            }
                            // An account balance is printed only for IsJh documents. It is taken
                            // from Others["accountBalance"] when the server sends it; otherwise it
                            // is looked up locally through SupplierService. Other documents print
                            // a balance of 0.
                            if (_selectedObservedSupply.IsJh)
                            {
                                if (result.Others != null && result.Others.ContainsKey("accountBalance"))
                                {
                                    accountBalance = Convert.ToDecimal(result.Others["accountBalance"]);
                                }
                                else
                                {
                                    accountBalance = SupplierService.SelectAccountBalance(_selectedObservedSupply.SupplierId);
                                }
                            }

                            // The rejection fields are written onto the shown document itself, so
                            // the printed copy and the later owner refresh both carry them.
                            _selectedObservedSupply.RejectedEmployeeName = TenantInfoCache.Employee.EmployeeName;
                            _selectedObservedSupply.RejectedDescription = postSupply.Description;
                            _selectedObservedSupply.RejectedTime = handleDate;

                            // JH becomes JHFJ and DXJH becomes DXJHFJ before printing; any other
                            // DocumentType is printed unchanged. The last argument true marks this
                            // print as the void variant.
                            if (_selectedObservedSupply.DocumentType == "JH")
                            {
                                _selectedObservedSupply.DocumentType = "JHFJ";
                            }
                            else if (_selectedObservedSupply.DocumentType == "DXJH")
                            {
                                _selectedObservedSupply.DocumentType = "DXJHFJ";
                            }
                            PrintUtils.PrintSupply(_selectedObservedSupply, accountBalance, true);
                        }
                    }
                    catch (Exception exception)
                    {
                        App.log.Error(exception.Message);
                        App.log.Error(exception.StackTrace);
                    }

                    new MessageWindow("作废成功！", false, false, _ownerWindow, MessageType.Success).ShowDialog();
                    canOpRefresh = true;
                }
                else
                {
                    // On "sync.000001" the reply carries a state in Others. State 0 takes the same
                    // owner refresh as a success, and state 9 reloads the current entity. Any
                    // other value, a missing key or an unparseable state leaves both flags false.
                    // The error message is shown in every failure case.
                    if (result.Code == "sync.000001")
                    {
                        if (result.Others != null && result.Others.ContainsKey("state"))
                        {
                            var state = result.Others["state"];
                            try
                            {
                                // The state is converted through a string first, so both a numeric
                                // and a text value such as "9" parse the same way.
                                var lState = Convert.ToInt32(Convert.ToString(state));
                                if (lState == 0)
                                {
                                    canOpRefresh = true;
                                }
                                else if(lState == 9)
                                {
                                    canLocalRefresh = true;
                                }
                            }
                            catch (Exception exception)
                            {
                                App.log.Error(exception.Message);
                                App.log.Error(exception.StackTrace);
                            }
                        }
                    }
                    ByHttpClient.HandleErrorMessage(result, _ownerWindow);
                }
            }
            finally
            {
                LoadingWindow.Current.Hide();
                
                if (canOpRefresh)
                {
                    _outInterface.ZfSuccess(false);
                }
                else if(canLocalRefresh)
                {
                    _outInterface.ReloadEntity();
                }

                _isOnZf = false;
            }
        }

        /// <summary>
        /// Reprints the shown document with the last argument false, unlike the void print in DoZf.
        /// IsJh documents get a locally looked-up supplier balance, and all others print 0.
        /// </summary>
        private void SupplySummaryControl_OnPrintClick(object sender, RoutedEventArgs e)
        {
            if(_selectedObservedSupply == null)
                return;
            if (!PrintUtils.CanPrint(_ownerWindow))
                return;
            decimal accountBalance = 0;
            if (_selectedObservedSupply.IsJh)
            {
                accountBalance = SupplierService.SelectAccountBalance(_selectedObservedSupply.SupplierId);
            }
            PrintUtils.PrintSupply(_selectedObservedSupply, accountBalance, false);
        }

        /// <summary>
        /// Entering modify mode needs, in order: a loaded document that passes
        /// IsDataValidBeforeModify, the Supply and OrderEdit permissions, and a server check that
        /// returns code "1". Any failure stops before the layout changes.
        /// </summary>
        private async void SupplySummaryControl_OnXGClick(object sender, RoutedEventArgs e)
        {
            try
            {
                if(_selectedObservedSupply == null)
                    return;
                if (!IsDataValidBeforeModify(_selectedObservedSupply))
                {
                    new MessageWindow("数据异常！", false, false, _ownerWindow, MessageType.Info).ShowDialog();
                    return;
                }
                if (!PermissionEnum.Check(PermissionEnum.Supply, _ownerWindow) || !PermissionEnum.Check(PermissionEnum.OrderEdit, _ownerWindow))
                    return;
                try
                {
                    LoadingWindow.Current.Show(_ownerWindow);
                    // The check URL is built from the document itself; for example DocumentType
                    // "JH" and Id "abc" give "/tenant/docs/JH/abc/check/9".
                    var result = await Task.Run(() => ByHttpClient.Get<Dictionary<string, object>>("/tenant/docs/" + _selectedObservedSupply.DocumentType + "/" + _selectedObservedSupply.Id + "/check/9"));
                    LoadingWindow.Current.Hide();

                    if (result.Code != "1")
                    {
                        ByHttpClient.HandleErrorMessage(result, _ownerWindow);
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
                // ResetModify(true) clears the editable rows and hides both normal panels first.
                // Each original item is then wrapped for editing, with a null SupplyMode treated
                // as 0.
                ResetModify(true);
                _supplyItems.Clear();
                foreach (var supplyItem in _selectedObservedSupply.ItemList)
                {
                    var wrapper = new WrapperProductTemplate(new ProductTemplate
                    {
                        Id = supplyItem.ProductTemplateId, ProductName = supplyItem.ProductName, ProductCode = supplyItem.ProductCode, SupplyMode = supplyItem.SupplyMode??0
                    });
                    wrapper.InitWithSupplyItem(supplyItem);
                    // The snapshot keys on ProductTemplateId, which IsDataValidBeforeModify has
                    // already ensured is non-blank for every item.
                    _supplyItems.Add(supplyItem.ProductTemplateId, supplyItem);
                    _observedWrapperProductTemplates.Add(wrapper);
                }
                // Passing true also pre-fills the car number, custom batch and description fields
                // from the document, which the later change detection compares against.
                ResetModifyTotalInfo(true);
                // IsJh documents go on to a second window, so the description panel is hidden here
                // and the submit button gets the next-step caption. Other documents show the
                // description and submit directly.
                if (_selectedObservedSupply.IsJh)
                {
                    HzDescriptionPanel.Visibility = Visibility.Collapsed;
                    SubmitModifyButton.Content = "下一步";
                }
                else
                {
                    HzDescriptionPanel.Visibility = Visibility.Visible;
                    SubmitModifyButton.Content = "确定";
                }
            }
            catch (Exception exception)
            {
                App.log.Error(exception.Message);
                App.log.Error(exception.StackTrace);
            }
        }

        /// <summary>
        /// Validates in a fixed order: at least one row, then the car number or custom batch
        /// required by CarMode, then each row's quantity and price. The first failure shows a
        /// message and focuses the offending field. After that it checks whether anything changed,
        /// and then picks the IsJh or direct path.
        /// </summary>
        private void SubmitModifyButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (_observedWrapperProductTemplates.Count == 0)
            {
                new MessageWindow("请添加商品！", false, false, _ownerWindow, MessageType.Info).ShowDialog();
                return;
            }
            if (_selectedObservedSupply.CarMode == 1)
            {
                if (string.IsNullOrWhiteSpace(CarNoTextBox.Text))
                {
                    new MessageWindow("请填写车号！", false, false, _ownerWindow, MessageType.Info).ShowDialog();
                    CarNoTextBox.Focus();
                    return;
                }
                if (!InputCheck.NameCheck(CarNoTextBox.Text))
                {
                    new MessageWindow("车号只能为汉字，字母和数字！", false, false, _ownerWindow, MessageType.Info).ShowDialog();
                    CarNoTextBox.Focus();
                    return;
                }
            }
            else if (_selectedObservedSupply.CarMode == 2)
            {
                if (string.IsNullOrWhiteSpace(CustomBatchTextBox.Text))
                {
                    new MessageWindow("请填写自定义批次！", false, false, _ownerWindow, MessageType.Info).ShowDialog();
                    CustomBatchTextBox.Focus();
                    return;
                }
                if (!InputCheck.NameCheck(CustomBatchTextBox.Text))
                {
                    new MessageWindow("批次号只能为汉字，字母和数字！", false, false, _ownerWindow, MessageType.Info).ShowDialog();
                    CustomBatchTextBox.Focus();
                    return;
                }
            }
            var i = 0;
            // A different row count already counts as a change. Once anyChange is true, the
            // per-row comparison is skipped, but every row is still validated.
            var anyChange = _observedWrapperProductTemplates.Count != _selectedObservedSupply.ItemList.Count;
            foreach (var observedWrapperProductTemplate in _observedWrapperProductTemplates)
            {
                if (observedWrapperProductTemplate.IsPackageMode && observedWrapperProductTemplate.SupplyCount == 0)
                {
                    new MessageWindow("请填写商品上架件数！", false, false, _ownerWindow, MessageType.Info).ShowDialog();
                    // Within a row container the text boxes are found in the order count, weight,
                    // price, so indexes 0, 1 and 2 map to those fields here and in
                    // TextBox_OnKeyDown.
                    var list = ControlHelper.GetChildObjects<TextBox>(ModifyProductListBox.ItemContainerGenerator.ContainerFromItem(ModifyProductListBox.Items[i]), "");
                    list[0].Focus();
                    return;
                }
                if (observedWrapperProductTemplate.IsWeightMode && observedWrapperProductTemplate.SupplyWeight == 0)
                {
                    new MessageWindow("请填写商品上架重量！", false, false, _ownerWindow, MessageType.Info).ShowDialog();
                    var list = ControlHelper.GetChildObjects<TextBox>(ModifyProductListBox.ItemContainerGenerator.ContainerFromItem(ModifyProductListBox.Items[i]), "");
                    list[1].Focus();
                    return;
                }
                if (string.IsNullOrWhiteSpace(observedWrapperProductTemplate.ProductPriceAsString))
                {
                    var messageWindow = new MessageWindow("请填写商品进货单价！", false, false, _ownerWindow, MessageType.Info);
                    // Focusing the price box is deferred until the message is confirmed. The
                    // closure captures i, and since the method returns right after, i still points
                    // at this row when the handler runs.
                    messageWindow.ConfirmButtonClick += () =>
                    {
                        try
                        {
                            var list = ControlHelper.GetChildObjects<TextBox>(ModifyProductListBox.ItemContainerGenerator.ContainerFromItem(ModifyProductListBox.Items[i]), "");
                            list[2].Focus();
                        }
                        catch (Exception exception)
                        {
                            App.log.Error(exception.Message);
                            App.log.Error(exception.StackTrace);
                        }
                    };
                    messageWindow.ShowDialog();
                    return;
                }
                // i advances only after a row passes validation, so inside the checks above it
                // always indexes the current row.
                i++;
                if (anyChange) continue;

                // A product missing from the snapshot means it was added through the picker, which
                // counts as a change.
                if (!_supplyItems.ContainsKey(observedWrapperProductTemplate.ProductTemplate.Id))
                {
                    anyChange = true;
                    continue;
                }
                var supplyItem = _supplyItems[observedWrapperProductTemplate.ProductTemplate.Id];
                if (observedWrapperProductTemplate.IsPackageMode)
                {
                    // Nullable originals are compared through GetValueOrDefault, so a null count,
                    // weight or price counts as 0. For example, an original SupplyPrice of null
                    // and an edited price of 0 are not a change.
                    if (observedWrapperProductTemplate.SupplyCount != supplyItem.SupplyCount.GetValueOrDefault() || observedWrapperProductTemplate.ProductPrice != supplyItem.SupplyPrice.GetValueOrDefault())
                    {
                        anyChange = true;
                    }
                }
                else if (observedWrapperProductTemplate.IsWeightMode)
                {
                    if (observedWrapperProductTemplate.SupplyWeight != supplyItem.SupplyWeight.GetValueOrDefault() || observedWrapperProductTemplate.ProductPrice != supplyItem.SupplyPrice.GetValueOrDefault())
                    {
                        anyChange = true;
                    }
                }
            }
            // With unchanged rows, the submit still proceeds if the car number or batch, or the
            // description, differs from the document. The car number is rebuilt in the same
            // province, letter, space, text layout that ResetModifyTotalInfo splits apart.
            if (!anyChange)
            {
                var carNoToUpdate = string.Empty;
                if (_selectedObservedSupply.CarMode == 1)
                {
                    if (!string.IsNullOrWhiteSpace(CarNoTextBox.Text))
                        carNoToUpdate = ProvinceButton.Content + (string)CarNoButton.Content + " " + CarNoTextBox.Text.Trim();
                }
                else if (_selectedObservedSupply.CarMode == 2)
                {
                    if (!string.IsNullOrWhiteSpace(CustomBatchTextBox.Text))
                        carNoToUpdate = CustomBatchTextBox.Text;
                }
                var description = DescriptionTextBox.Text.Trim();
                // Null CarNo and Description are normalised to empty strings on the document
                // itself, so a blank field and a null value compare as equal.
                if (_selectedObservedSupply.CarNo == null) _selectedObservedSupply.CarNo = "";
                if (_selectedObservedSupply.Description == null) _selectedObservedSupply.Description = "";
                if (carNoToUpdate == _selectedObservedSupply.CarNo && description == _selectedObservedSupply.Description)
                {
                    new MessageWindow("上架信息无修改！", false, false, _ownerWindow, MessageType.Info).ShowDialog();
                    return;
                }
            }
            // IsJh documents open the cashier window through DoModifyWithGs without a
            // confirmation. Others ask for confirmation first and run DoModify only when it is
            // accepted.
            if (_selectedObservedSupply.IsJh)
            {
                DoModifyWithGs();
            }
            else
            {
                var messageWindow = new MessageWindow("是否确认修改上架单据？", true, false, _ownerWindow, MessageType.Choice);
                messageWindow.ConfirmButtonClick += DoModify;
                messageWindow.ShowDialog();
            }
        }

        /// <summary>
        /// Direct modify through PUT /tenant/supplies. Totals are computed first, and a total money
        /// above Constants.MaxPayMoney aborts before any request is built. The reply is merged into
        /// local state, or its sync state is handled.
        /// </summary>
        private async void DoModify()
        {
            var success = false;
            var needRefresh = false;
            if (_isOnModifying)
                return;
            _isOnModifying = true;
            try
            {
                var supplyProducts = new List<PostSupplyProduct>();
                decimal supplyCount = 0;
                decimal supplyWeight = 0;
                var supplyMoney = new decimal(0);
                foreach (var observedWrapperProductTemplate in _observedWrapperProductTemplates)
                {
                    supplyCount += observedWrapperProductTemplate.SupplyCount;
                    supplyWeight += observedWrapperProductTemplate.SupplyWeight;
                    // Money is rounded to two places after each addition. For example, rows of
                    // 1.231 and 2.342 give 1.23 and then 3.57.
                    supplyMoney = MathCalculateUtil.Round(supplyMoney + observedWrapperProductTemplate.SupplyMoney, 2);
                }
                if (supplyMoney > Constants.MaxPayMoney)
                {
                    new MessageWindow("总金额过大  请分步操作！", false, false, _ownerWindow, MessageType.Info).ShowDialog();
                    _isOnModifying = false;
                    return;
                }
                foreach (var observedWrapperProductTemplate in _observedWrapperProductTemplates)
                {
                    var postSupplyProduct = new PostSupplyProduct
                    {
                        ProductTemplateId = observedWrapperProductTemplate.ProductTemplate.Id,
                        SupplyMode = observedWrapperProductTemplate.SupplyMode,
                        SupplyPrice = observedWrapperProductTemplate.ProductPrice
                    };
                    // Only the quantity matching the row's mode is sent; the other field is left
                    // unset.
                    if (observedWrapperProductTemplate.IsPackageMode)
                    {
                        postSupplyProduct.SupplyCount = observedWrapperProductTemplate.SupplyCount;
                    }
                    else if (observedWrapperProductTemplate.IsWeightMode)
                    {
                        postSupplyProduct.SupplyWeight = observedWrapperProductTemplate.SupplyWeight;
                    }
                    supplyProducts.Add(postSupplyProduct);
                }
                var postSupply = new PostSupply
                {
                    Id = _selectedObservedSupply.Id,
                    ProductList = supplyProducts,
                    Description = StringUtils.GetNullIfNullOrWhiteSpaceAndTrim(DescriptionTextBox.Text)
                };
                if (_selectedObservedSupply.CarMode == 1)
                {
                    if (!string.IsNullOrWhiteSpace(CarNoTextBox.Text))
                        postSupply.CarNo = ProvinceButton.Content + (string)CarNoButton.Content + " " + CarNoTextBox.Text;
                }
                else if (_selectedObservedSupply.CarMode == 2)
                {
                    if (!string.IsNullOrWhiteSpace(CustomBatchTextBox.Text))
                        postSupply.CarNo = CustomBatchTextBox.Text;
                }
                LoadingWindow.Current.Show(_ownerWindow);
                var result = await Task.Run(() => ByHttpClient.Put<model.Supply>("/tenant/supplies", postSupply));
                LoadingWindow.Current.Hide();
                if (result.Code == "1")
                {
                    // On success, the returned Supply is completed with fields from the shown
                    // document and the edited rows, so it can be printed and merged locally.
                    var supply = result.Data;
                    try
                    {
                        if (supply != null)
                        {
                            supply.ModifiedEmployeeName = TenantInfoCache.Employee.EmployeeName;
                            supply.EmployeeCode = _selectedObservedSupply.EmployeeCode;
                            supply.EmployeeName = _selectedObservedSupply.EmployeeName;
                            supply.CarNo = postSupply.CarNo;

                            supply.CarMode = _selectedObservedSupply.CarMode;
                            supply.Id = postSupply.Id;
                            // Called once CarNo and Id are copied from the request. The local
                            // database work inside runs on a background task and uses the reply's
                            // ProductList.
                            SaveBatchAndProduct(supply);
                            supply.DocumentType = _selectedObservedSupply.DocumentType;
                            supply.Description = postSupply.Description;
                            supply.RecordedTime = _selectedObservedSupply.RecordedTime;
                            supply.SupplyCode = _selectedObservedSupply.SupplyCode;
                            supply.ItemList = new List<SupplyItem>(supplyProducts.Count);
                            foreach (var wrapperProductTemplate in _observedWrapperProductTemplates)
                            {
                                var supplyItem = new SupplyItem
                                {
                                    ProductTemplateId = wrapperProductTemplate.ProductTemplate.Id,
                                    ProductCode = wrapperProductTemplate.ProductTemplate.ProductCode,
                                    ProductName = wrapperProductTemplate.ProductTemplate.ProductName,
                                    ProductPackageName = wrapperProductTemplate.ProductTemplate.ProductPackageName,
                                    ProductSpec = wrapperProductTemplate.ProductTemplate.ProductSpec,
                                    SupplyMode = wrapperProductTemplate.SupplyMode,
                                    SupplyMoney = wrapperProductTemplate.SupplyMoney,
                                    SupplyPrice = wrapperProductTemplate.ProductPrice
                                };
                                if (wrapperProductTemplate.IsPackageMode)
                                {
                                    supplyItem.SupplyCount = wrapperProductTemplate.SupplyCount;
                                }
                                else if (wrapperProductTemplate.IsWeightMode)
                                {
                                    supplyItem.SupplyWeight = wrapperProductTemplate.SupplyWeight;
                                }
                                supply.ItemList.Add(supplyItem);
                            }
                            supply.SupplyBatchCode = _selectedObservedSupply.SupplyBatchCode;
                            supply.SupplierCode = _selectedObservedSupply.SupplierCode;
                            supply.SupplierName = _selectedObservedSupply.SupplierName;
                            supply.SupplierMobilePhone = _selectedObservedSupply.SupplierMobilePhone;
                            supply.SupplyCount = supplyCount;
                            supply.SupplyWeight = supplyWeight;
                            supply.SupplyMoney = supplyMoney;
                            // The modify slip is printed only when printing is enabled and both
                            // print items are configured, and always with a balance of 0.
                            if (PrintUtils.HasEnablePrint() && PrintConfig.IsPrintItem("print_sj") && PrintConfig.IsPrintItem("print_modify"))
                            {
                                PrintUtils.PrintSupply(supply, 0, false);
                            }
                            // The shown document takes the new totals and header fields.
                            // UpdateSupplyItem then replaces its rows, refreshes the summary,
                            // notifies the owner and leaves modify mode.
                            _selectedObservedSupply.SupplyCount = supplyCount;
                            _selectedObservedSupply.SupplyWeight = supplyWeight;
                            _selectedObservedSupply.SupplyMoney = supplyMoney;
                            _selectedObservedSupply.CarNo = postSupply.CarNo;
                            _selectedObservedSupply.Description = postSupply.Description;
                            _selectedObservedSupply.ModifiedTime = supply.ModifiedTime;
                            _selectedObservedSupply.ModifiedEmployeeName = supply.ModifiedEmployeeName;
                            _selectedObservedSupply.ModifiedTime = supply.ModifiedTime.GetValueOrDefault();
                            UpdateSupplyItem(supply);
                        }
                    }
                    catch (Exception exception)
                    {
                        App.log.Error(exception.Message);
                        App.log.Error(exception.StackTrace);
                    }
                    new MessageWindow("单据修改成功！", false, false, _ownerWindow, MessageType.Success).ShowDialog();
                }
                else
                {
                    // Both sync codes carry a state. State 0 sets success, which deletes the local
                    // product and batch records and removes the document from the owner's list.
                    // State 3 stores the state on the document and leaves modify mode. Other
                    // states only show the error.
                    if (result.Code == "sync.000001" || result.Code == "sync_batch.000001")
                    {
                        if (result.Others != null && result.Others.ContainsKey("state"))
                        {
                            var state = result.Others["state"];
                            try
                            {
                                var lState = Convert.ToInt32(Convert.ToString(state));
                                if (lState == 0)
                                {
                                    success = true;
                                }
                                else if (lState == 3)
                                {
                                    needRefresh = true;
                                    UpdateBatchState(lState);
                                }
                            }
                            catch (Exception exception)
                            {
                                App.log.Error(exception.Message);
                                App.log.Error(exception.StackTrace);
                            }
                        }
                    }
                    ByHttpClient.HandleErrorMessage(result, _ownerWindow);
                }
            }
            finally
            {
                LoadingWindow.Current.Hide();

                if (success) {
                    // The local deletion is started without awaiting it, so RemoveCurrentAndReload
                    // below runs without waiting for it to finish.
                    Task.Run(() =>
                    {
                        ProductService.DeleteBySupplyBatchId(_selectedObservedSupply.Id);
                        SupplyBatchService.DeleteById(_selectedObservedSupply.Id);
                    });
                }

                // The guard is cleared before the owner callbacks, so a reload triggered from them
                // does not see a modify still running.
                _isOnModifying = false;

                if (success)
                {
                    _outInterface.RemoveCurrentAndReload();
                }

                if (needRefresh)
                {
                    ResetModify(false);
                }
                // Returns keyboard focus to the page after any outcome.
                Focus();
            }
        }

        /// <summary>
        /// No request is sent here. The IsJh path builds a complete Supply in memory from the shown
        /// document and the edited rows, then opens ModifySupplyCashierWindow without blocking,
        /// passing this page. The public UpdateSupply is the entry for applying a result back to
        /// the page.
        /// </summary>
        private void DoModifyWithGs()
        {
            decimal supplyMoney = new decimal(0);
            // Unlike DoModify, the money is summed without rounding at each step before the
            // MaxPayMoney check.
            foreach (var observedWrapperProductTemplate in _observedWrapperProductTemplates)
            {
                supplyMoney += observedWrapperProductTemplate.SupplyMoney;
            }
            if (supplyMoney > Constants.MaxPayMoney)
            {
                new MessageWindow("总金额过大  请分步操作！", false, false, _ownerWindow, MessageType.Info).ShowDialog();
                return;
            }
            var supply = new model.Supply
            {
                Id = _selectedObservedSupply.Id,
                DocumentType = _selectedObservedSupply.DocumentType,
                SupplyCode = _selectedObservedSupply.SupplyCode,
                SupplyBatchCode = _selectedObservedSupply.SupplyBatchCode,
                SupplyMoney = supplyMoney,
                Description = _selectedObservedSupply.Description,
                RecordedTime = _selectedObservedSupply.RecordedTime,
                SupplierId = _selectedObservedSupply.SupplierId,
                SupplierCode = _selectedObservedSupply.SupplierCode,
                SupplierName = _selectedObservedSupply.SupplierName,
                SupplierMobilePhone = _selectedObservedSupply.SupplierMobilePhone,
                CarMode = _selectedObservedSupply.CarMode,
                ItemList = new List<SupplyItem>()
            };
            foreach (var observedWrapperProductTemplate in _observedWrapperProductTemplates)
            {
                var item = new SupplyItem
                {
                    ProductTemplateId = observedWrapperProductTemplate.ProductTemplate.Id,
                    ProductCode = observedWrapperProductTemplate.ProductTemplate.ProductCode,
                    ProductName = observedWrapperProductTemplate.ProductTemplate.ProductName,
                    SupplyMode = observedWrapperProductTemplate.ProductTemplate.SupplyMode,
                    SupplyPrice = observedWrapperProductTemplate.ProductPrice,
                    SupplyMoney = observedWrapperProductTemplate.SupplyMoney
                };
                // Here the quantity field is chosen by the raw SupplyMode value, 2 for count and 1
                // for weight, matching ResetModifyTotalInfo. Any other mode gets neither field.
                if (observedWrapperProductTemplate.SupplyMode == 2)
                {
                    item.SupplyCount = observedWrapperProductTemplate.SupplyCount;
                }
                else if (observedWrapperProductTemplate.SupplyMode == 1)
                {
                    item.SupplyWeight = observedWrapperProductTemplate.SupplyWeight;
                }
                supply.ItemList.Add(item);
            }
            // The car number is built the same way as in DoModify; with a blank text box CarNo
            // stays unset.
            if (_selectedObservedSupply.CarMode == 1)
            {
                if (!string.IsNullOrWhiteSpace(CarNoTextBox.Text))
                    supply.CarNo = ProvinceButton.Content + (string)CarNoButton.Content + " " + CarNoTextBox.Text;
            }
            else if (_selectedObservedSupply.CarMode == 2)
            {
                if (!string.IsNullOrWhiteSpace(CustomBatchTextBox.Text))
                    supply.CarNo = CustomBatchTextBox.Text;
            }
            supply.EmployeeCode = _selectedObservedSupply.EmployeeCode;
            supply.EmployeeName = _selectedObservedSupply.EmployeeName;
            var window = new ModifySupplyCashierWindow(_ownerWindow, this, supply);
            window.Show();
        }

        private void CancelModifyButton_OnClick(object sender, RoutedEventArgs e)
        {
            ResetModify(false);
        }

        /// <summary>
        /// Switches between the read-only layout and modify mode. It always empties the editable
        /// rows and closes the cached picker, so a picker from an earlier edit never carries over.
        /// It reads CarMode, so a document must be loaded.
        /// </summary>
        private void ResetModify(bool isModify)
        {
            _observedWrapperProductTemplates.Clear();
            _xgSupplyProductWindow?.DoClose();
            _xgSupplyProductWindow = null;
            if (isModify)
            {
                GsNormalDockPanel.Visibility = Visibility.Collapsed;
                HzNormalDockPanel.Visibility = Visibility.Collapsed;
            }
            else
            {
                ResetNormalPanel();
            }
            // Only CarMode 1 and 2 change the car number and custom batch controls; for any other
            // value both keep their previous visibility.
            if (_selectedObservedSupply.CarMode == 1)
            {
                CarNoPanel.Visibility = Visibility.Visible;
                CustomBatchTextBox.Visibility = Visibility.Collapsed;
            }
            else if(_selectedObservedSupply.CarMode == 2)
            {
                CarNoPanel.Visibility = Visibility.Collapsed;
                CustomBatchTextBox.Visibility = Visibility.Visible;
            }
            ModifyDockPanel.Visibility = isModify ? Visibility.Visible : Visibility.Collapsed;
            // The summary's print, modify and void buttons are hidden during modify mode, so none
            // of those actions can start mid-edit.
            SupplySummaryControl.PrintButton.Visibility = isModify ? Visibility.Collapsed : Visibility.Visible;
            SupplySummaryControl.ModifyButton.Visibility = isModify ? Visibility.Collapsed : Visibility.Visible;
            SupplySummaryControl.ZfButton.Visibility = isModify ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// Delete button on a row, which carries its row in Tag. A row whose product already has
        /// sale orders (SaleOrderCount above 0) is refused.
        /// </summary>
        private void DeleteProduct_Click(object sender, RoutedEventArgs e)
        {
            var buttonProduct = (ByButton)sender;
            var wrapperProductTemplate = (WrapperProductTemplate)buttonProduct.Tag;
            if (wrapperProductTemplate.SaleOrderCount > 0)
            {
                new MessageWindow("商品[" + wrapperProductTemplate.ProductTemplate.ProductName + "]已产生数据  不能删除！", false, false, _ownerWindow, MessageType.Info).ShowDialog();
                return;
            }
            if (_observedWrapperProductTemplates.Contains(wrapperProductTemplate))
            {
                _observedWrapperProductTemplates.Remove(wrapperProductTemplate);
                // Clears the same Selected flag that DoAddOrRemoveProduct reads when the picker
                // adds or removes rows.
                wrapperProductTemplate.Selected = false;
                ResetModifyTotalInfo(false);
            }
        }

        /// <summary>
        /// Recomputes the totals shown under the edited rows. Count adds up rows with SupplyMode 2,
        /// weight adds up rows with SupplyMode 1, and money is rounded to two places at each step.
        /// With true it also fills the header fields from the document, which happens only when
        /// modify mode is entered.
        /// </summary>
        private void ResetModifyTotalInfo(bool isModifyClicked)
        {
            decimal totalCount = new decimal(0);
            decimal totalWeight = new decimal(0);
            decimal totalMoney = new decimal(0);
            foreach (var observedWrapperProductTemplate in _observedWrapperProductTemplates)
            {
                if (observedWrapperProductTemplate.SupplyMode == 2)
                {
                    totalCount += observedWrapperProductTemplate.SupplyCount;
                }
                else if (observedWrapperProductTemplate.SupplyMode == 1)
                {
                    totalWeight += observedWrapperProductTemplate.SupplyWeight;
                }
                totalMoney = MathCalculateUtil.Round((totalMoney + observedWrapperProductTemplate.SupplyMoney), 2);
            }
            if (isModifyClicked)
            {
                try
                {
                    if (_selectedObservedSupply.CarMode == 1)
                    {
                        if (!string.IsNullOrWhiteSpace(_selectedObservedSupply.CarNo))
                        {
                            // CarNo is split by position: character 0 is the province, character 1
                            // the letter, and the rest from index 2 is trimmed. For example, "XA
                            // 12345" gives "X", "A" and "12345".
                            CarNoTextBox.Text = _selectedObservedSupply.CarNo.Substring(2).Trim();
                            ProvinceButton.Content = _selectedObservedSupply.CarNo.Substring(0, 1);
                            CarNoButton.Content = _selectedObservedSupply.CarNo.Substring(1, 1);
                        }
                        // Without a stored province, the saved default_province and
                        // car_no_first_letter parameters are used, each falling back to a
                        // hard-coded default when blank.
                        if (string.IsNullOrWhiteSpace((string)ProvinceButton.Content))
                        {
                            var province = system.model.SystemParam.Get("default_province");
                            ProvinceButton.Content = string.IsNullOrWhiteSpace(province) ? "鲁" : province;
                            var carNoFirstLetter = system.model.SystemParam.Get("car_no_first_letter");
                            CarNoButton.Content = string.IsNullOrWhiteSpace(carNoFirstLetter) ? "A" : carNoFirstLetter;
                        }
                    }
                    else if (_selectedObservedSupply.CarMode == 2)
                    {
                        CustomBatchTextBox.Text = _selectedObservedSupply.CarNo.Trim();
                    }
                    DescriptionTextBox.Text = _selectedObservedSupply.Description;
                }
                catch (Exception exception)
                {
                    App.log.Error(exception.Message);
                    App.log.Error(exception.StackTrace);
                }
            }
            // Each total panel is hidden when its sum is 0. Shown values use "0.####", so 12.50
            // displays as "12.5".
            if (totalCount == 0)
            {
                ModifyTotalCountPanel.Visibility = Visibility.Collapsed;
            }
            else
            {
                ModifyTotalCountPanel.Visibility = Visibility.Visible;
                ModifyTotalCount.Text = MathCalculateUtil.ToString(totalCount, "0.####");
            }
            if (totalWeight == 0)
            {
                ModifyTotalWeightPanel.Visibility = Visibility.Collapsed;
            }
            else
            {
                ModifyTotalWeightPanel.Visibility = Visibility.Visible;
                ModifyTotalWeight.Text = MathCalculateUtil.ToString(totalWeight, "0.####");
            }
            // Money always shows exactly two decimals, unlike count and weight.
            ModifyTotalMoney.Text = MathCalculateUtil.RoundAsStringWithDecimalExactly(totalMoney, 2);
        }

        private void CarNoTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Spaces are blocked because the stored car number uses a single space as the
            // separator between the letter and the text.
            if (e.Key == Key.Space)
                e.Handled = true;
        }

        /// <summary>
        /// Picking a province saves it as default_province for later documents and then opens the
        /// letter popup, making the choice a two-step flow.
        /// </summary>
        private void Province_OnClick(object sender, RoutedEventArgs e)
        {
            var button = (Button)sender;
            ProvinceButton.Content = button.Content;
            system.model.SystemParam.Set("default_province", (string)ProvinceButton.Content);
            ProvincePopup.IsOpen = false;
            CarNoPopup.IsOpen = true;
        }

        private void CarNo_OnClick(object sender, RoutedEventArgs e)
        {
            var button = (Button)sender;
            CarNoButton.Content = button.Content;
            // The chosen letter is saved as car_no_first_letter. Focus then moves to the text box
            // with the caret placed at the end.
            system.model.SystemParam.Set("car_no_first_letter", (string)CarNoButton.Content);
            CarNoPopup.IsOpen = false;
            CarNoTextBox.Focus();
            CarNoTextBox.SelectionStart = CarNoTextBox.Text.Length;
        }

        private void ProvinceButton_OnClick(object sender, RoutedEventArgs e) {
            ProvincePopup.IsOpen = true;
        }

        private void CarNoButton_OnClick(object sender, RoutedEventArgs e) {
            CarNoPopup.IsOpen = true;
        }

        /// <summary>
        /// The whole body runs on a background task. It updates the batch's car number when one is
        /// set, then writes each returned product into the local SQLite store. Products with
        /// SupplyBatchState 9 are deleted and the rest inserted or updated, and products with a
        /// blank Id are skipped.
        /// </summary>
        public void SaveBatchAndProduct(model.Supply resultData)
        {
            Task.Run(() =>
            {
                if (resultData == null)
                    return;
                if (!string.IsNullOrWhiteSpace(resultData.CarNo))
                {
                    SupplyBatchService.UpdateCarNo(resultData.Id, resultData.CarNo);
                }
                // A null or empty ProductList returns here, so the sale window reload at the end
                // is skipped too.
                if (resultData.ProductList == null || resultData.ProductList.Count == 0)
                    return;
                foreach (var product in resultData.ProductList)
                {
                    if (string.IsNullOrWhiteSpace(product.Id))
                        continue;
                    if (product.SupplyBatchState == 9)
                    {
                        SqliteHelper.Instance.Delete(product);
                    }
                    else
                        SqliteHelper.Instance.InsertOrUpdate(product);
                }
                // Dispatcher.Invoke moves the sale window reload onto the UI thread. It reads
                // _selectedObservedSupply at the time it runs, not when the task started.
                Dispatcher.Invoke(() =>
                {
                    SaleWindow.Current.ReloadProductAndRender(_selectedObservedSupply.SupplierId);
                });
            });
        }

        /// <summary>
        /// Applies an outcome from outside this page. The flags are checked in the order isZf,
        /// isFresh, isReset, and the first one set decides the action. With none set, the fields of
        /// modifiedResultSupply are merged into the shown document; a null result then returns
        /// early and leaves modify mode as it was.
        /// </summary>
        public void UpdateSupply(model.Supply modifiedResultSupply, bool isZf, bool isFresh, bool isReset)
        {
            // The owner window is activated before any other work, even when nothing else changes.
            _ownerWindow.Activate();
            if (isZf)
            {
                ResetModify(false);
                _outInterface.RemoveCurrentAndReload();
            }
            else if (isFresh)
            {
                ResetModify(false);
                _outInterface.ReloadEntity();
            }
            else if (isReset)
            {
                ResetModify(false);
                return;
            }
            else
            {
                if (modifiedResultSupply == null)
                    return;
                ResetModify(false);
                _selectedObservedSupply.SupplyCount = modifiedResultSupply.SupplyCount;
                _selectedObservedSupply.SupplyWeight = modifiedResultSupply.SupplyWeight;
                _selectedObservedSupply.RealMoney = modifiedResultSupply.RealMoney;
                _selectedObservedSupply.MlMoney = modifiedResultSupply.MlMoney;
                _selectedObservedSupply.SupplyMoney = modifiedResultSupply.SupplyMoney;
                _selectedObservedSupply.CarNo = modifiedResultSupply.CarNo;
                _selectedObservedSupply.Description = modifiedResultSupply.Description;
                _selectedObservedSupply.ModifiedTime = modifiedResultSupply.ModifiedTime;
                _selectedObservedSupply.PayList = modifiedResultSupply.PayList;
                _selectedObservedSupply.ModifiedEmployeeName = modifiedResultSupply.ModifiedEmployeeName;
                _selectedObservedSupply.ModifiedTime = modifiedResultSupply.ModifiedTime.GetValueOrDefault();
                _selectedObservedSupply.Description = modifiedResultSupply.Description;
                UpdateSupplyItem(modifiedResultSupply);
            }
            
        }

        /// <summary>
        /// Replaces the document's rows with the result's rows. SaleOrderCount is carried over by
        /// ProductTemplateId, so products with existing sales stay protected in
        /// DeleteProduct_Click. Rows new to the document keep whatever count the result gives them.
        /// </summary>
        private void UpdateSupplyItem(model.Supply resultData)
        {
            var existedSupplyItems = new Dictionary<string, SupplyItem>(_selectedObservedSupply.ItemList.Count);
            foreach (var supplyItem in _selectedObservedSupply.ItemList)
            {
                existedSupplyItems.Add(supplyItem.ProductTemplateId, supplyItem);
            }
            foreach (var supplyItem in resultData.ItemList)
            {
                if (existedSupplyItems.ContainsKey(supplyItem.ProductTemplateId))
                {
                    var existedSupplyItem = existedSupplyItems[supplyItem.ProductTemplateId];
                    supplyItem.SaleOrderCount = existedSupplyItem.SaleOrderCount;
                }
            }
            _selectedObservedSupply.ItemList = resultData.ItemList;
            _observedSupplyItems.Clear();
            foreach (var supplyItem in _selectedObservedSupply.ItemList)
            {
                _observedSupplyItems.Add(supplyItem);
            }
            // The summary control is set to null and back, so it registers a change even though
            // the same document instance is assigned.
            SupplySummaryControl.SupplyOrder = null;
            SupplySummaryControl.SupplyOrder = _selectedObservedSupply;
            _outInterface.EntityUpdated(_selectedObservedSupply);
            ResetModify(false);
        }

        /// <summary>
        /// Records the batch state reported by a sync reply, which DoModify uses for state 3.
        /// </summary>
        private void UpdateBatchState(int state)
        {
            _selectedObservedSupply.SupplyBatchState = state;
        }

        private void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            
        }

        /// <summary>
        /// Marks the query handled without setting CanExecute, which stays false by default in WPF.
        /// The bound command is therefore reported as unavailable here, and the query does not
        /// route further.
        /// </summary>
        private void CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// The document needs at least one item, and every item needs a non-blank
        /// ProductTemplateId, because the modify snapshot and the picker both key on that id.
        /// </summary>
        private bool IsDataValidBeforeModify(model.Supply supply)
        {
            if(supply == null || supply.ItemList == null || supply.ItemList.Count == 0)
                return false;
            foreach (var item in supply.ItemList)
            {
                if (string.IsNullOrWhiteSpace(item.ProductTemplateId))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Keyboard navigation across the row text boxes. Enter or Tab moves from count to weight
        /// if visible, otherwise to price; from weight to price; and from price to the first field
        /// of the next row, wrapping to the first row. Up and Down keep the same column in the
        /// neighbouring row with wrap-around. Any exception is logged.
        /// </summary>
        private void TextBox_OnKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.Space)
                {
                    e.Handled = true;
                    return;
                }
                var textBox = (TextBox) sender;
                // Keyboard.IsKeyDown is checked rather than e.Key for these keys; only Space is
                // tested through e.Key.
                if (Keyboard.IsKeyDown(Key.Return) || Keyboard.IsKeyDown(Key.Tab))
                {
                    e.Handled = true;
                    var wrapperProductTemplate = textBox.Tag as WrapperProductTemplate;
                    if (wrapperProductTemplate == null) return;
                    var i = _observedWrapperProductTemplates.IndexOf(wrapperProductTemplate);
                    var list = ControlHelper.GetChildObjects<TextBox>(ModifyProductListBox.ItemContainerGenerator.ContainerFromItem(ModifyProductListBox.Items[i]), "");
                    if(list[0] == textBox)
                    {
                        if (list[1].IsVisible)
                        {
                            list[1].Focus();
                            return;
                        }
                        list[2].Focus();
                        return;
                    }
                    if(list[1] == textBox)
                    {
                        list[2].Focus();
                        return;
                    }
                    // The next row starts at count for package rows and at weight otherwise. For
                    // example, with three rows, Enter on the price of the third row jumps back to
                    // the first row.
                    if (i != _observedWrapperProductTemplates.Count - 1)
                    {
                        var j = i + 1;
                        var list1 = ControlHelper.GetChildObjects<TextBox>(ModifyProductListBox.ItemContainerGenerator.ContainerFromItem(ModifyProductListBox.Items[j]), "");
                        var template = _observedWrapperProductTemplates[j];
                        if (template.IsPackageMode)
                        {
                            list1[0].Focus();
                        }
                        else
                        {
                            list1[1].Focus();
                        }
                    }
                    else
                    {
                        var list1 = ControlHelper.GetChildObjects<TextBox>(ModifyProductListBox.ItemContainerGenerator.ContainerFromItem(ModifyProductListBox.Items[0]), "");
                        var template = _observedWrapperProductTemplates[0];
                        if (template.IsPackageMode)
                        {
                            list1[0].Focus();
                        }
                        else
                        {
                            list1[1].Focus();
                        }
                    }
                }
                else if (Keyboard.IsKeyDown(Key.Up))
                {
                    e.Handled = true;
                    // With a single row there is nowhere to move, so the key is swallowed and
                    // nothing happens.
                    if(_observedWrapperProductTemplates.Count == 1)
                        return;
                    var wrapperProductTemplate = textBox.Tag as WrapperProductTemplate;
                    if (wrapperProductTemplate == null) return;
                    var i = _observedWrapperProductTemplates.IndexOf(wrapperProductTemplate);
                    var list = ControlHelper.GetChildObjects<TextBox>(ModifyProductListBox.ItemContainerGenerator.ContainerFromItem(ModifyProductListBox.Items[i]), "");
                    var index = 0;
                    if (list[1] == textBox)
                    {
                        index = 1;
                    }
                    if (list[2] == textBox)
                    {
                        index = 2;
                    }
                    WrapperProductTemplate template;
                    List<TextBox> toList;
                    if (i == 0)
                    {
                        var j = _observedWrapperProductTemplates.Count - 1;
                        toList = ControlHelper.GetChildObjects<TextBox>(ModifyProductListBox.ItemContainerGenerator.ContainerFromItem(ModifyProductListBox.Items[j]), "");
                        template = _observedWrapperProductTemplates[j];
                    }
                    else
                    {
                        var j = i - 1;
                        toList = ControlHelper.GetChildObjects<TextBox>(ModifyProductListBox.ItemContainerGenerator.ContainerFromItem(ModifyProductListBox.Items[j]), "");
                        template = _observedWrapperProductTemplates[j];
                    }
                    if (template == null || toList == null)
                        return;
                    // Guards against a target row whose template has fewer text boxes than the
                    // column being kept.
                    if(index >= toList.Count)
                        return;
                    // When the same column is hidden in the target row, focus falls back to that
                    // row's count, weight or price field according to its mode.
                    if (toList[index].IsVisible)
                    {
                        toList[index].Focus();
                        return;
                    }
                    if (template.IsPackageMode)
                    {
                        toList[0].Focus();
                    }
                    else if (template.IsWeightMode)
                    {
                        toList[1].Focus();
                    }
                    else
                    {
                        toList[2].Focus();
                    }
                    
                }
                else if (Keyboard.IsKeyDown(Key.Down))
                {
                    e.Handled = true;
                    // Mirrors the Up branch: the last row wraps to the first, and a single row
                    // does nothing.
                    if(_observedWrapperProductTemplates.Count == 1)
                        return;
                    var wrapperProductTemplate = textBox.Tag as WrapperProductTemplate;
                    if (wrapperProductTemplate != null)
                    {
                        var i = _observedWrapperProductTemplates.IndexOf(wrapperProductTemplate);
                        var list = ControlHelper.GetChildObjects<TextBox>(ModifyProductListBox.ItemContainerGenerator.ContainerFromItem(ModifyProductListBox.Items[i]), "");
                        var index = 0;
                        if (list[1] == textBox)
                        {
                            index = 1;
                        }
                        if (list[2] == textBox)
                        {
                            index = 2;
                        }
                        WrapperProductTemplate template;
                        List<TextBox> toList;
                        if (i == _observedWrapperProductTemplates.Count - 1)
                        {
                            var j = 0;
                            toList = ControlHelper.GetChildObjects<TextBox>(ModifyProductListBox.ItemContainerGenerator.ContainerFromItem(ModifyProductListBox.Items[j]), "");
                            template = _observedWrapperProductTemplates[j];
                        }
                        else
                        {
                            var j = i + 1;
                            toList = ControlHelper.GetChildObjects<TextBox>(ModifyProductListBox.ItemContainerGenerator.ContainerFromItem(ModifyProductListBox.Items[j]), "");
                            template = _observedWrapperProductTemplates[j];
                        }
                        if (template == null || toList == null)
                            return;
                        if (index >= toList.Count)
                            return;
                        if (toList[index].IsVisible)
                        {
                            toList[index].Focus();
                            return;
                        }
                        if (template.IsPackageMode)
                        {
                            toList[0].Focus();
                        }
                        else if (template.IsWeightMode)
                        {
                            toList[1].Focus();
                        }
                        else
                        {
                            toList[2].Focus();
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                App.log.Error(exception.Message);
                App.log.Error(exception.StackTrace);
            }
        }

        /// <summary>
        /// The first open builds a map of the current rows keyed by ProductTemplateId, so the
        /// picker can show them as selected, and opens it modally with the add/remove and close
        /// callbacks. Once a hidden picker is cached, it is shown again instead of building a new
        /// one.
        /// </summary>
        private void ButtonProduct_OnClick(object sender, RoutedEventArgs e)
        {
            if (_xgSupplyProductWindow == null)
            {
                var colProducts = new Dictionary<string, WrapperProductTemplate>();
                if (_observedWrapperProductTemplates.Count > 0)
                {
                    foreach (var observedWrapperProductTemplate in _observedWrapperProductTemplates)
                    {
                        colProducts.Add(observedWrapperProductTemplate.ProductTemplate.Id, observedWrapperProductTemplate);
                    }
                }
                var addProductWindow = new XGSupplyProductWindow(_ownerWindow, colProducts, DoAddOrRemoveProduct, CloseProductSelectWindow);
                addProductWindow.ShowDialog();
            }
            else
            {
                _xgSupplyProductWindow.DoShow();
            }
        }

        /// <summary>
        /// Picker callback. A selected row is appended with a 1-based SelectedIndex, and a row
        /// already present is ignored. A deselected row is removed, and the remaining rows are
        /// renumbered only if it was not the last one. For example, removing row 2 of 1, 2, 3
        /// leaves 1, 2.
        /// </summary>
        private void DoAddOrRemoveProduct(WrapperProductTemplate wrapperProductTemplate)
        {
            if (wrapperProductTemplate.Selected)
            {
                if(_observedWrapperProductTemplates.Contains(wrapperProductTemplate))
                    return;
                wrapperProductTemplate.SelectedIndex = _observedWrapperProductTemplates.Count + 1;
                _observedWrapperProductTemplates.Add(wrapperProductTemplate);
            }
            else
            {
                if (_observedWrapperProductTemplates.IndexOf(wrapperProductTemplate) == _observedWrapperProductTemplates.Count - 1)
                {
                    _observedWrapperProductTemplates.Remove(wrapperProductTemplate);
                }
                else
                {
                    _observedWrapperProductTemplates.Remove(wrapperProductTemplate);
                    ResetIndex();
                }
            }
        }

        /// <summary>
        /// Renumbers from 1 in collection order; an empty collection is left as is.
        /// </summary>
        private void ResetIndex()
        {
            if (_observedWrapperProductTemplates.Count > 0)
            {
                var i = 1;
                foreach (var wrapperProductTemplate in _observedWrapperProductTemplates)
                {
                    wrapperProductTemplate.SelectedIndex = i;
                    i++;
                }
            }
        }

        /// <summary>
        /// Close callback from the picker. While rows exist, the window is only hidden and cached
        /// for reuse; with no rows, it is closed and the cache is dropped.
        /// </summary>
        private void CloseProductSelectWindow(XGSupplyProductWindow supplyProductWindow)
        {   
            if (_observedWrapperProductTemplates.Count > 0)
            {
                _xgSupplyProductWindow = supplyProductWindow;
                _xgSupplyProductWindow.DoHide();
            }
            else if (supplyProductWindow != null)
            {
                supplyProductWindow.DoClose();
                _xgSupplyProductWindow = null;
            }
        }

        private void CountOrPrice_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Any edit to a row's count, weight or price refreshes the totals without touching the
            // header fields.
            ResetModifyTotalInfo(false);
        }

        /// <summary>
        /// IsJh documents use the Gs panel and all others use the Hz panel. The two panels share
        /// the same read-only row collection.
        /// </summary>
        private void ResetNormalPanel()
        {
            if (_selectedObservedSupply.IsJh)
            {
                GsNormalDockPanel.Visibility = Visibility.Visible;
                HzNormalDockPanel.Visibility = Visibility.Collapsed;
            }
            else
            {
                GsNormalDockPanel.Visibility = Visibility.Collapsed;
                HzNormalDockPanel.Visibility = Visibility.Visible;
            }
        }
    }
}
