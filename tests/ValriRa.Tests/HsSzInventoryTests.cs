using ValriRa.hs.model;
using ValriRa.inventory.model;
using ValriRa.product.model;
using ValriRa.supply.model;
using Xunit;

namespace ValriRa.Tests
{
    public class HsSzInventoryTests
    {
        // settlement, per-product fees: fee x what sold (weight for supply mode 1, else count), rounded to 2; no fee is 0
        [Theory]
        [InlineData(2, "2.5", "7.5")]
        [InlineData(1, "0.125", "1.56")]
        [InlineData(1, "", "0")]
        public void HsProduct_TotalDxFee_IsTheFeeTimesWhatSold(int supplyMode, string fee, string expected)
        {
            var hsProduct = new HsProduct(new Product { SupplyMode = supplyMode, SaleCount = 3, SaleWeight = 12.5m }) { DxFee = fee };
            Assert.Equal(decimal.Parse(expected), hsProduct.TotalDxFee);
        }

        // settlement: what the consignor gets is sales less fees less charges; the typed fee keeps only a number
        [Fact]
        public void HsSummary_Balance_IsSalesLessFeesAndCharges()
        {
            var summary = new HsSummaryModel { TotalSaleMoney = 859m, TotalZcMoney = 34m };
            summary.TotalDxMoneyAsString = "4a5.5";
            Assert.Equal("45.5", summary.TotalDxMoneyAsString);
            Assert.Equal(779.5m, summary.BalanceMoney);

            summary.TotalDxMoneyAsString = "";
            Assert.Equal(825m, summary.BalanceMoney);
        }

        // settlement line: the gap (up less sold) and the average price in the unit the batch came in
        [Theory]
        [InlineData(2, "8", "0", "784", "42", "98.00")]
        [InlineData(1, "0", "50", "75", "250", "1.50")]
        [InlineData(2, "0", "0", "0", "50", "\\")]
        public void SupplyBalanceProduct_GapAndAveragePrice(int supplyMode, string saleCount, string saleWeight, string real, string gap, string average)
        {
            var line = new SupplyBalanceProduct
            {
                SupplyMode = supplyMode, SupplyCount = 50, SupplyWeight = 300,
                SaleCount = decimal.Parse(saleCount), SaleWeight = decimal.Parse(saleWeight), SaleRealMoney = decimal.Parse(real)
            };
            Assert.Equal(gap, line.Gap);
            Assert.Equal(average, line.AveragePriceAsString);
        }

        // stock-taking: the stock counted against is pieces (mode 2) or weight (mode 1); a count equal to it is no change
        [Theory]
        [InlineData(2, "40", "-2", true)]
        [InlineData(1, "252.46", "2.5", true)]
        [InlineData(2, "42", "0", false)]
        public void InventoryProduct_CountAgainstStock(int supplyMode, string counted, string difference, bool listed)
        {
            var product = new InventoryProduct { SupplyMode = supplyMode, InventoryCount = 42, InventoryWeight = 250 };
            product.AfterCount = decimal.Parse(counted);
            Assert.Equal(difference, product.SubValueAsString);
            Assert.Equal(listed, product.ShowIcon);
        }
    }
}
