/*
 * Checks how held sale orders are read, edited and saved. PendingSaleEdit.ToSaleProduct turns a
 * stored line into a sale product, ModifiableSaleProduct wraps it for editing, and MakePendingSale
 * rebuilds the order from the edited lines while keeping the old order's id and customer. Check
 * validates the edited lines before saving, and the batch state of a stored line decides whether
 * it can still be checked out.
 */
using System.Collections.Generic;
using ValriRa.pending.model;
using ValriRa.pending.window;
using ValriRa.sale.model;
using Xunit;

namespace ValriRa.Tests
{
    public class PendingTests
    {
        // checkout of a held order is refused for lines of a deleted (0, 9) or accounted (3) batch only
        [Theory]
        [InlineData(0, true, false)]
        [InlineData(9, true, false)]
        [InlineData(3, false, true)]
        [InlineData(1, false, false)]
        [InlineData(2, false, false)]
        public void HeldLine_BatchState_DeletedOrAccounted(int state, bool isDel, bool isHs)
        {
            // States 0 and 9 mark the line deleted, 3 marks it accounted, and 1 and 2 leave both
            // flags false.
            var line = new PendingSaleProduct { SupplyBatchState = state };
            Assert.Equal(isDel, line.IsDel);
            Assert.Equal(isHs, line.IsHs);
        }

        private static ModifiableSaleProduct Edit(PendingSaleProduct line)
        {
            // Goes through ToSaleProduct first, so a held line is edited exactly as a sale line.
            return new ModifiableSaleProduct(PendingSaleEdit.ToSaleProduct(line), true);
        }

        // a weight line is edited as gross and saved as net; parts follow their counts; the header sums the lines
        [Fact]
        public void EditedHeldOrder_SavesNetWeight_LineMoney_AndTotals()
        {
            var byWeight = Edit(new PendingSaleProduct
            {
                Id = "1", ProductName = "香蕉", SaleMode = 1, ProductCount = 2, ProductWeight = 20m, ProductPrice = 3m,
                PeelCount = 2, UnitPeelWeight = 0.75m, PeelWeight = 1.5m
            });
            var byPackage = Edit(new PendingSaleProduct
            {
                Id = "2", ProductName = "苹果", SaleMode = 0, ProductCount = 2, ProductPrice = 95m,
                BasketCount = 2, BasketPrice = 10m, BasketMoney = 20m
            });
            // Stored net weight 20 plus peel weight 1.5 gives the gross 21.5 shown for editing.
            Assert.Equal(21.5m, byWeight.ProductWeight); // gross shown for editing

            byWeight.ProductPriceAsString = "3.5";
            byPackage.ProductCountAsString = "3"; // the basket count follows
            var old = new PendingSale { Id = "97", VipId = "82", VipName = "赵六", Description = "旧" };

            // The old order supplies Id and customer while the new description replaces the old
            // one; line money is 3.5 x 20 = 70 and 3 x 95 = 285, baskets 3 x 10 = 30.
            var saved = PendingSaleEdit.MakePendingSale(old, new List<ModifiableSaleProduct> { byWeight, byPackage }, "新");

            Assert.Equal("97", saved.Id);
            Assert.Equal("赵六", saved.VipName);
            Assert.Equal("新", saved.Description);
            Assert.Equal("1", saved.ProductList[0].Id);
            Assert.Equal(20m, saved.ProductList[0].ProductWeight);
            Assert.Equal(70m, saved.ProductList[0].SaleMoney); // 3.5 x (21.5 - 1.5)
            Assert.Equal(285m, saved.ProductList[1].SaleMoney);
            Assert.Equal(30m, saved.ProductList[1].BasketMoney);
            Assert.Equal(0, saved.ProductList[1].PeelCount.GetValueOrDefault());
            // Header totals sum the lines: money 70 + 285 = 355, count 2 + 3 = 5.
            Assert.Equal(355m, saved.SaleMoney);
            Assert.Equal(5m, saved.ProductCount);
            Assert.Equal(1.5m, saved.PeelWeight);
            Assert.Equal(3, saved.BasketCount);
            Assert.Equal(30m, saved.BasketMoney);
        }

        // the edited lines are checked as the sale edit checks them: the first fault is named
        [Theory]
        [InlineData("", "3", "2", null, "请填写商品件数！")]
        [InlineData("2", "0", "2", null, "商品价格不能为0！")]
        [InlineData("2", "3", "", null, "请填写过称重量！")]
        [InlineData("2", "3", "1.5", "2", "商品毛重必须大于皮重！")]
        [InlineData("2", "3", "21.5", "2", null)]
        public void EditedHeldOrder_Check(string count, string price, string weight, string peelCount, string expected)
        {
            // The base line is valid; each row empties or spoils one field, and a peel count of 2
            // at 0.75 makes the peel 1.5, so a gross of 1.5 is refused and 21.5 passes.
            var line = Edit(new PendingSaleProduct { SaleMode = 1, ProductCount = 1, ProductWeight = 10m, ProductPrice = 3m, PeelCount = 1, UnitPeelWeight = 0.75m, PeelWeight = 0.75m });
            line.ProductCountAsString = count;
            line.ProductPriceAsString = price;
            line.ProductWeightAsString = weight;
            if (peelCount != null) line.PeelCountAsString = peelCount;

            // Check returns the message of the first failed rule, or null when every line passes.
            Assert.Equal(expected, PendingSaleEdit.Check(new List<ModifiableSaleProduct> { line }));
        }
    }
}
