/*
 * Tests customer settlement on selected debt and the text lines of a customer statement. The
 * statement builders are private static methods of PrintUtilsVipDz, so they are reached by
 * reflection and fed a VipDz built in memory.
 */
using System.Collections.Generic;
using System.Reflection;
using ValriRa.basket.model;
using ValriRa.confirm.model;
using ValriRa.print.utils;
using ValriRa.vip.model;
using Xunit;

namespace ValriRa.Tests
{
    /// <summary>
    /// Customer settlement (discount on the selected debt) and the customer statement's lines.
    /// </summary>
    public class VipTests
    {
        /// <summary>
        /// A wrong method name makes GetMethod return null, and the Invoke call then throws.
        /// </summary>
        private static string Statement(string name, VipDz vipDz)
        {
            return (string)typeof(PrintUtilsVipDz).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, new object[] { vipDz });
        }

        [Theory]
        [InlineData("30", "30", 70)]
        [InlineData("150", "100.00", 0)]
        [InlineData("", "", 100)]
        public void Settlement_DiscountIsCappedAtTheDebt_AndTheRestIsPaid(string yh, string shown, decimal money)
        {
            // Setting YhAsString caps the value at the debt of 100: "150" reads back as "100.00"
            // with Money 0, "30" leaves Money 70, and empty text leaves all 100 in Money.
            var js = new SelectJsModel(100m, 3) { YhAsString = yh };

            Assert.Equal(shown, js.YhAsString);
            Assert.Equal(money, js.Money);
            Assert.Equal(100m - money, js.Yh);
            Assert.Equal("关联单据3单", js.Text);
            // With one related document Text is null; with three it names the count.
            Assert.Null(new SelectJsModel(100m, 1).Text);
        }

        [Fact]
        public void Statement_BasketReturnsPrintUnsignedPrice_SkipLinesBesideAProduct()
        {
            var dz = new VipDz
            {
                BasketInCount = -3,
                BasketItemList = new List<BasketItem>
                {
                    new BasketItem { ProductId = "p1", BasketCount = 2, BasketPrice = 5m, BasketMoney = 10m },
                    new BasketItem { BasketCount = 3, BasketPrice = -10m, BasketMoney = -30m }
                }
            };

            var text = Statement("MakeSaleTy", dz);

            // The return line shows count and price unsigned, 3×10.00, but keeps the sign on the
            // money, -30.00; the item with a ProductId is left out.
            Assert.Contains("退筐:3×10.00=-30.00", text);
            Assert.DoesNotContain("退筐:2", text);
            dz.BasketInCount = 0;
            // With BasketInCount at 0 nothing is printed, even though the item list is unchanged.
            Assert.Equal("", Statement("MakeSaleTy", dz));
        }

        [Fact]
        public void Statement_ExpenseLinesPrintTheirNameAndUnsignedMoney()
        {
            var dz = new VipDz
            {
                VipSzItemList = new List<VipSzItem> { new VipSzItem { SzTypeName = "运费", SzMoney = -5m } }
            };

            // The expense money -5 prints unsigned as 5.00 after its type name.
            Assert.Contains("运费:5.00", Statement("MakeSaleZc", dz));
        }
    }
}
