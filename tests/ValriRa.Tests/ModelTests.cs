/*
 * Checks the derived money and display properties of the basket, vip, supply, supplier and sz
 * models, setting stored fields or typed text and reading back the computed or formatted value.
 * Text setters are expected to keep only digits and one point, to cap counts, and to treat blank
 * input as zero or null.
 */
using System.Collections.Generic;
using ValriRa.basket.model;
using ValriRa.pay.model;
using ValriRa.supplier.model;
using ValriRa.supply.model;
using ValriRa.sz.model;
using ValriRa.vip.model;
using Xunit;

namespace ValriRa.Tests
{
    public class ModelTests
    {
        // basket: an edited basket line recomputes count x price; a returned (negative) count edits as positive
        [Fact]
        public void ModifiableBasketItem_RecomputesMoneyAndCapsInput()
        {
            // A stored count of -3 shows as 3 for editing, and TotalMoney is 3 x 2.5 = 7.50.
            var item = new ModifiableBasketItem(new BasketItem { BasketCount = -3, BasketPrice = 2.5m });
            Assert.Equal(3, item.Count);
            Assert.Equal("3", item.CountAsString);
            Assert.Equal(7.50m, item.TotalMoney);

            // Letters and the second point are dropped, giving 1.235; 3 x 1.235 = 3.705 is
            // expected to round to 3.71.
            item.PriceAsString = "a1.2.35";
            Assert.Equal("1.235", item.PriceAsString);
            Assert.Equal(3.71m, item.TotalMoney);

            // A six-digit count is capped at 99999, and an empty price counts as 0.
            item.CountAsString = "123456";
            Assert.Equal(99999, item.Count);
            item.PriceAsString = "";
            Assert.Equal(0m, item.TotalMoney);
        }

        // vip: debt is the negated balance; payment texts for receipts
        [Fact]
        public void Vip_DebtAndPaymentTexts()
        {
            // Ysqk is the negated balance with two decimals, so -35.2 shows as 35.20.
            Assert.Equal("35.20", new Vip { AccountBalance = -35.2m }.Ysqk);
            var pay = new VipPay { PayMoney = 99.5m, PayModes = "WZF" };
            Assert.Equal("99.50", pay.PayMoneyAsString);
            Assert.Equal("微支付", pay.PayModesAsString);
            // With more than one code, PayModesAsString shows the raw code list instead of a name.
            Assert.Equal("XJ,SZ", new VipPay { PayModes = "XJ,SZ" }.PayModesAsString);
            // VipSz takes its mode name from PayList, not from PayModes.
            var sz = new VipSz { PayModes = "SZ", PayList = new List<Pay> { new Pay { PayMode = "XJ" } } };
            Assert.Equal("现金", sz.PayModeAsString);
        }

        // supply: price text of a supply line and the supplier payment mode
        [Fact]
        public void Supply_PriceAndPayModeTexts()
        {
            Assert.Equal("3.40", new SupplyItem { SupplyPrice = 3.4m }.SupplyPriceAsString);
            Assert.Equal("0.00", new SupplyItem().SupplyPriceAsString);
            Assert.Equal("支付宝", new SupplierPay { PayModes = "ZFB" }.PayModesAsString);
        }

        // sz: pay-mode text (two payments with amounts, YH hidden, code list) and money input
        [Fact]
        public void SzOrder_ZffsAndSupplierSzInput()
        {
            var twoPays = new SzOrder
            {
                PayMoney = 80m,
                PayList = new List<Pay> { new Pay { PayMode = "XJ", Money = 50m }, new Pay { PayMode = "WZF", Money = -30.5m } }
            };
            // Two payments print name plus absolute amount joined by +, so -30.5 shows as 30.50.
            Assert.Equal("现金50.00+微支付30.50", twoPays.ZFFS);
            Assert.Equal("80.00", twoPays.PayMoneyAsString);
            var withYh = new SzOrder { PayList = new List<Pay> { new Pay { PayMode = "YH" }, new Pay { PayMode = "ZFB" } } };
            Assert.Equal("支付宝", withYh.ZFFS);
            // Without a PayList the code list is used, with YH left out.
            Assert.Equal("现金+赊账", new SzOrder { PayModes = "XJ,YH,SZ" }.ZFFS);

            var info = new SupplierSzInfo { PayMoneyAsStringForInput = "12.5" };
            Assert.Equal(12.5m, info.PayMoney);
            // Blank input sets PayMoney back to null rather than 0.
            info.PayMoneyAsStringForInput = " ";
            Assert.Null(info.PayMoney);
        }
    }
}
