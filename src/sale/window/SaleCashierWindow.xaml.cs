/*
 * Takes payment for a new sale and posts it. The window edits the customer's expense lines and
 * basket returns handed in by the caller. Every change to them, or to the rounding-off box, runs
 * ResetMoney, which calls SaleCashier.Settle to refill the sale's totals and then updates the
 * amount due, the split amounts and the change. Confirm_OnClick checks the rounding-off and the
 * ways of paying, writes the customer and the pay lines onto the sale, posts it, prints it, closes
 * and calls CashierSuccess. SaleCashier keeps the money rules apart from any window, including
 * MakeSale, which builds the sale from the cart.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ValriRa.app;
using ValriRa.basket.model;
using ValriRa.common;
using ValriRa.common.byenum;
using ValriRa.common.utils;
using ValriRa.confirm.window;
using ValriRa.main.window;
using ValriRa.pay.model;
using ValriRa.print.model;
using ValriRa.print.utils;
using ValriRa.product.model;
using ValriRa.result;
using ValriRa.sale.model;
using ValriRa.vip.model;

namespace ValriRa.sale.window
{
    /// <summary>
    /// 收银: takes payment for a sale built by the sale screen or from a held order (PendingSaleId
    /// set), with the customer's expense lines (only without consignment goods) and basket returns
    /// (only when baskets are allowed), posts it to /tenant/sales and prints it.
    /// </summary>
    public partial class SaleCashierWindow : Window
    {
        public delegate void CashierSuccessDelegate(Sale sale);

        /// <summary>
        /// Called after the sale was stored and this window closed: the sale screen clears its
        /// cart, the held-order list drops the order.
        /// </summary>
        public CashierSuccessDelegate CashierSuccess;

        /// <summary>
        /// When true, the expense panel is hidden and ResetMoney passes null expense lines to
        /// Settle, so the sale carries no expense lines.
        /// </summary>
        private readonly bool _containsConsignment;
        private readonly SaleTenantConfig _saleTenantConfig;
        private readonly Sale _sale;
        private readonly Vip _vip;
        /// <summary>
        /// These are the caller's collections, or new empty ones when the caller passes null; the
        /// window adds baskets to them and removes baskets from them directly.
        /// </summary>
        private readonly ObservableCollection<VipSzItem> _vipSzItems;
        private readonly ObservableCollection<BasketModel> _basketModels;
        private readonly BasketCashierModel _cashierModel = new BasketCashierModel();
        /// <summary>
        /// The dimming window that ShowDialog puts between the caller and this one; DoClose reaches
        /// it through Owner.
        /// </summary>
        private ShadeWindow _shadeWindow;
        /// <summary>
        /// Set only around the post, so a second Enter while the post is running is ignored.
        /// </summary>
        private bool _isSubmitting;

        public SaleCashierWindow(Window owner, bool containsConsignment, SaleTenantConfig saleTenantConfig, Sale sale, Vip vip,
            ObservableCollection<VipSzItem> vipSzItems, ObservableCollection<BasketModel> basketModels)
        {
            // Owner is needed for the shade window and for DoClose, and the sale and the config
            // are read by every total.
            if (owner == null || sale == null || saleTenantConfig == null)
            {
                throw new Exception("缺少必要的参数！");
            }
            InitializeComponent();
            Owner = owner;
            // The size follows the BasicFontSize resource, e.g. 14 gives 672 by 476, and the
            // window is centred on the primary screen.
            double fontSize = (double)Application.Current.Resources["BasicFontSize"];
            Width = fontSize * 48;
            Height = fontSize * 34;
            Left = (SystemParameters.PrimaryScreenWidth - Width) / 2;
            Top = (SystemParameters.PrimaryScreenHeight - Height) / 2;

            _containsConsignment = containsConsignment;
            _saleTenantConfig = saleTenantConfig;
            _sale = sale;
            _vip = vip;
            _vipSzItems = vipSzItems ?? new ObservableCollection<VipSzItem>();
            _basketModels = basketModels ?? new ObservableCollection<BasketModel>();

            VipNameTextBlock.Text = "客户:" + (vip == null ? "临时客户" : vip.VipName);
            VipBalanceTextBlock.Text = vip == null ? "" : "欠款:" + vip.Ysqk;
            if (_containsConsignment)
            {
                SzPanel.Visibility = Visibility.Collapsed;
            }
            else
            {
                SzItemsControl.ItemsSource = _vipSzItems;
                // Only the lines present now are watched; unlike the baskets, no handler follows
                // lines added to the expense collection later.
                foreach (VipSzItem vipSzItem in _vipSzItems) vipSzItem.PropertyChanged += Line_OnPropertyChanged;
            }
            if (_saleTenantConfig.AllowBasket)
            {
                BasketItemsControl.ItemsSource = _basketModels;
                foreach (BasketModel basketModel in _basketModels) basketModel.PropertyChanged += Line_OnPropertyChanged;
                // Baskets can be added and removed in this window, so the collection handler hooks
                // new lines and unhooks removed ones; DoClose detaches it again because the
                // collection belongs to the caller.
                _basketModels.CollectionChanged += BasketModels_OnCollectionChanged;
            }
            else
            {
                BasketPanel.Visibility = Visibility.Collapsed;
            }

            // Balance and credit are allowed only with a customer, the same rule that the pay
            // buttons and CheckPay use.
            _cashierModel.AllowSz = SaleCashier.IsPayModeAllowed(PayModeEnum.SZ, vip);
            _cashierModel.AllowYe = SaleCashier.IsPayModeAllowed(PayModeEnum.YE, vip);
            List<PayModeEnum> payModes = SaleCashier.AllowedPayModes(vip);
            PayMode1ComboBox.ItemsSource = payModes;
            PayMode2ComboBox.ItemsSource = payModes;
            DataContext = _cashierModel;
            // Starts with a single way of paying, then fills the totals, the amount due and the
            // received box.
            ShowPayMode(false);
            ResetMoney();
        }

        private void Window_OnLoaded(object sender, RoutedEventArgs e)
        {
            // Focus goes to the received box with its text selected, so typing replaces the amount
            // due.
            PayMoneyTextBox.Focus();
            PayMoneyTextBox.SelectAll();
        }

        private void Line_OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any edit to a watched expense or basket line refreshes the totals.
            ResetMoney();
        }

        private void BasketModels_OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
                foreach (BasketModel basketModel in e.NewItems) basketModel.PropertyChanged += Line_OnPropertyChanged;
            if (e.OldItems != null)
                foreach (BasketModel basketModel in e.OldItems) basketModel.PropertyChanged -= Line_OnPropertyChanged;
            // Adding an empty basket line or removing a line also changes the totals.
            ResetMoney();
        }

        private decimal MlMoney
        {
            get
            {
                decimal ml;
                // An empty or unparsable rounding-off counts as 0.
                return decimal.TryParse(MlTextBox.Text, out ml) ? ml : 0m;
            }
        }

        /// <summary>
        /// Recomputes the sale's totals from its lines and shows them; the amount to pay follows.
        /// </summary>
        private void ResetMoney()
        {
            // Expense lines and basket returns are passed only when they are in use, so hidden
            // panels never add to the total.
            SaleCashier.Settle(_sale, _containsConsignment ? null : _vipSzItems, _saleTenantConfig.AllowBasket ? _basketModels : null, MlMoney);
            SaleMoneyTextBlock.Text = MathCalculateUtil.RoundAsStringWithDecimalExactly(_sale.SaleMoney.GetValueOrDefault(), 2);
            BasketMoneyTextBlock.Text = MathCalculateUtil.RoundAsStringWithDecimalExactly(_sale.BasketMoney.GetValueOrDefault(), 2);
            ExtraMoneyTextBlock.Text = MathCalculateUtil.RoundAsStringWithDecimalExactly(_sale.ExtraMoney.GetValueOrDefault(), 2);
            SzMoneyTextBlock.Text = MathCalculateUtil.RoundAsStringWithDecimalExactly(_sale.VipSzMoney.GetValueOrDefault(), 2);
            BasketInMoneyTextBlock.Text = MathCalculateUtil.RoundAsStringWithDecimalExactly(_sale.BasketInMoney.GetValueOrDefault(), 2);
            TotalMoneyTextBlock.Text = MathCalculateUtil.RoundAsStringWithDecimalExactly(_sale.TotalSaleMoney.GetValueOrDefault(), 2);
            // The old amount due is kept to tell whether the split needs resetting below.
            decimal oldRealMoney = _cashierModel.RealMoney;
            _cashierModel.RealMoney = _sale.TotalRealMoney.GetValueOrDefault();
            if (_cashierModel.MultiChecked)
            {
                // When the model's MultiEnabled is false for the new amount, the window goes back
                // to a single way of paying.
                if (!_cashierModel.MultiEnabled)
                {
                    _cashierModel.MultiChecked = false;
                    ShowPayMode(false);
                }
                else if (oldRealMoney != _cashierModel.RealMoney)
                {
                    // Only a changed amount puts the split back on the first way; the parts typed stay.
                    _cashierModel.PayMoney1 = _cashierModel.RealMoneyAsString;
                }
            }
            ResetPayMoney();
        }

        /// <summary>
        /// Cash takes what the customer hands over (the change is shown); any other way pays the
        /// amount exactly.
        /// </summary>
        private void ResetPayMoney()
        {
            // Cash with a positive amount due is the only case where a received amount is typed; a
            // zero or negative amount due, as on a return, is paid exactly.
            bool isCash = _cashierModel.PayMode == PayModeEnum.XJ && _cashierModel.RealMoney > 0;
            _cashierModel.PayMoneyEnabled = isCash;
            // Typed cash is kept unless the box is empty, e.g. 100 stays after the amount due
            // changes from 85 to 90.
            if (!isCash || string.IsNullOrWhiteSpace(PayMoneyTextBox.Text))
            {
                PayMoneyTextBox.Text = _cashierModel.RealMoneyAsString;
            }
            ResetReturnedMoney();
        }

        private void ResetReturnedMoney()
        {
            decimal? change = SaleCashier.ChangeMoney(_cashierModel.RealMoney, PayMoneyTextBox.Text);
            // A short or unparsable received amount shows an empty change rather than 0.
            _cashierModel.ReturnedMoney = change.HasValue ? MathCalculateUtil.RoundAsStringWithDecimalExactly(change.Value, 2) : "";
        }

        private void PayMoneyTextBox_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            string value = InputCheck.MakeDecimalValue(PayMoneyTextBox.Text);
            // Writing the cleaned text back raises this handler again, and that pass computes the
            // change.
            if (value != PayMoneyTextBox.Text)
            {
                PayMoneyTextBox.Text = value;
                PayMoneyTextBox.SelectionStart = PayMoneyTextBox.Text.Length;
                return;
            }
            ResetReturnedMoney();
        }

        private void MlTextBox_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            string value = InputCheck.MakeDecimalValue(MlTextBox.Text);
            if (value != MlTextBox.Text)
            {
                MlTextBox.Text = value;
                MlTextBox.SelectionStart = MlTextBox.Text.Length;
                return;
            }
            // Before loading, the constructor's own ResetMoney already covers the totals.
            if (IsLoaded) ResetMoney();
        }

        private void PayMode_OnClick(object sender, RoutedEventArgs e)
        {
            PayModeEnum payMode = PayModeEnum.FromCode(((FrameworkElement)sender).Tag as string);
            // For a walk-in customer, a way that needs a customer is ignored and the current way
            // stays.
            if (!SaleCashier.IsPayModeAllowed(payMode, _vip)) return;
            _cashierModel.PayMode = payMode;
            PayModeTextBlock.Text = payMode.Name;
            // Switching the way re-applies the cash rule: any other way puts the amount due back
            // in the box.
            ResetPayMoney();
            PayMoneyTextBox.Focus();
            PayMoneyTextBox.SelectAll();
        }

        private void Multi_OnClick(object sender, RoutedEventArgs e)
        {
            // The split only turns on when the model allows it; otherwise ShowPayMode unticks the
            // box again.
            _cashierModel.MultiChecked = MultiCheckBox.IsChecked == true && _cashierModel.MultiEnabled;
            ShowPayMode(_cashierModel.MultiChecked);
            if (_cashierModel.MultiChecked)
            {
                // The split starts as the current way paying the whole amount due.
                _cashierModel.PayMode1 = _cashierModel.PayMode;
                _cashierModel.PayMoney1 = _cashierModel.RealMoneyAsString;
            }
        }

        private void ShowPayMode(bool multi)
        {
            MultiCheckBox.IsChecked = multi;
            _cashierModel.SinglePayModeVisibility = multi ? Visibility.Collapsed : Visibility.Visible;
            _cashierModel.MultiPayModeVisibility = multi ? Visibility.Visible : Visibility.Collapsed;
        }

        private void AddBasket_OnClick(object sender, RoutedEventArgs e)
        {
            // The new line joins the totals through the collection handler.
            _basketModels.Add(new BasketModel());
        }

        private void RemoveBasket_OnClick(object sender, RoutedEventArgs e)
        {
            // The remove button carries its own line in Tag.
            BasketModel basketModel = ((FrameworkElement)sender).Tag as BasketModel;
            if (basketModel != null) _basketModels.Remove(basketModel);
        }

        private async void Confirm_OnClick(object sender, RoutedEventArgs e)
        {
            if (_isSubmitting) return;
            // Totals are recomputed first, so the check and the pays use the current lines and
            // rounding-off.
            ResetMoney();
            decimal realMoney = _cashierModel.RealMoney;
            // The rounding-off must lie between 0 and the size of the total; e.g. a return of -50
            // allows 0 to 50.
            if (MlMoney < 0 || MlMoney > Math.Abs(_sale.TotalSaleMoney.GetValueOrDefault()))
            {
                ShowInfo("抹零金额不能超过总额！");
                MlTextBox.Focus();
                return;
            }

            var pays = new List<KeyValuePair<PayModeEnum, decimal>>(2);
            // The received amount defaults to the amount due; only a single cash payment replaces
            // it with what was handed over.
            decimal receivedMoney = realMoney;
            if (_cashierModel.MultiChecked)
            {
                if (_cashierModel.PayMode1 == null || _cashierModel.PayMode2 == null || _cashierModel.PayMode1 == _cashierModel.PayMode2)
                {
                    ShowInfo("请选择两种不同的支付方式！");
                    return;
                }
                // Unparsable split amounts become 0; both lines are kept, and CheckPay lets a 0
                // amount through.
                decimal money1, money2;
                decimal.TryParse(_cashierModel.PayMoney1, out money1);
                decimal.TryParse(_cashierModel.PayMoney2, out money2);
                pays.Add(new KeyValuePair<PayModeEnum, decimal>(_cashierModel.PayMode1, money1));
                pays.Add(new KeyValuePair<PayModeEnum, decimal>(_cashierModel.PayMode2, money2));
            }
            else
            {
                if (_cashierModel.PayMode == PayModeEnum.XJ && realMoney > 0)
                {
                    if (SaleCashier.ChangeMoney(realMoney, PayMoneyTextBox.Text) == null)
                    {
                        ShowInfo("实收金额不足！");
                        PayMoneyTextBox.Focus();
                        return;
                    }
                    // ChangeMoney has just parsed this text, so the value here is a number of at
                    // least the amount due.
                    receivedMoney = Convert.ToDecimal(PayMoneyTextBox.Text);
                }
                // The pay line holds the amount due, not the cash handed over.
                pays.Add(new KeyValuePair<PayModeEnum, decimal>(_cashierModel.PayMode, realMoney));
            }
            foreach (var pay in pays)
            {
                string message = SaleCashier.CheckPay(pay.Key, pay.Value, _vip);
                if (message != null)
                {
                    ShowInfo(message);
                    return;
                }
            }

            // The customer is written onto the sale only here, after every check has passed.
            if (_vip != null)
            {
                _sale.VipId = _vip.Id;
                _sale.VipCode = _vip.VipCode;
                _sale.VipName = _vip.VipName;
                _sale.VipMobilePhone = _vip.MobilePhone;
            }
            // A sale that already has a type keeps it, e.g. XT from MakeSale; a sale without one
            // gets XS.
            _sale.DocumentType = _sale.DocumentType ?? "XS";
            // The rounding-off set by Settle becomes a YH pay line, and PayModes lists the codes
            // taken from PayList, YH included.
            _sale.PayList = SaleCashier.MakePayList(pays, _sale.MlMoney.GetValueOrDefault());
            _sale.PayModes = string.Join(",", _sale.PayList.Select(p => p.PayMode));
            _sale.ReceivedMoney = receivedMoney;

            Result<Sale> result;
            try
            {
                // The flag is set just before the post and cleared in finally, so a failed post
                // can be confirmed again.
                _isSubmitting = true;
                LoadingWindow.Current.Show(this);
                result = await Task.Run(() => ByHttpClient.Post<Sale>("/tenant/sales", _sale));
                LoadingWindow.Current.Hide();
                // A failed post shows the server's message and keeps the window open for another
                // try.
                if (result.Code != "1")
                {
                    ByHttpClient.HandleErrorMessage(result, this);
                    return;
                }
            }
            finally
            {
                LoadingWindow.Current.Hide();
                _isSubmitting = false;
            }

            // Falls back to the local sale when the server returns no data.
            Sale savedSale = result.Data ?? _sale;
            try
            {
                if (PrintUtils.HasEnablePrint() && PrintConfig.IsPrintItem("print_xs"))
                {
                    // The printed balance is the server's accountBalance when the server sends
                    // one, otherwise the balance the customer had when the window opened, or 0 for
                    // a walk-in customer.
                    decimal accountBalance = result.Others != null && result.Others.ContainsKey("accountBalance")
                        ? Convert.ToDecimal(result.Others["accountBalance"])
                        : _vip == null ? 0m : _vip.AccountBalance.GetValueOrDefault();
                    PrintUtils.PrintSale(savedSale, accountBalance, true);
                }
            }
            catch (Exception exception)
            {
                // A print failure is only logged; the sale is already stored, so closing and the
                // callback still run.
                App.log.Error(exception.Message);
                App.log.Error(exception.StackTrace);
            }

            // The window and its shade close before the pending refresh and the callback run.
            DoClose();
            SaleWindow saleWindow = SaleWindow.Current;
            if (!string.IsNullOrWhiteSpace(_sale.PendingSaleId) && saleWindow != null)
            {
                // The pending count is a blocking server call.
                _ = Task.Run(() => saleWindow.RetrievePendingOrders());
            }
            if (CashierSuccess != null)
            {
                CashierSuccess(savedSale);
            }
        }

        private void ShowInfo(string message)
        {
            new MessageWindow(message, false, false, this, MessageType.Info).ShowDialog(false, true, 0d);
        }

        private void Window_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                Confirm_OnClick(null, null);
                // Marks Enter as handled so that it is not routed any further.
                e.Handled = true;
            }
            else if (e.Key == Key.Escape)
            {
                DoClose();
            }
        }

        private void Header_MouseDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            DoClose();
        }

        /// <summary>
        /// Owner is the shade window set in ShowDialog and Owner.Owner the caller.
        /// </summary>
        private void DoClose()
        {
            // The basket collection belongs to the caller, so the handler is removed before
            // closing.
            _basketModels.CollectionChanged -= BasketModels_OnCollectionChanged;
            // Owner is the shade window here; its own owner, the caller, is activated before both
            // windows close.
            Window ownerOfOwner = Owner.Owner;
            if (ownerOfOwner != null)
            {
                ownerOfOwner.Activate();
            }
            Close();
            Owner.Close();
        }

        /// <summary>
        /// Hides Window.ShowDialog with new, so it runs only when called through a
        /// SaleCashierWindow reference; it puts a shade window between the caller and this window,
        /// which DoClose relies on.
        /// </summary>
        public new void ShowDialog()
        {
            _shadeWindow = new ShadeWindow { Owner = Owner };
            _shadeWindow.Show();
            Owner = _shadeWindow;
            base.ShowDialog();
        }
    }

    /// <summary>
    /// The money rules of the cashier, apart from the window.
    /// </summary>
    public static class SaleCashier
    {
        /// <summary>
        /// Credit (赊账) and the prepaid balance (充值卡) need a customer; the other ways need none.
        /// YH is the discount line, not a way to pay.
        /// </summary>
        public static bool IsPayModeAllowed(PayModeEnum payMode, Vip vip)
        {
            if (payMode == null || payMode == PayModeEnum.YH) return false;
            if (payMode == PayModeEnum.SZ || payMode == PayModeEnum.YE) return vip != null;
            return true;
        }

        public static List<PayModeEnum> AllowedPayModes(Vip vip)
        {
            // The order here is the order of both split-pay lists.
            return new[] { PayModeEnum.XJ, PayModeEnum.WZF, PayModeEnum.ZFB, PayModeEnum.YLK, PayModeEnum.SZ, PayModeEnum.YE }
                .Where(p => IsPayModeAllowed(p, vip)).ToList();
        }

        /// <summary>
        /// Null when the pay mode may take this money, else the message. A customer's balance below
        /// 0 is what the customer owes: credit needs AllowCredit 1 and, with a MaxCredit above 0,
        /// keeps the debt within it; the prepaid balance must cover the money.
        /// </summary>
        public static string CheckPay(PayModeEnum payMode, decimal money, Vip vip)
        {
            if (!IsPayModeAllowed(payMode, vip)) return "临时客户不能使用" + (payMode == null ? "该支付方式" : payMode.Name) + "！";
            // A zero or negative amount passes without the balance checks.
            if (money <= 0) return null;
            decimal balance = vip == null ? 0m : vip.AccountBalance.GetValueOrDefault();
            if (payMode == PayModeEnum.SZ)
            {
                // vip is not null here, because IsPayModeAllowed has already refused SZ without a
                // customer.
                if (vip.AllowCredit != 1) return "该客户不允许赊账！";
                // The debt after paying is the money less the balance; e.g. a balance of -300 and
                // 800 on credit give 1100, which is refused with a MaxCredit of 1000.
                if (vip.MaxCredit.GetValueOrDefault() > 0 && money - balance > vip.MaxCredit.GetValueOrDefault())
                    return "超出赊账额度！";
            }
            else if (payMode == PayModeEnum.YE && money > balance)
            {
                // E.g. paying 80 from a balance of 50 lands here.
                return "充值卡余额不足！";
            }
            return null;
        }

        /// <summary>
        /// The change for cash: what was handed over less the amount, or null when it is short or
        /// not a number.
        /// </summary>
        public static decimal? ChangeMoney(decimal realMoney, string payMoney)
        {
            decimal received;
            // E.g. 100 handed over for 85.5 due gives 14.5; 80 handed over gives null.
            if (!decimal.TryParse(payMoney, out received) || received < realMoney) return null;
            return MathCalculateUtil.Round(received - realMoney, 2);
        }

        /// <summary>
        /// Fills the sale's totals from its lines: goods count, weight and money; the expense lines
        /// with money (VipSzItemList, VipSzMoney); the basket returns as negative count and money
        /// (BasketItemList, BasketInCount, BasketInMoney); the total of goods, basket deposit,
        /// extra charges, expenses and returns; and what is to be paid after the rounding-off,
        /// which is negative on a return.
        /// Null lines leave that part out.
        /// </summary>
        public static void Settle(Sale sale, IEnumerable<VipSzItem> vipSzItems, IEnumerable<BasketModel> basketReturns, decimal mlMoney)
        {
            // A sale without lines gets zero goods totals.
            List<SaleProduct> products = sale.ProductList ?? new List<SaleProduct>();
            sale.ProductCount = products.Sum(p => p.ProductCount.GetValueOrDefault());
            sale.ProductWeight = products.Sum(p => p.ProductWeight.GetValueOrDefault());
            // Only the money is rounded to 2 places; the count and the weight are plain sums.
            sale.SaleMoney = MathCalculateUtil.Round(products.Sum(p => p.SaleMoney.GetValueOrDefault()), 2);

            // Expense lines of 0 are dropped and the rest are copied, so the sale's list is
            // separate from the window's editable lines.
            sale.VipSzItemList = (vipSzItems ?? Enumerable.Empty<VipSzItem>())
                .Where(v => v.SzMoney.GetValueOrDefault() != 0)
                .Select(v => new VipSzItem { SzTypeId = v.SzTypeId, SzTypeName = v.SzTypeName, SzMoney = v.SzMoney })
                .ToList();
            sale.VipSzMoney = sale.VipSzItemList.Sum(v => v.SzMoney.GetValueOrDefault());

            // Returned baskets are stored as negative lines, e.g. 2 baskets at 5 making 10 become
            // -2 and -10; lines with no count are left out.
            sale.BasketItemList = (basketReturns ?? Enumerable.Empty<BasketModel>())
                .Where(b => b.BasketCount > 0)
                .Select(b => new BasketItem { BasketCount = -b.BasketCount, BasketPrice = b.BasketPrice, BasketMoney = -b.BasketMoney })
                .ToList();
            sale.BasketInCount = sale.BasketItemList.Sum(b => b.BasketCount.GetValueOrDefault());
            sale.BasketInMoney = sale.BasketItemList.Sum(b => b.BasketMoney.GetValueOrDefault());

            // BasketMoney and ExtraMoney are taken as they stand on the sale; e.g. goods 100,
            // deposit 20 and returns -10 give 110.
            sale.TotalSaleMoney = MathCalculateUtil.Round(sale.SaleMoney.GetValueOrDefault() + sale.BasketMoney.GetValueOrDefault()
                + sale.ExtraMoney.GetValueOrDefault() + sale.VipSzMoney.GetValueOrDefault() + sale.BasketInMoney.GetValueOrDefault(), 2);
            // The rounding-off brings the amount toward zero: a return's is negative.
            sale.MlMoney = MathCalculateUtil.Round(sale.TotalSaleMoney < 0 ? -mlMoney : mlMoney, 2);
            // RealMoney takes the rounding-off off the goods money alone.
            sale.RealMoney = sale.SaleMoney - sale.MlMoney;
            // E.g. a total of -50 with 0.5 typed gives MlMoney -0.5 and TotalRealMoney -49.5.
            sale.TotalRealMoney = sale.TotalSaleMoney - sale.MlMoney;
        }

        /// <summary>
        /// The sale of the sale screen's cart, for checkout: one line per cart line with its
        /// basket, tare and extra-charge parts where they are on, and their totals. Return lines
        /// (SaleFunc 2) count negative; a cart of returns only is a return (XT).
        /// </summary>
        public static Sale MakeSale(IEnumerable<CartProduct> cartProducts)
        {
            // The basket, extra and tare totals start at 0, not null, because adding to a null
            // nullable leaves it null.
            var sale = new Sale { ProductList = new List<SaleProduct>(), BasketCount = 0, BasketMoney = 0m, ExtraCount = 0, ExtraMoney = 0m, PeelCount = 0, PeelWeight = 0m };
            foreach (CartProduct cp in cartProducts)
            {
                // SaleFunc 2 marks a returned line; its count, weight and money, and its basket
                // and extra parts, change sign.
                int sign = cp.SaleFunc == 2 ? -1 : 1;
                Product p = cp.Product;
                var line = new SaleProduct
                {
                    ProductId = p.Id, ProductName = p.ProductName, ProductCode = p.ProductCode, ProductSpec = p.ProductSpec,
                    ProductPackageName = p.ProductPackageName, SupplierId = p.SupplierId, SupplierName = p.SupplierName,
                    SupplierRole = p.SupplierRole, SupplyBatchId = p.SupplyBatchId, SupplyBatchCode = p.SupplyBatchCode,
                    SupplyMode = p.SupplyMode, SaleMode = p.SaleMode,
                    ProductCount = sign * cp.Count, ProductWeight = sign * cp.Weight, ProductPrice = cp.Price, SaleMoney = sign * cp.TotalMoney,
                    BasketFlag = cp.EnableBasket ? 1 : 0, PeelFlag = cp.EnablePeel ? 1 : 0, ExtraFlag = cp.EnableExtra ? 1 : 0
                };
                if (cp.EnableBasket)
                {
                    line.BasketCount = sign * cp.BasketCount;
                    line.BasketPrice = cp.BasketPrice;
                    line.BasketMoney = sign * cp.BasketMoney;
                    sale.BasketCount += line.BasketCount;
                    sale.BasketMoney += line.BasketMoney;
                }
                if (cp.EnablePeel)
                {
                    // Tare values are copied as they stand, without the sign.
                    line.PeelCount = cp.PeelCount;
                    line.UnitPeelWeight = cp.UnitPeelWeight;
                    line.PeelWeight = cp.PeelWeight;
                    sale.PeelCount += cp.PeelCount;
                    sale.PeelWeight += cp.PeelWeight;
                }
                if (cp.EnableExtra)
                {
                    line.ExtraCount = sign * cp.ExtraCount;
                    line.ExtraPrice = cp.ExtraPrice;
                    line.ExtraMoney = sign * cp.ExtraMoney;
                    sale.ExtraCount += line.ExtraCount;
                    sale.ExtraMoney += line.ExtraMoney;
                }
                sale.ProductList.Add(line);
            }
            // An empty cart stays XS.
            sale.DocumentType = sale.ProductList.Count > 0 && cartProducts.All(cp => cp.SaleFunc == 2) ? "XT" : "XS";
            // This sum is not rounded; Settle rounds it when the cashier window totals the sale.
            sale.SaleMoney = sale.ProductList.Sum(l => l.SaleMoney.GetValueOrDefault());
            return sale;
        }

        /// <summary>
        /// One pay line per way of paying, and a YH line for the rounding-off.
        /// </summary>
        public static List<Pay> MakePayList(IEnumerable<KeyValuePair<PayModeEnum, decimal>> pays, decimal mlMoney)
        {
            var payList = new List<Pay>();
            // Px numbers the lines from 1 in the order given; e.g. XJ 100 with a rounding-off of
            // 0.5 gives XJ 100 as 1 and YH 0.5 as 2.
            int px = 0;
            foreach (var pay in pays)
            {
                payList.Add(new Pay { Px = ++px, PayMode = pay.Key.Code, Money = pay.Value });
            }
            // There is no YH line without a rounding-off; a return's negative rounding-off gives a
            // negative YH line.
            if (mlMoney != 0)
            {
                payList.Add(new Pay { Px = ++px, PayMode = PayModeEnum.YH.Code, Money = mlMoney });
            }
            return payList;
        }
    }
}
