using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ValriRa.basket.model;
using ValriRa.common.byenum;
using ValriRa.print.utils;
using ValriRa.basket.page;
using ValriRa.sale.window;
using ValriRa.vip.model;

namespace ValriRa.basket.window
{
    /// <summary>
    /// 押筐单修改后的收银: takes payment for a deposit (SY) or refund (TY, negative money) document
    /// edited in BasketOrderPage, sends it with PUT /tenant/baskets, prints it and hands the result
    /// back through page.ResetAfterModify. Balance (YE) and credit (SZ) are offered only for a
    /// customer; the balance passed in already adds back the document's old YE/SZ payments.
    /// </summary>
    public partial class BasketCashierWindow : ModifyCashierWindow
    {
        private readonly BasketOrderPage _page;
        private readonly Basket _postBasket;

        /// <param name="isModify">BasketOrderPage passes true (an edited document); nothing else opens this window.</param>
        /// <param name="unused">always null at the one call</param>
        public BasketCashierWindow(Window owner, BasketOrderPage page, Basket postBasket, Vip vip, bool isModify, object unused)
        {
            InitializeComponent();
            Owner = owner;
            _page = page;
            _postBasket = postBasket;
            // The amount due is the document's money: negative for a refund (TY), paid out.
            _cashierModel.RealMoney = postBasket.BasketMoney.GetValueOrDefault();
            ShowPayment(vip, VipTextBlock, PayMode1ComboBox, PayMode2ComboBox);
        }

        protected override TextBox PayMoneyBox => PayMoneyTextBox;

        protected override async void Confirm_OnClick(object sender, RoutedEventArgs e)
        {
            if (_isSubmitting) return;
            var pays = MakePays();
            if (pays == null) return;
            var realMoney = _cashierModel.RealMoney;
            _isSubmitting = true;
            _postBasket.PayModes = string.Join(",", pays.Select(p => p.Key.Code));
            _postBasket.ReceivedMoney = !_cashierModel.MultiChecked && _cashierModel.PayMode == PayModeEnum.XJ && realMoney > 0
                ? Parse(_cashierModel.PayMoney) : realMoney;
            _postBasket.PayList = SaleCashier.MakePayList(pays, 0);
            await Submit("/tenant/baskets", _postBasket, "print_ytk", b => b.VipId,
                (b, balance) => PrintUtils.PrintBasket(b, balance, false),
                (b, zf, fresh) => _page.ResetAfterModify(b, zf, fresh, false));
        }
    }
}
