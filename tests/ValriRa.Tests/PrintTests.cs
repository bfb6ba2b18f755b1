/*
 * Checks slip texts from PrintTemplate, PrintUtils and PrintUtilsVipDz: #{...} placeholders are
 * filled from a ZfBzInfo, amounts are repeated in Chinese capital numerals, and pay modes and
 * print times are formatted. Private helpers are reached by reflection, so renaming them or
 * changing their parameters fails only at run time.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using ValriRa.common.model;
using ValriRa.pay.model;
using ValriRa.print.utils;
using Xunit;

namespace ValriRa.Tests
{
    public class PrintTests
    {
        private static object CallPrivate(Type type, string name, object[] args)
        {
            // Finds only non-public static methods; for a wrong name GetMethod returns null and
            // the Invoke call throws NullReferenceException.
            return type.GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args);
        }

        [Fact]
        public void RefundSlip_PrintsAmountInCapitalsAndVoidNoteAfterRemark()
        {
            // JsRow gives the amount with ￥ and in capitals; DescriptionRow gives the remark, then
            // the void note MakeZfBz builds from name, MM-dd HH:mm time and reason.
            var text = PrintTemplate.MakeCzOrderContentWide("#{JsRow}|#{DescriptionRow}", new ZfBzInfo
            {
                Je = "1005.30",
                ZfTitle = "支付方式",
                Zffs = "现金",
                Bz = "急",
                ZfBz = PrintUtils.MakeZfBz("张三", new DateTime(2024, 3, 5, 14, 5, 0), "错单")
            }, 0);

            Assert.Contains("￥1005.30", text);
            Assert.Contains("壹仟零伍元叁角整", text);
            Assert.EndsWith("|备注:急 作废:(张三 03-05 14:05)错单", text);

            // markup characters in a remark print as text instead of breaking the slip's markup
            text = PrintTemplate.MakeCzOrderContentWide("#{DescriptionRow}", new ZfBzInfo { Bz = "A&B<1>" }, 0);
            // &, < and > in the remark are escaped as XML entities.
            Assert.Equal("备注:A&amp;B&lt;1&gt;", text);
        }

        [Theory]
        [InlineData(true, "优惠金额")]
        [InlineData(false, "抹零金额")]
        public void SettlementSlip_NamesTheRoundOffRowByPayer(bool isVipJs, string label)
        {
            // The round-off row's label depends on isVipJs, and both amounts are spelled out in
            // capitals.
            var text = PrintTemplate.MakeJsOrderContentWide("#{JsRow}", new ZfBzInfo { Je = "20.00", Yh = "0.50" }, 0, isVipJs);

            Assert.Contains(label, text);
            Assert.Contains("贰拾元整", text);
            Assert.Contains("伍角整", text);
        }

        [Theory]
        [InlineData("XSFJ", "错单")]
        [InlineData("XS", "急")]
        public void Description_OfVoidedDocumentIsTheVoidReason(string documentType, string expected)
        {
            // For XSFJ the void reason replaces the remark; for XS the remark is kept.
            Assert.Equal(expected, PrintTemplate.MakeDescription(documentType, "急", "错单"));
        }

        [Fact]
        public void PrintTime_DirectPrintStampsDocumentTime_ReprintStampsNow()
        {
            var recorded = new DateTime(2024, 3, 5, 9, 0, 0);
            var rejected = new DateTime(2024, 3, 6, 10, 30, 0);

            // Direct print stamps the document time, or the rejection time when the third argument
            // is true; a reprint stamps the current time, checked within a minute.
            Assert.Equal("2024-03-05 09:00:00", PrintUtils.MakePrintTime(true, recorded, false, rejected));
            Assert.Equal("2024-03-06 10:30:00", PrintUtils.MakePrintTime(true, recorded, true, rejected));
            var reprint = DateTime.Parse(PrintUtils.MakePrintTime(false, recorded, true, rejected));
            Assert.True(Math.Abs((DateTime.Now - reprint).TotalMinutes) < 1);
        }

        [Fact]
        public void PayModeLine_NamesOneMode_SkipsDiscount_JoinsTwoWithAmounts()
        {
            Func<List<Pay>, bool, string> zffs = (pays, printMoney) =>
                (string)CallPrivate(typeof(PrintUtils), "MakeSaleZffs", new object[] { pays, printMoney });
            var cash = new Pay { PayMode = "XJ", Money = -30m };
            var card = new Pay { PayMode = "YLK", Money = 12.5m };

            // One payment prints its name alone, a YH line is dropped, two payments join name and
            // absolute amount with + (*** when printMoney is false), and null gives an empty
            // string.
            Assert.Equal("现金", zffs(new List<Pay> { cash }, true));
            Assert.Equal("银联卡", zffs(new List<Pay> { new Pay { PayMode = "YH", Money = 1m }, card }, true));
            Assert.Equal("现金30.00+银联卡12.50", zffs(new List<Pay> { cash, card }, true));
            Assert.Equal("现金***+银联卡***", zffs(new List<Pay> { cash, card }, false));
            Assert.Equal("", zffs(null, true));
        }

        [Fact]
        public void CustomerStatementTotals_NetTheCrateDepositsAndCountTheRows()
        {
            var summary = new DzSummaryInfo
            {
                ProductCountAsString = "4",
                ProductWeightAsString = "12.5/斤",
                ProductMoney = 100m,
                SyInfo = "5/50",
                TyInfo = "2/-20",
                LjMoney = 88m
            };
            // The third argument is by reference: Invoke writes its new value back into args,
            // expected to go from 0 to 3 x 24.11.
            var args = new object[] { summary, "QBZD", 0d };

            var text = (string)CallPrivate(typeof(PrintUtilsVipDz), "MakeTotalWide", args);

            Assert.Contains("合计商品", text);
            Assert.Contains(">12.5<", text);
            Assert.Contains("合计押金", text);
            // The deposit count nets 5 against 2 to 3 and the money 50 + (-20) to 30.00, while the
            // row with no data behind it is left out.
            Assert.Contains(">3<", text);
            Assert.Contains(">30.00<", text);
            Assert.DoesNotContain("合计附加费", text);
            Assert.Contains(">88.00<", text);
            Assert.Equal(3 * 24.11, (double)args[2], 6);
        }
    }
}
