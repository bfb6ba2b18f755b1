/*
 * Checks the sale cart and cashier logic. CartProduct lines compute money from their sale mode,
 * SaleProductWindowModel edits a line, SaleCart turns cart lines into held orders or sold lines
 * back into cart lines, and SaleCashier builds a Sale from the cart, settles its totals, checks
 * pay modes against the customer and builds the pay list. The Line helper fixes list prices of 5
 * by weight and 90 by package, so price caps and defaults can be traced, and a return (SaleFunc 2)
 * is expected to negate counts, weights and money.
 */
using System.Collections.Generic;
using System.Linq;
using ValriRa.basket.model;
using ValriRa.common.byenum;
using ValriRa.pending.model;
using ValriRa.product.model;
using ValriRa.sale.model;
using ValriRa.sale.window;
using ValriRa.vip.model;
using Xunit;

namespace ValriRa.Tests
{
    public class SaleTests
    {
        /// <summary>
        /// SaleMode is copied into SupplyMode; SaleFunc 1 gives a sale and 2 a return, as the
        /// MakeSale test shows.
        /// </summary>
        private static CartProduct Line(int saleMode, decimal price, decimal count, decimal weight)
        {
            return new CartProduct
            {
                Product = new Product { SaleMode = saleMode, SupplyMode = saleMode, WeightPrice = 5m, PackagePrice = 90m },
                SaleFunc = 1, Count = count, Weight = weight, Price = price
            };
        }

        /// <summary>
        /// Weight line: 3.35 x 12.5 = 41.875, rounded to 41.88; package line: 88.5 x 3 = 265.50,
        /// with the other quantity ignored in each case.
        /// </summary>
        [Theory]
        [InlineData(1, "3.35", "4", "12.5", "41.88")] // by weight: price x weight
        [InlineData(2, "88.5", "3", "60", "265.50")] // by package: price x count
        public void CartLine_Money_FollowsTheSaleMode(int saleMode, string price, string count, string weight, string expected)
        {
            var line = Line(saleMode, decimal.Parse(price), decimal.Parse(count), decimal.Parse(weight));
            Assert.Equal(decimal.Parse(expected), line.TotalMoney);
        }

        [Fact]
        public void ProductDialog_ByWeight_ChargesTheNetWeight_AndCapsThePriceAtTheListPrice()
        {
            var line = Line(1, 3.5m, 0m, 20.5m);
            line.EnablePeel = true;
            line.PeelCount = 2;
            line.UnitPeelWeight = 0.75m;
            line.PeelWeight = 1.5m;
            // The dialog shows gross weight 20.5 + 1.5 = 22 and charges the net 22 - 1.5 = 20.5 at
            // 3.5, giving 71.75.
            var model = new SaleProductWindowModel(line, 2, new SaleTenantConfig { AllowPeel = true });

            Assert.Equal(22m, model.ProductWeight); // gross shown again
            Assert.Equal("71.75", model.TotalMoneyAsString); // 3.5 x (22 - 1.5)

            // Without AllowFreePrice a typed price over the list price 5 is cut to 5, giving 5 x
            // 20.5 = 102.50.
            model.ProductPriceAsString = "6";
            Assert.Equal(5m, model.ProductPrice);
            Assert.Equal("102.50", model.TotalMoneyAsString);
        }

        [Fact]
        public void ProductDialog_ByPackage_ChargesTheCount_AndFreePriceLiftsTheCap()
        {
            // With AllowFreePrice the price 120 stands above the list 90, and the money is 120 x 3
            // = 360.00.
            var model = new SaleProductWindowModel(Line(2, 90m, 2m, 1m), 2, new SaleTenantConfig { AllowFreePrice = true });
            model.ProductPriceAsString = "120";
            model.ProductCountAsString = "3";
            Assert.Equal("360.00", model.TotalMoneyAsString);
        }

        [Theory]
        [InlineData("XJ", false, true)]
        [InlineData("WZF", false, true)]
        [InlineData("SZ", false, false)]
        [InlineData("YE", false, false)]
        [InlineData("SZ", true, true)]
        [InlineData("YE", true, true)]
        [InlineData("YH", true, false)]
        public void PayModes_CreditAndBalanceNeedACustomer(string code, bool withVip, bool allowed)
        {
            // XJ and WZF need no customer, SZ and YE need one, and YH is refused even with a
            // customer; IsPayModeAllowed and AllowedPayModes are expected to agree.
            Vip vip = withVip ? new Vip { AccountBalance = 0m } : null;
            Assert.Equal(allowed, SaleCashier.IsPayModeAllowed(PayModeEnum.FromCode(code), vip));
            Assert.Equal(allowed, SaleCashier.AllowedPayModes(vip).Any(p => p.Code == code));
        }

        [Theory]
        [InlineData("SZ", 1, "5000", "-350", "4650", true)]
        [InlineData("SZ", 1, "5000", "-350", "4650.01", false)] // debt would pass the limit
        [InlineData("SZ", 1, "0", "-350", "99999", true)] // no limit set
        [InlineData("SZ", 0, "5000", "0", "10", false)] // credit not allowed
        [InlineData("YE", 0, "0", "200", "200", true)]
        [InlineData("YE", 0, "0", "200", "200.01", false)] // balance short
        public void PayModes_CreditLimitAndPrepaidBalance(string code, int allowCredit, string maxCredit, string balance, string money, bool ok)
        {
            // SZ passes while debt after paying stays within MaxCredit: 350 owed + 4650 = 5000
            // passes, 4650.01 fails; MaxCredit 0 means no limit and AllowCredit 0 refuses. YE
            // needs the balance to cover the amount, and CheckPay returns null when the payment is
            // accepted.
            var vip = new Vip { AllowCredit = allowCredit, MaxCredit = decimal.Parse(maxCredit), AccountBalance = decimal.Parse(balance) };
            Assert.Equal(ok, SaleCashier.CheckPay(PayModeEnum.FromCode(code), decimal.Parse(money), vip) == null);
        }

        [Theory]
        [InlineData("100", "83.5", "16.50")]
        [InlineData("83.5", "83.5", "0.00")]
        [InlineData("80", "83.5", null)] // short
        [InlineData("", "83.5", null)]
        public void Change_IsWhatWasHandedOverLessTheAmount(string received, string realMoney, string expected)
        {
            // Change is received less amount, 100 - 83.5 = 16.50; short or empty input gives null.
            decimal? change = SaleCashier.ChangeMoney(decimal.Parse(realMoney), received);
            Assert.Equal(expected == null ? (decimal?)null : decimal.Parse(expected), change);
        }

        [Fact]
        public void CartSale_CarriesTheLinesAndTheirBasketTareAndExtraTotals_ReturnsNegative()
        {
            var byPackage = Line(2, 88.5m, 3m, 60m);
            byPackage.EnableBasket = true; byPackage.BasketCount = 3; byPackage.BasketPrice = 10m; byPackage.BasketMoney = 30m;
            byPackage.EnableExtra = true; byPackage.ExtraCount = 3; byPackage.ExtraPrice = 2m; byPackage.ExtraMoney = 6m;
            var byWeight = Line(1, 3.35m, 4m, 12.5m);
            byWeight.EnablePeel = true; byWeight.PeelCount = 2; byWeight.UnitPeelWeight = 0.75m; byWeight.PeelWeight = 1.5m;
            byWeight.ExtraCount = 9; byWeight.ExtraMoney = 99m;

            // Sale money is 265.50 + 41.88 = 307.38; basket and extra totals come only from lines
            // with them enabled, so the weight line's 9 extras and 99 are dropped and its
            // ExtraMoney stays null.
            Sale sale = SaleCashier.MakeSale(new[] { byPackage, byWeight });
            Assert.Equal("XS", sale.DocumentType);
            Assert.Equal(307.38m, sale.SaleMoney);
            Assert.Equal(3, sale.BasketCount);
            Assert.Equal(30m, sale.BasketMoney);
            Assert.Equal(3, sale.ExtraCount);
            Assert.Equal(6m, sale.ExtraMoney);
            Assert.Equal(2, sale.PeelCount);
            Assert.Equal(1.5m, sale.PeelWeight);
            Assert.Null(sale.ProductList[1].ExtraMoney);

            byPackage.SaleFunc = 2;
            byWeight.SaleFunc = 2;
            // SaleFunc 2 on every line makes the document XT and negates money, counts and basket
            // money.
            sale = SaleCashier.MakeSale(new[] { byPackage, byWeight });
            Assert.Equal("XT", sale.DocumentType);
            Assert.Equal(-307.38m, sale.SaleMoney);
            Assert.Equal(-3m, sale.ProductList[0].ProductCount);
            Assert.Equal(-30m, sale.BasketMoney);
        }

        [Fact]
        public void Settle_TotalsGoodsBasketsExtrasExpensesAndReturns_LessTheRoundingOff()
        {
            var sale = new Sale
            {
                ProductList = new List<SaleProduct>
                {
                    new SaleProduct { SaleMode = 1, ProductWeight = 12.5m, ProductPrice = 3.35m, SaleMoney = 41.88m },
                    new SaleProduct { SaleMode = 2, ProductCount = 3m, ProductPrice = 88.5m, SaleMoney = 265.5m }
                },
                BasketMoney = 30m,
                ExtraMoney = 6m
            };
            var expenses = new[] { new VipSzItem { SzTypeId = "91", SzTypeName = "装卸费", SzMoney = 20m }, new VipSzItem { SzTypeId = "92", SzMoney = 0m } };
            var returns = new[] { new BasketModel { BasketCount = 2, BasketPrice = 10m }, new BasketModel() };

            // Zero-money expenses and returns with no count are left out, and returned baskets
            // count and cost negative, -2 x 10 = -20. TotalSaleMoney is 307.38 + 30 + 6 + 20 - 20
            // = 343.38 and the round-off 3.38 brings TotalRealMoney to 340; RealMoney is 307.38 -
            // 3.38 = 304.
            SaleCashier.Settle(sale, expenses, returns, 3.38m);

            Assert.Equal(307.38m, sale.SaleMoney);
            Assert.Equal(3m, sale.ProductCount);
            Assert.Equal(12.5m, sale.ProductWeight);
            Assert.Single(sale.VipSzItemList);
            Assert.Equal(20m, sale.VipSzMoney);
            Assert.Single(sale.BasketItemList);
            Assert.Equal(-2, sale.BasketInCount);
            Assert.Equal(-20m, sale.BasketInMoney);
            Assert.Equal(343.38m, sale.TotalSaleMoney); // 307.38 + 30 + 6 + 20 - 20
            Assert.Equal(340m, sale.TotalRealMoney);
            Assert.Equal(304m, sale.RealMoney);

            SaleCashier.Settle(sale, null, null, 0m); // consignment / no baskets: those lines are left out
            // Null lists replace the earlier expense and basket lines with empty ones; without the
            // 20 expense and -20 return the total is still 343.38, and a zero round-off leaves it
            // unreduced.
            Assert.Empty(sale.VipSzItemList);
            Assert.Empty(sale.BasketItemList);
            Assert.Equal(343.38m, sale.TotalRealMoney);
        }

        [Fact]
        public void Settle_Return_TheRoundingOffBringsTheRefundTowardZero()
        {
            var sale = new Sale { ProductList = new List<SaleProduct> { new SaleProduct { ProductCount = -1m, SaleMoney = -100m } } };
            // On a return the round-off takes the sign of the money, so -100 less -3 gives -97.
            SaleCashier.Settle(sale, null, null, 3m);
            Assert.Equal(-3m, sale.MlMoney);
            Assert.Equal(-97m, sale.RealMoney);
            Assert.Equal(-97m, sale.TotalRealMoney);
        }

        [Fact]
        public void ChangedSale_ReturnedBasketRow_IsCredited()
        {
            // as SaleOrderPage builds it from a stored return of 3 baskets at 2 (count -3, money -6)
            var row = new ModifiableSaleProduct(new SaleProduct { IsProduct = false, IsTy = true, ProductName = "退筐", ProductCount = 3m, ProductPrice = 2m, SaleMoney = 6m }, true);
            // A returned-basket row (IsProduct false, IsTy true) keeps a positive count for
            // editing but negative money, -(3 x 2) = -6, and count 4 gives -8.
            Assert.Equal(-6m, row.TotalMoney);
            row.ProductCountAsString = "4";
            Assert.Equal(-8m, row.TotalMoney);
        }

        [Fact]
        public void PayList_HasALinePerWayOfPaying_AndARoundingOffLine()
        {
            var pays = new[]
            {
                new KeyValuePair<PayModeEnum, decimal>(PayModeEnum.XJ, 200m),
                new KeyValuePair<PayModeEnum, decimal>(PayModeEnum.SZ, 140m)
            };
            // One entry per pay mode in the given order, then a YH line carrying the round-off; a
            // zero round-off adds no YH line.
            var payList = SaleCashier.MakePayList(pays, 3.38m);
            Assert.Equal(new[] { "XJ", "SZ", "YH" }, payList.Select(p => p.PayMode));
            Assert.Equal(new decimal?[] { 200m, 140m, 3.38m }, payList.Select(p => p.Money));
            Assert.Single(SaleCashier.MakePayList(pays.Take(1), 0m));
        }

        [Theory]
        [InlineData(1, "5")] // by weight: the weight price
        [InlineData(2, "90")] // by package: the package price
        [InlineData(0, "0")] // no sale mode: no price
        public void NewCartLine_TakesTheListPriceOfItsSaleMode_AndTheProductDefaults(int saleMode, string price)
        {
            var product = new Product { SaleMode = saleMode, WeightPrice = 5m, PackagePrice = 90m,
                EnableBasket = 1, BasketPrice = 10m, EnablePeel = 0, UnitPeelWeight = 0.5m, EnableExtra = 1, ExtraPrice = 2m };
            // The price follows SaleMode (1 weight price, 2 package price, otherwise 0), the 2
            // becomes SaleFunc, and the product's 1/0 flags become booleans with their prices.
            CartProduct line = SaleCart.NewCartProduct(product, 2);
            Assert.Equal(decimal.Parse(price), line.Price);
            Assert.Equal(2, line.SaleFunc);
            Assert.True(line.EnableBasket);
            Assert.Equal(10m, line.BasketPrice);
            Assert.False(line.EnablePeel);
            Assert.True(line.EnableExtra);
            Assert.Equal(2m, line.ExtraPrice);
        }

        [Fact]
        public void HeldOrder_CarriesTheCartLinesAndTotals_ForTheCustomer()
        {
            var byPackage = Line(2, 88.5m, 3m, 60m);
            byPackage.EnableBasket = true; byPackage.BasketCount = 3; byPackage.BasketPrice = 10m; byPackage.BasketMoney = 30m;
            byPackage.Product.SupplierRole = 1;
            var byWeight = Line(1, 3.35m, 4m, 12.5m);
            byWeight.SaleFunc = 2;

            // Held lines are numbered from 1 in Px and keep SupplierRole; the return line stores
            // its weight negated, so money nets 265.50 - 41.88 = 223.62 and count 3 + (-4) = -1.
            PendingSale pending = SaleCart.MakePendingSale(new[] { byPackage, byWeight }, new Vip { Id = "82", VipName = "赵六" });
            Assert.Equal("GD", pending.DocumentType);
            Assert.Equal("82", pending.VipId);
            Assert.Equal(223.62m, pending.SaleMoney); // 265.50 - 41.88
            Assert.Equal(30m, pending.BasketMoney);
            Assert.Equal(new int?[] { 1, 2 }, pending.ProductList.Select(p => p.Px));
            Assert.Equal(1, pending.ProductList[0].SupplierRole);
            Assert.Equal(-12.5m, pending.ProductList[1].ProductWeight);
            Assert.Equal(-1m, pending.ProductCount);

            Assert.Null(SaleCart.MakePendingSale(new[] { byPackage }, null).VipId); // walk-in
        }

        [Fact]
        public void ReusedSaleLine_IsTheCartLineItWasSoldFrom()
        {
            var returned = Line(2, 88.5m, 3m, 60m);
            returned.SaleFunc = 2;
            returned.EnableBasket = true; returned.BasketCount = 3; returned.BasketPrice = 10m; returned.BasketMoney = 30m;
            returned.EnablePeel = true; returned.PeelCount = 2; returned.UnitPeelWeight = 0.75m; returned.PeelWeight = 1.5m;
            returned.Product.EnableExtra = 1;

            // The stored return line comes back as a cart line with SaleFunc 2, positive count,
            // weight, price and money, and its basket and peel data; EnableExtra follows the sale
            // line, which carried no extras.
            CartProduct line = SaleCart.ToCartProduct(returned.Product, SaleCashier.MakeSale(new[] { returned }).ProductList[0]);
            Assert.Equal(2, line.SaleFunc);
            Assert.Equal(new[] { 3m, 60m, 88.5m, 265.50m }, new[] { line.Count, line.Weight, line.Price, line.TotalMoney });
            Assert.True(line.EnableBasket);
            Assert.Equal(3, line.BasketCount);
            Assert.Equal(30m, line.BasketMoney);
            Assert.Equal(1.5m, line.PeelWeight);
            Assert.False(line.EnableExtra); // off in the sale, whatever the product's default
        }
    }
}
