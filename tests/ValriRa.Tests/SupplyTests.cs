/*
 * Tests how a supply becomes the posted payload and how supplier statement rows format their
 * amounts. Each case builds a Supply or SupplierDz in memory and checks the derived money,
 * quantity and text fields.
 */
using System.Collections.Generic;
using ValriRa.supply.model;
using ValriRa.supply.window;
using Xunit;

namespace ValriRa.Tests
{
    public class SupplyTests
    {
        // paying a supply: real money is the supply money less the discount, one pay line for it (none for a
        // consignor's goods), and each line sends only the quantity of its supply mode
        [Fact]
        public void SupplyCashier_PaysSupplyMoneyLessDiscount_SendsEachLinesOwnQuantity()
        {
            var supply = new Supply
            {
                Id = "9", SupplierId = "51", DocumentType = "JH", CarMode = 1, CarNo = "鲁A 1", Description = "  ",
                SupplyMoney = 125.5m,
                ItemList = new List<SupplyItem>
                {
                    new SupplyItem { ProductTemplateId = "41", SupplyMode = 2, SupplyCount = 10, SupplyWeight = 200, SupplyPrice = 10.55m },
                    new SupplyItem { ProductTemplateId = "42", SupplyMode = 1, SupplyCount = 3, SupplyWeight = 10, SupplyPrice = 2m }
                }
            };
            // The discount 0.504 is expected to round to 0.5 before use, so real money is 125.5 -
            // 0.5 = 125, and the single pay line carries that 125.
            PostSupply post = SupplyCashier.MakePostSupply(supply, 0.504m, "XJ");
            Assert.Equal(0.5m, post.MlMoney);
            Assert.Equal(125m, post.RealMoney);
            Assert.Null(post.Description);
            Assert.Equal("XJ", Assert.Single(post.PayList).PayMode);
            Assert.Equal(125m, post.PayList[0].Money);
            // Line one has SupplyMode 2 and sends only its count; line two has mode 1 and sends
            // only its weight, with the other quantity left null.
            Assert.Equal(10m, post.ProductList[0].SupplyCount);
            Assert.Null(post.ProductList[0].SupplyWeight);
            Assert.Null(post.ProductList[1].SupplyCount);
            Assert.Equal(10m, post.ProductList[1].SupplyWeight);

            // No pay line is made when the pay mode is null, nor when the discount takes the whole
            // 125.5 and nothing remains to pay.
            Assert.Empty(SupplyCashier.MakePostSupply(supply, 0, null).PayList);
            Assert.Empty(SupplyCashier.MakePostSupply(supply, 125.5m, "XJ").PayList);
        }

        [Theory]
        [InlineData("100", "0", null)]
        [InlineData("100", "100", null)]
        [InlineData("100", "100.01", "优惠金额不能大于进货金额！")]
        public void SupplyCashier_DiscountWithinSupplyMoney(string supplyMoney, string mlMoney, string message)
        {
            // The bound is inclusive: a discount equal to the supply money passes with null, and
            // one cent more returns the message.
            Assert.Equal(message, SupplyCashier.CheckMlMoney(decimal.Parse(supplyMoney), decimal.Parse(mlMoney)));
        }

        // supplier statement rows: what is still owed, settled or paid on a payment, and a settlement's
        // amount including its discount
        [Fact]
        public void SupplierStatementRow_OwedPaidAndSettledAmounts()
        {
            // Owed is QkMoney less QkPaidMoney, 150.5 - 100 = 50.50, shown to two places; the
            // pay-order text shows CurrPaidMoney until it reaches the 150.5 debt.
            var jh = new SupplierDz<product.model.Product> { DocumentType = "JH", QkMoney = 150.5m, QkPaidMoney = 100m, CurrPaidMoney = 100m };
            Assert.Equal("50.50", jh.QkMoneyAsString);
            Assert.Equal("赊欠:50.50", jh.StateAsString);
            Assert.Equal("已结100.00", jh.PayOrderStateAsString);
            jh.CurrPaidMoney = 150.5m;
            Assert.Equal("已结清", jh.PayOrderStateAsString);
            Assert.Equal("已结清", new SupplierDz<product.model.Product> { DocumentType = "JH", QkMoney = 80m, QkPaidMoney = 80m }.StateAsString);

            // For a GSJS settlement the shown amount adds the discount back, 980 + 20 = 1000.00,
            // and both state texts stay empty although QkMoney is set.
            var js = new SupplierDz<product.model.Product> { DocumentType = "GSJS", PayMoney = 980m, MlMoney = 20m, QkMoney = 5m };
            Assert.Equal("1000.00", js.PayMoneyAsString);
            Assert.Equal("", js.StateAsString);
            Assert.Equal("", js.PayOrderStateAsString);

            // a pay-mode code the client doesn't know shows as stored
            js.PayList = new List<pay.model.Pay> { new pay.model.Pay { PayMode = "QT", Money = 5m }, new pay.model.Pay { PayMode = "XJ", Money = -3m } };
            // Each pay line prints its money without sign, so -3 reads 3.00, and the lines are
            // joined with +.
            Assert.Equal("QT5.00+现金3.00", js.ZFFS);
        }
    }
}
