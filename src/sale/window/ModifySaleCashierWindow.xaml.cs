using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ValriRa.basket.model;
using ValriRa.common.byenum;
using ValriRa.common.utils;
using ValriRa.print.utils;
using ValriRa.sale.model;
using ValriRa.sale.page;
using ValriRa.vip.model;

namespace ValriRa.sale.window
{
    /// <summary>
    /// 修改销售单的收银: takes payment for a sale edited in SaleOrderPage, sends it with PUT
    /// /tenant/sales, prints it and hands the result back through page.UpdateSale. Balance (YE) and
    /// credit (SZ) are offered only for a customer; the balance passed in already adds back the
    /// sale's old YE/SZ payments.
    /// </summary>
    public partial class ModifySaleCashierWindow : ModifyCashierWindow
    {
        private readonly SaleOrderPage _page;
        private readonly Sale _postSale;

        public ModifySaleCashierWindow(Window owner, SaleOrderPage page, Sale postSale, Vip vip, decimal totalAmount,
            decimal totalAmountXt)
        {
            InitializeComponent();
            Owner = owner;
            _page = page;
            _postSale = postSale;
            // The amount due is the edited sale's grand total, as SaleOrderPage sums it.
            _cashierModel.RealMoney = MathCalculateUtil.Round(postSale.SaleMoney.GetValueOrDefault()
                                                              + postSale.BasketMoney.GetValueOrDefault()
                                                              + postSale.BasketInMoney.GetValueOrDefault()
                                                              + postSale.VipSzMoney.GetValueOrDefault()
                                                              + postSale.ExtraMoney.GetValueOrDefault(), 2);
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
            _postSale.PayModes = string.Join(",", pays.Select(p => p.Key.Code));
            // The totals checkout gives a sale, with no rounding-off on a change.
            _postSale.MlMoney = 0;
            _postSale.RealMoney = _postSale.SaleMoney;
            _postSale.TotalSaleMoney = _postSale.TotalRealMoney = realMoney;
            _postSale.ReceivedMoney = !_cashierModel.MultiChecked && _cashierModel.PayMode == PayModeEnum.XJ
                ? Parse(_cashierModel.PayMoney) : realMoney;
            _postSale.PayList = SaleCashier.MakePayList(pays, 0);
            await Submit("/tenant/sales", _postSale, "print_xs", s => s.VipId,
                (s, balance) => PrintUtils.PrintSale(s, balance, false),
                (s, zf, fresh) => _page.UpdateSale(s, zf, fresh, false));
        }
    }
}
