/*
 * Shows one crate document (the crate deposit or crate return lines and their summary) and lets
 * the user print it, void it, or edit its lines and send the edited copy on to a cashier window.
 * InitBasket loads a document into two observable collections that drive the page's two list
 * boxes. One holds the read-only lines and the other holds editable wrappers used only in modify
 * mode. The void flow and the modify flow both call the server on a background task with a loading
 * window shown. Results go back to the host through IOrderPageOutInterface, and ResetAfterModify
 * is the public entry that takes the outcome of an edit back into the page.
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
using ValriRa.basket.model;
using ValriRa.basket.window;
using ValriRa.common;
using ValriRa.common.byenum;
using ValriRa.common.cache;
using ValriRa.common.interface1;
using ValriRa.common.utils;
using ValriRa.confirm.window;
using ValriRa.pay.model;
using ValriRa.print.model;
using ValriRa.print.utils;
using ValriRa.result;
using ValriRa.vip.model;
using ValriRa.vip.service;

namespace ValriRa.basket.page
{
    /// <summary>
    /// BasketOrderPage.xaml 的交互逻辑
    /// </summary>
    public partial class BasketOrderPage : Page
    {

        /// <summary>
        /// Read-only lines of the current document, bound once in the constructor to
        /// BasketItemListBox; later code clears and refills it rather than replacing it.
        /// </summary>
        private readonly ObservableCollection<BasketItem> _observedBasketItems = new ObservableCollection<BasketItem>();

        /// <summary>
        /// Editable wrappers of the lines, bound to ModifyProductListBox; it is filled only while
        /// modify mode is open and cleared each time ResetModify runs.
        /// </summary>
        private readonly ObservableCollection<ModifiableBasketItem> _observedModifiableBasketItems = new ObservableCollection<ModifiableBasketItem>();

        /// <summary>
        /// The document currently shown; null until InitBasket is given a document, and every
        /// button handler returns early while it is null.
        /// </summary>
        private Basket _observedBasket;

        /// <summary>
        /// Re-entry guard for DoZf: set before the void request is awaited and cleared in its
        /// finally block, so a second submit during the request returns at once.
        /// </summary>
        private volatile bool _onZf = false;

        /// <summary>
        /// True for return-type documents (TY, XTTY), false for SY and XSSY; it flips the sign of
        /// counts and money when an edited copy is built, and for any other type it keeps its
        /// previous value.
        /// </summary>
        private bool _isTy;

        /// <summary>
        /// Window used as the owner of every dialog and loading window this page opens, and
        /// re-activated after an edit completes.
        /// </summary>
        private readonly Window _ownerWindow;

        /// <summary>
        /// Host callbacks that tell the owner the document was voided, changed or needs reloading.
        /// </summary>
        private readonly IOrderPageOutInterface<Basket> _outInterface;

        /// <summary>
        /// The owner window and the host callbacks must be supplied here because every handler uses
        /// them.
        /// </summary>
        public BasketOrderPage(Window ownerWindow, IOrderPageOutInterface<Basket> outInterface)
        {
            InitializeComponent();
            _ownerWindow = ownerWindow;
            _outInterface = outInterface;
            // The collections are attached once as ItemsSource, so the lists update through
            // collection change notifications alone.
            BasketItemListBox.ItemsSource = _observedBasketItems;
            ModifyProductListBox.ItemsSource = _observedModifiableBasketItems;
        }

        /// <summary>
        /// Modify mode is detected from the visibility of the edit panel that ResetModify toggles,
        /// so no separate flag is kept.
        /// </summary>
        public bool OnModifyMode()
        {
            return ModifyDockPanel.IsVisible;
        }

        /// <summary>
        /// Replaces what the page shows with the given document, numbering its lines for display.
        /// </summary>
        public void InitBasket(Basket basket)
        {
            _observedBasket = basket;
            BasketSummaryControl.Basket = basket;
            _observedBasketItems.Clear();
            _observedModifiableBasketItems.Clear();
            // Both lists and the summary are cleared before this check, so passing null leaves an
            // empty page.
            if (basket == null) return;
            // The document type decides whether the page treats the document as a deposit or a
            // return, and a return also relabels the edit panel's count caption.
            if (_observedBasket.DocumentType == "SY" || _observedBasket.DocumentType == "XSSY")
            {
                _isTy = false;
            }
            else if (_observedBasket.DocumentType == "TY" || _observedBasket.DocumentType == "XTTY")
            {
                _isTy = true;
                ModifyBasketCountTextBlock.Text = "退筐:";
            }

            // Index2 is a 1-based display number: a document with three lines gets 1, 2 and 3 in
            // list order.
            var i = 1;
            foreach (var basketItem in _observedBasket.BasketItemList)
            {
                basketItem.Index2 = i;
                ++i;
                _observedBasketItems.Add(basketItem);
            }
        }



        /// <summary>
        /// Prints the shown document as it is, with the member's current account balance read
        /// synchronously from VipService.
        /// </summary>
        private void BasketSummaryControl_OnPrintClick(object sender, RoutedEventArgs e)
        {
            if (_observedBasket == null) return;

            if (!PrintUtils.CanPrint(_ownerWindow)) return;//暂时不能打印

            // The third argument to PrintBasket is false here and true in DoZf, where the document
            // has just been voided.
            var accountBalance = VipService.SelectAccountBalance(_observedBasket.VipId);
            PrintUtils.PrintBasket(_observedBasket, accountBalance, false);
        }

        /// <summary>
        /// Void entry point: both the sale and the void permission are required, then a confirm
        /// dialog collects an optional reason.
        /// </summary>
        private void BasketSummaryControl_OnZFClick(object sender, RoutedEventArgs e)
        {
            if (_observedBasket == null) return;

            if (!PermissionEnum.Check(PermissionEnum.Sale, _ownerWindow, true) || !PermissionEnum.Check(PermissionEnum.Zf, _ownerWindow, true)) return;

            //弹框
            var confirmWithDescriptionWindow = new ConfirmWithDescriptionWindow("确认作废该单据吗？", _ownerWindow);
            // DoZf receives the reason typed in the dialog when its submit button is clicked; the
            // dialog is modal, so this handler waits until it closes.
            confirmWithDescriptionWindow.SubmitButtonClick += DoZf;
            confirmWithDescriptionWindow.ShowDialog();

        }
        /// <summary>
        /// Sends the void request, optionally prints a void slip, and reports the outcome to the
        /// host in the finally block. cancelSuccess leads to ZfSuccess and onSync leads to
        /// ReloadEntity; only one of them is called, with success checked first.
        /// </summary>
        private async void DoZf(string desc)
        {
            Boolean cancelSuccess = false;

            Boolean onSync = false;
            // The check comes before any work, so a second call while one is in flight shows no
            // dialog and sends nothing.
            if (_onZf) return;//同时只允许一个请求
            _onZf = true;
            try
            {
                PostBasket postBasket = new PostBasket();
                postBasket.Id = _observedBasket.Id;
                // A blank or whitespace reason is sent as null, otherwise trimmed.
                postBasket.Description = StringUtils.GetNullIfNullOrWhiteSpaceAndTrim(desc);

                LoadingWindow.Current.Show(_ownerWindow);
                // The HTTP call runs on a pool thread so the UI stays responsive; execution
                // resumes on the UI thread, where the loading window and dialogs are used.
                Result<Basket> result = await Task.Run(() =>
                {
                    return ByHttpClient.Delete<Basket>("/tenant/baskets", postBasket, null, true);
                });
                LoadingWindow.Current.Hide();

                // Code "1" means the server voided the document; any other code goes to the error
                // branch and is shown by HandleErrorMessage.
                if (result.Code == "1")
                {

                    try
                    {
                        //作废成功后打印
                        if (PrintUtils.HasEnablePrint() && PrintConfig.IsPrintItem("print_ytk") && PrintConfig.IsPrintItem("print_zf") && result.Data != null)
                        {
                            //获取账户余额
                            Basket resultBasket = result.Data;
                            // The void time on the slip comes from the returned document when
                            // present; otherwise the server time string of the response is parsed.
                            DateTime rejectedTime;
                            if (resultBasket.RejectedTime.HasValue)
                                rejectedTime = resultBasket.RejectedTime.GetValueOrDefault();
                            else
                                rejectedTime = DateTime.Parse(result.SysTime);

                            // The balance comes from the response's extra data when the server
                            // supplies it, which avoids a second call; otherwise it is fetched
                            // from VipService.
                            decimal accountBalance = 0m;
                            if (result.Others != null && result.Others.ContainsKey("accountBalance"))
                                accountBalance = Convert.ToDecimal(result.Others["accountBalance"]);
                            else
                                accountBalance = VipService.SelectAccountBalance(_observedBasket.VipId);
                            _observedBasket.RejectedEmployeeName = TenantInfoCache.Employee.EmployeeName;
                            _observedBasket.RejectedDescription = postBasket.Description;
                            _observedBasket.RejectedTime = new DateTime?(rejectedTime);
                            // The shown document is changed in place before printing: rejecting
                            // employee, reason and time are filled in, and the type is mapped to
                            // SYFJ for deposit types or TYFJ for anything else, so the slip is
                            // printed under that type.
                            _observedBasket.DocumentType = (_observedBasket.DocumentType == "XSSY" || _observedBasket.DocumentType == "SY") ? "SYFJ" : "TYFJ";
                            PrintUtils.PrintBasket(_observedBasket, accountBalance, true);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A print failure is only logged; the void already succeeded, so the
                        // success message and the ZfSuccess call still follow.
                        App.log.Error(ex.Message);
                        App.log.Error(ex.StackTrace);
                    }

                    new MessageWindow("作废成功！", false, false, _ownerWindow, MessageType.Success).ShowDialog(false, true, 0);
                    cancelSuccess = true;
                }
                else
                {
                    // For this sync code the "state" value decides the outcome: state 0 is handled
                    // as a success and state 9 makes the host reload the entity. The error message
                    // is still shown in both cases.
                    if (result.Code == "sync.000001")
                    {
                        if (result.Others != null && result.Others.ContainsKey("state"))
                        {
                            object obj = result.Others["state"];
                            try
                            {
                                // The state is converted through a string so that any numeric or
                                // text form is accepted; a value that cannot be parsed is logged
                                // and leaves both flags false.
                                int num = Convert.ToInt32(Convert.ToString(obj));
                                if (num == 0) cancelSuccess = true;//有的单据已作废 有的未作废 按成功处理
                                else if (num == 9) onSync = true;
                            }
                            catch (Exception ex)
                            {
                                App.log.Error(ex.Message);
                                App.log.Error(ex.StackTrace);
                            }
                        }

                    }

                    ByHttpClient.HandleErrorMessage(result, _ownerWindow, false);
                }


            }
            finally
            {
                // Hidden again here so the loading window does not stay open if the request throws
                // before the earlier Hide.
                LoadingWindow.Current.Hide();
                // The host is told only after the loading window is hidden and before the guard is
                // released.
                if (cancelSuccess) _outInterface.ZfSuccess(false);
                else if (onSync) _outInterface.ReloadEntity();
                _onZf = false;
            }
        }


        /// <summary>
        /// Opens modify mode after local checks and a server-side check, copying each line into an
        /// editable wrapper. Documents tied to a sale or a return (XSSY, XTTY) are refused with a
        /// message.
        /// </summary>
        private async void BasketSummaryControl_OnXGClick(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_observedBasket != null)
                {
                    if (_observedBasket.DocumentType == "XSSY")
                    {
                        new MessageWindow("该单据关联销售单据，此处不能修改！", false, false, _ownerWindow, MessageType.Info).ShowDialog(false, true, 0);
                        return;
                    }
                    if (_observedBasket.DocumentType == "XTTY")
                    {
                        new MessageWindow("该单据关联退货单据，此处不能修改！", false, false, _ownerWindow, MessageType.Info).ShowDialog(false, true, 0);
                        return;
                    }
                    //check validate
                    if (!IsBasketItemValidBeforeModify(_observedBasket.BasketItemList) ||
                        string.IsNullOrWhiteSpace(_observedBasket.VipId) || !_observedBasket.CreatedTime.HasValue)
                    {
                        new MessageWindow("数据异常！", false, false, _ownerWindow, MessageType.Info).ShowDialog(false, true, 0);
                        return;
                    }
                    // Permissions are checked after the data checks, so a document with bad data
                    // reports "数据异常" even to a user without edit rights.
                    if (!PermissionEnum.Check(PermissionEnum.Sale, _ownerWindow, true) || !PermissionEnum.Check(PermissionEnum.OrderEdit, _ownerWindow, true)) return;

                    try
                    {
                        LoadingWindow.Current.Show(_ownerWindow);
                        var result = await Task.Run(() =>
                        {
                            // Asks the server whether this document may be edited, using its type
                            // and id in the path; any code other than "1" shows the server's
                            // message and keeps the page in normal mode.
                            return ByHttpClient.Get<Dictionary<string, object>>(
                                $"/tenant/docs/{_observedBasket.DocumentType}/{_observedBasket.Id}/check/9", null, true);
                        });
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
                        // The finally runs on every path, including the early return, so the
                        // loading window is never left open by this block.
                        LoadingWindow.Current.Hide();
                    }

                    // The note box starts with the current note, which ButtonCashier_OnClick later
                    // compares against to detect a change.
                    DescriptionTextBox.Text = _observedBasket.Description;

                    var basketItems = _observedBasket.BasketItemList;

                    //进入修改模式
                    ResetModify(true);
                    // ResetModify has just emptied the editable list, so the wrappers built here
                    // are the only rows, in the original line order.
                    foreach (var basketItem in basketItems)
                    {
                        _observedModifiableBasketItems.Add(new ModifiableBasketItem(basketItem));
                    }

                    ResetModifyTotalInfo();



                }

            }
            catch (Exception ex)
            {
                App.log.Error(ex.Message);
                App.log.Error(ex.StackTrace);
            }


        }
        /// <summary>
        /// Switches between the normal panel and the edit panel and always discards any editable
        /// rows. Summary buttons are hidden while editing so print, void and edit cannot be started
        /// from inside modify mode.
        /// </summary>
        private void ResetModify(bool isModify)
        {
            _observedModifiableBasketItems.Clear();

            NormalDockPanel.Visibility = isModify ? Visibility.Collapsed : Visibility.Visible;
            ModifyDockPanel.Visibility = isModify ? Visibility.Visible : Visibility.Collapsed;
            BasketSummaryControl.ShowHideButtons(!isModify);


        }

        /// <summary>
        /// Recomputes the edit panel totals from every editable row. For example, rows with counts
        /// 3 and 2 and line totals 15 and 7.5 give a count of 5 and a money total of 22.5 before
        /// formatting.
        /// </summary>
        private void ResetModifyTotalInfo()
        {
            decimal totalCount = 0;
            decimal totalMoney = 0;
            foreach (var item in _observedModifiableBasketItems)
            {
                totalCount += item.Count;
                totalMoney += item.TotalMoney;
            }

            // The count is shown with up to four decimals and the money with exactly two, and
            // ButtonCashier_OnClick parses this money text back as the total it sends.
            ModifyTotalCount.Text = MathCalculateUtil.ToString(totalCount, "0.####");
            ModifyTotalMoney.Text = MathCalculateUtil.RoundAsStringWithDecimalExactly(totalMoney, 2);
        }

        /// <summary>
        /// Validates the edited rows, checks that something actually changed, and builds a new
        /// document that a BasketCashierWindow then takes over.
        /// </summary>
        private void ButtonCashier_OnClick(object sender, RoutedEventArgs e)
        {
            //check权限
            if (!PermissionEnum.Check(PermissionEnum.Sale, _ownerWindow, true)) return;

            // An edit with no rows is refused before any row checks run.
            if (_observedModifiableBasketItems.Count == 0)
            {
                new MessageWindow("无押筐！", false, false, _ownerWindow, MessageType.Info).ShowDialog(false, true, 0);
                return;
            }


            // Row index of the wrapper being checked, used by CheckCount and CheckPrice to focus
            // the offending text box.
            var i = 0;
            // A different row count already counts as a change, in which case the loop below only
            // validates rows and skips the comparisons.
            bool basketItemHasModified = _observedModifiableBasketItems.Count != _observedBasket.BasketItemList.Count;
            foreach (var modifiableBasketItem in _observedModifiableBasketItems)
            {
                if (!CheckCount(modifiableBasketItem, i, _isTy ? "请填写退筐个数！" : "请填写押筐个数！", _isTy ? "退筐个数不能为0！" : "押筐个数不能为0！")) return;
                if (!CheckPrice(modifiableBasketItem, i)) return;

                i++;
                // Validation still runs for every remaining row after a change has been found;
                // only the comparison is skipped.
                if (basketItemHasModified) continue;
                if (modifiableBasketItem.BasketItem.BasketPrice != modifiableBasketItem.Price) basketItemHasModified = true;
                else if (modifiableBasketItem.BasketItem.BasketCount != modifiableBasketItem.Count) basketItemHasModified = true;

            }

            // Reached only when row count, every price and every count match the original.
            if (!basketItemHasModified)
            {
                // When counts and prices are unchanged, a note that differs from the original
                // still counts as a change. A null original note compares as "" so that an empty box
                // counts as unchanged (the Description setter keeps a blank note as null).
                var description = DescriptionTextBox.Text.Trim();//fp-1492 关联订单 有修改备注 可以正常保存
                if (description == (_observedBasket.Description ?? ""))
                {
                    new MessageWindow(_isTy ? "退筐信息无修改！" : "押筐信息无修改！", false, false, _ownerWindow, MessageType.Info).ShowDialog(false, true, 0);
                    return;
                }
            }


            // The total is read back from the displayed text, not recomputed from the rows.
            var totalMoney = Convert.ToDecimal(ModifyTotalMoney.Text);
            // The limit is 9,999,999.99. The check uses the displayed total, so the value compared
            // is the one rounded to two places.
            if (totalMoney > Constants.MaxPayMoney)
            {
                new MessageWindow("金额过大  请分步操作！", false, false, _ownerWindow, MessageType.Info).ShowDialog(false, true, 0);
                return;
            }


            //非会员 按零售客户余额显示
            //判断是否押金余额支付 且 是否是会员
            bool isVip = _observedBasket.VipCode != "0000";
            // Stays null for a non-member document, or when the fetched member carries the code
            // "0000".
            Vip vip = null;
            if (isVip)
            {
                //订单--会员--押金余额支付
                Result<Vip> result = ByHttpClient.Get<Vip>("/tenant/vips/" + _observedBasket.VipId, null, true);
                // A failed member lookup ends the handler silently, and no cashier window is
                // opened.
                if (result.Code == "1")
                {
                    if (result.Data.VipCode != "0000")
                    {
                        vip = result.Data;
                        if (_observedBasket.PayList != null)
                        {
                            foreach (Pay pay in _observedBasket.PayList)
                            {
                                if (pay.PayMode == PayModeEnum.YE.Code || pay.PayMode == PayModeEnum.SZ.Code)
                                {
                                    // Money already paid on this document from the account balance
                                    // (YE or SZ pay mode) is added back, so the cashier sees what
                                    // the member could spend on the edited document. For example,
                                    // a balance of 100 with an earlier YE payment of 30 becomes
                                    // 130.
                                    vip.AccountBalance = new decimal?(MathCalculateUtil.Round(vip.AccountBalance.GetValueOrDefault() + pay.Money.GetValueOrDefault(), 2));
                                }
                            }
                        }
                    }
                }
                else
                {
                    return;
                }
            }




            // The edited copy keeps the original id, type, code and recorded time, so it describes
            // the same document with new lines and totals.
            var modifiedBasket = new Basket
            {
                Id = _observedBasket.Id,
                DocumentType = _observedBasket.DocumentType,
                BasketItemList = new List<BasketItem>(),
                BasketMoney = _isTy ? -totalMoney : totalMoney,
                Description = StringUtils.GetNullIfNullOrWhiteSpaceAndTrim(DescriptionTextBox.Text),
                BasketCode = _observedBasket.BasketCode,
                RecordedTime = _observedBasket.RecordedTime
            };
            // Sum of the row counts before any sign is applied; for a return document the document
            // count and money are stored as negatives, like each line.
            var totalBasketCount = 0;
            foreach (var modifiableBasketItem in _observedModifiableBasketItems)
            {
                var basketItem = modifiableBasketItem.BasketItem;
                var modifiedBasketItem = new BasketItem()
                {
                    ProductId = basketItem.ProductId,
                    BasketCount = _isTy ? -modifiableBasketItem.Count : modifiableBasketItem.Count,
                    BasketPrice = modifiableBasketItem.Price,
                    BasketMoney = _isTy ? -modifiableBasketItem.TotalMoney : modifiableBasketItem.TotalMoney
                };
                // Each line is sent with a negated count and money for return documents. For
                // example, a return row of 4 crates with a line total of 20 becomes -4 and -20.
                totalBasketCount += modifiableBasketItem.Count;





                modifiedBasket.BasketItemList.Add(modifiedBasketItem);
            }
            // The document count is set after the loop because it depends on every row, and it
            // follows the same sign rule as the lines.
            modifiedBasket.BasketCount = _isTy ? -totalBasketCount : totalBasketCount;
            modifiedBasket.Description = DescriptionTextBox.Text.Trim();
            modifiedBasket.EmployeeName = _observedBasket.EmployeeName;
            modifiedBasket.EmployeeCode = _observedBasket.EmployeeCode;

            // The window is shown modelessly, so this handler returns at once. The page is handed
            // to the window, and ResetAfterModify is the public method that takes a modified
            // basket and outcome flags back into the page.
            new BasketCashierWindow(_ownerWindow, this, modifiedBasket, vip, true, null).Show();





        }

        /// <summary>
        /// Returns false after showing a message when the row's count text is blank (msg1) or its
        /// count is not positive (msg2). The blank check comes first so an empty box gets its own
        /// message, and in both cases focus moves to the row's first text box.
        /// </summary>
        private bool CheckCount(ModifiableBasketItem modifiableBasketItem, int i, string msg1, string msg2)
        {
            if (string.IsNullOrWhiteSpace(modifiableBasketItem.CountAsString))
            {
                new MessageWindow(msg1, false, false, _ownerWindow, MessageType.Info).ShowDialog(false, true, 0);
                try
                {
                    // The first TextBox found in the row's container is taken as the count box; if
                    // the container or box cannot be found, the error is only logged and the check
                    // still fails.
                    var childObjects = ControlHelper.GetChildObjects<TextBox>(ModifyProductListBox.ItemContainerGenerator.ContainerFromItem(ModifyProductListBox.Items[i]), "");
                    childObjects[0].Focus();
                }
                catch (Exception ex)
                {
                    App.log.Error(ex.StackTrace);
                    App.log.Error(ex.Message);
                }
                return false;
            }
            // A zero or negative count is refused, so every row sent to the cashier has a positive
            // count before any sign flip.
            if (modifiableBasketItem.Count <= 0)
            {
                new MessageWindow(msg2, false, false, _ownerWindow, MessageType.Info).ShowDialog(false, true, 0);
                try
                {
                    var childObjects = ControlHelper.GetChildObjects<TextBox>(ModifyProductListBox.ItemContainerGenerator.ContainerFromItem(ModifyProductListBox.Items[i]), "");
                    childObjects[0].Focus();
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
        /// Only a blank price is refused; a price of zero passes, and on failure focus goes to the
        /// row's second text box.
        /// </summary>
        private bool CheckPrice(ModifiableBasketItem modifiableBasketItem, int i)
        {
            if (string.IsNullOrWhiteSpace(modifiableBasketItem.PriceAsString))
            {
                new MessageWindow(_isTy ? "请填写退筐单价！" : "请填写押筐单价！", false, false, _ownerWindow, MessageType.Info).ShowDialog(false, true, 0);
                try
                {
                    var childObjects = ControlHelper.GetChildObjects<TextBox>(ModifyProductListBox.ItemContainerGenerator.ContainerFromItem(ModifyProductListBox.Items[i]), "");
                    childObjects[1].Focus();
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
        /// Leaves modify mode without sending anything: the editable rows are dropped and the
        /// normal panel returns.
        /// </summary>
        private void ButtonQX_OnClick(object sender, RoutedEventArgs e)
        {
            ResetModify(false);
        }

        /// <summary>
        /// A missing list fails the check, an empty list passes, and a line lacking either its
        /// price or its count fails.
        /// </summary>
        private bool IsBasketItemValidBeforeModify(List<BasketItem> basketItems)
        {
            if (basketItems == null) return false;
            foreach (BasketItem basketItem in basketItems)
            {
                if (!basketItem.BasketPrice.HasValue) return false;
                if (!basketItem.BasketCount.HasValue) return false;
            }
            return true;
        }

        /// <summary>
        /// Totals are recomputed on every text change in a row, so the edit panel always reflects
        /// what is typed.
        /// </summary>
        private void Count_TextChanged(object sender, TextChangedEventArgs e)
        {
            ResetModifyTotalInfo();
        }


        /// <summary>
        /// Applies the result of an edit, checking the flags in a fixed order: isZf makes the host
        /// remove the current entry, isFresh leaves modify mode and reloads, and isReset returns at
        /// once with modify mode still open. A null result also leaves the page in modify mode;
        /// otherwise the returned basket replaces the shown one.
        /// </summary>
        public void ResetAfterModify(Basket modifiedResultBasket, bool isZf, bool isFresh, bool isReset)
        {
            _ownerWindow.Activate();
            _ownerWindow.Focus();
            // Voiding wins over every other flag, and the page itself is left untouched because
            // the host removes and reloads the entry.
            if (isZf)
            {
                _outInterface.RemoveCurrentAndReload();
                return;
            }
            // The page drops its edits and lets the host fetch the entity again instead of using
            // modifiedResultBasket.
            if (isFresh)
            {
                ResetModify(false);
                _outInterface.ReloadEntity();
                return;
            }


            if (isReset)//result.Code == "1" isReset=1 已在支付页面提示
            {
                return;
            }
            // Without a returned document there is nothing to display, so the edit panel stays
            // open.
            if (modifiedResultBasket == null) return;
            ResetModify(false);

            //填充属性
            modifiedResultBasket.VipId = _observedBasket.VipId;
            // Member, creation time and employee fields are copied over from the document being
            // replaced, so the new one keeps showing the same member and employee.
            modifiedResultBasket.CreatedTime = _observedBasket.CreatedTime;
            modifiedResultBasket.VipCode = _observedBasket.VipCode;
            modifiedResultBasket.VipName = _observedBasket.VipName;
            modifiedResultBasket.VipMobilePhone = _observedBasket.VipMobilePhone;
            modifiedResultBasket.EmployeeCode = _observedBasket.EmployeeCode;
            modifiedResultBasket.EmployeeName = _observedBasket.EmployeeName;

            // Lines are renumbered from 1 in the same way as InitBasket.
            _observedBasketItems.Clear();
            var i = 1;
            foreach (var basketItem in modifiedResultBasket.BasketItemList)
            {
                basketItem.Index2 = i;
                _observedBasketItems.Add(basketItem);
                ++i;
            }
            _observedBasket = modifiedResultBasket;
            // Setting null before the new document makes the summary control see a change of value
            // even when its setter would ignore an unchanged reference.
            BasketSummaryControl.Basket = null;
            BasketSummaryControl.Basket = _observedBasket;

            // The host is told last, after the page already shows the updated document.
            _outInterface.EntityUpdated(_observedBasket);

        }



        /// <summary>
        /// Keyboard navigation between the two text boxes of each edit row; every key it handles is
        /// marked handled, and any lookup failure is only logged.
        /// </summary>
        private void TextBox_OnKeyDown(object sender, KeyEventArgs e)
        {

            try
            {
                // Spaces cannot be typed into the count or price boxes.
                if (e.Key == Key.Space)
                {
                    e.Handled = true;
                    return;
                }


                var textbox = (TextBox)sender;


                // The real keyboard state is checked, not e.Key, so Return and Tab both move
                // focus.
                if (Keyboard.IsKeyDown(Key.Return) || Keyboard.IsKeyDown(Key.Tab))
                {
                    e.Handled = true;

                    var modifiableBasketItem = textbox.Tag as ModifiableBasketItem;
                    if (modifiableBasketItem == null)
                    {
                        return;
                    }
                    var i = _observedModifiableBasketItems.IndexOf(modifiableBasketItem);

                    var childObjects = ControlHelper.GetChildObjects<TextBox>(ModifyProductListBox.ItemContainerGenerator.ContainerFromItem(ModifyProductListBox.Items[i]), "");
                    // Return or Tab in a row's first box moves to its second box. From the second
                    // box it moves to the next row's first box, and from the last row it wraps to
                    // the first row.
                    if (childObjects[0] == textbox)
                    {
                        childObjects[1].Focus();
                        return;
                    }


                    // With a single row this sends focus back to that row's first box.
                    if (i != _observedModifiableBasketItems.Count - 1)
                    {
                        ++i;
                        var childObjects2 = ControlHelper.GetChildObjects<TextBox>(ModifyProductListBox.ItemContainerGenerator.ContainerFromItem(ModifyProductListBox.Items[i]), "");
                        childObjects2[0].Focus();
                    }
                    else
                    {
                        var childObjects2 = ControlHelper.GetChildObjects<TextBox>(ModifyProductListBox.ItemContainerGenerator.ContainerFromItem(ModifyProductListBox.Items[0]), "");
                        childObjects2[0].Focus();
                    }
                }
                else if (Keyboard.IsKeyDown(Key.Up))
                {
                    e.Handled = true;
                    // Up and Down do nothing when only one row exists.
                    if (_observedModifiableBasketItems.Count == 1) return;
                    var modifiableBasketItem = textbox.Tag as ModifiableBasketItem;
                    if (modifiableBasketItem == null)
                    {
                        return;
                    }
                    var i = _observedModifiableBasketItems.IndexOf(modifiableBasketItem);

                    var childObjects = ControlHelper.GetChildObjects<TextBox>(ModifyProductListBox.ItemContainerGenerator.ContainerFromItem(ModifyProductListBox.Items[i]), "");

                    // j keeps the column, 0 for the count box and 1 for the price box, so vertical
                    // moves stay in the same column.
                    var j = 0;
                    if (childObjects[1] == textbox)
                    {
                        j = 1;
                    }
                    // Up from the first row wraps to the last row.
                    if (i == 0)
                    {
                        i = _observedModifiableBasketItems.Count - 1;
                        var childObjects2 = ControlHelper.GetChildObjects<TextBox>(ModifyProductListBox.ItemContainerGenerator.ContainerFromItem(ModifyProductListBox.Items[i]), "");
                        childObjects2[j].Focus();
                    }
                    else
                    {
                        --i;
                        var childObjects2 = ControlHelper.GetChildObjects<TextBox>(ModifyProductListBox.ItemContainerGenerator.ContainerFromItem(ModifyProductListBox.Items[i]), "");
                        childObjects2[j].Focus();
                    }
                }
                else if (Keyboard.IsKeyDown(Key.Down))
                {
                    e.Handled = true;

                    if (_observedModifiableBasketItems.Count == 1) return;
                    var modifiableBasketItem = textbox.Tag as ModifiableBasketItem;
                    if (modifiableBasketItem != null)
                    {
                        var i = _observedModifiableBasketItems.IndexOf(modifiableBasketItem);

                        var childObjects = ControlHelper.GetChildObjects<TextBox>(ModifyProductListBox.ItemContainerGenerator.ContainerFromItem(ModifyProductListBox.Items[i]), "");

                        var j = 0;
                        if (childObjects[1] == textbox)
                        {
                            j = 1;
                        }
                        // Down from the last row wraps to the first row.
                        if (i == _observedModifiableBasketItems.Count - 1)
                        {
                            i = 0;
                            var childObjects2 = ControlHelper.GetChildObjects<TextBox>(ModifyProductListBox.ItemContainerGenerator.ContainerFromItem(ModifyProductListBox.Items[i]), "");
                            childObjects2[j].Focus();
                        }
                        else
                        {
                            ++i;
                            var childObjects2 = ControlHelper.GetChildObjects<TextBox>(ModifyProductListBox.ItemContainerGenerator.ContainerFromItem(ModifyProductListBox.Items[i]), "");
                            childObjects2[j].Focus();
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
        /// Executing the bound command has no effect on this page.
        /// </summary>
        private void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {

        }

        /// <summary>
        /// CanExecute is left at its default of false and marking the event handled stops the query
        /// from routing further, so the bound command stays disabled while this page handles it.
        /// </summary>
        private void CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.Handled = true;
        }





    }
}
