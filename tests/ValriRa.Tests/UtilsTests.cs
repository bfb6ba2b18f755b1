/*
 * Tests the shared helpers for rounding and formatting amounts, day bounds as text and as
 * millisecond timestamps, trimming blank text, and checking typed input. Each case feeds fixed
 * values and compares them with the exact expected string or value.
 */
using System;
using ValriRa.common;
using ValriRa.common.utils;
using Xunit;

namespace ValriRa.Tests
{
    public class UtilsTests
    {
        [Theory]
        [InlineData("2.345", "2.35")]
        [InlineData("-2.345", "-2.35")]
        [InlineData("2.344", "2.34")]
        public void Round_MidpointGoesAwayFromZero(string value, string expected)
        {
            // 2.345 rounds to 2.35 and -2.345 to -2.35, so a midpoint moves away from zero rather
            // than to the even digit.
            Assert.Equal(decimal.Parse(expected), MathCalculateUtil.Round(decimal.Parse(value), 2));
        }

        [Fact]
        public void RoundAsStringWithDecimalExactly_AlwaysShowsTheDigits_TwoByDefault()
        {
            Assert.Equal("12.50", MathCalculateUtil.RoundAsStringWithDecimalExactly(12.5m));
            // The digit count is kept even when rounding carries: 2.9996 to three places becomes
            // 3.000, not 3.
            Assert.Equal("3.000", MathCalculateUtil.RoundAsStringWithDecimalExactly(2.9996m, 3));
        }

        [Theory]
        [InlineData("2.54", "2.5")]
        [InlineData("3.04", "3")]
        public void RoundAsString_DropsTrailingZeros(string value, string expected)
        {
            Assert.Equal(expected, MathCalculateUtil.RoundAsString(decimal.Parse(value), 1));
        }

        [Fact]
        public void ToString_OfNullAmount_IsEmpty()
        {
            // A null amount formats as an empty string, while a value still follows the pattern
            // and loses its trailing zeros.
            Assert.Equal("", MathCalculateUtil.ToString((decimal?)null, "0.####"));
            Assert.Equal("1.5", MathCalculateUtil.ToString((decimal?)1.5000m, "0.####"));
        }

        [Theory]
        [InlineData("10.07", "壹拾元零柒分")]
        [InlineData("0.05", "伍分")]
        [InlineData("100010000", "壹亿零壹万元整")]
        [InlineData("1000100", "壹佰万零壹佰元整")]
        [InlineData("-12", "负壹拾贰元整")]
        [InlineData("0.00", "零元整")]
        [InlineData("", "")]
        public void MoneyToUpper_WritesChineseCapitalAmount(string money, string expected)
        {
            Assert.Equal(expected, Dx.MoneyToUpper(money));
        }

        [Fact]
        public void GetDate_GivesStartOrEndOfDay()
        {
            var time = new DateTime(2024, 3, 5, 14, 7, 9);
            // Mode 1 gives midnight and mode 2 the last second of the same day, both as yyyy-MM-dd
            // HH:mm:ss text.
            Assert.Equal("2024-03-05 00:00:00", DateTimeUtils.GetDate(time, 1));
            Assert.Equal("2024-03-05 23:59:59", DateTimeUtils.GetDate(time, 2));
        }

        [Fact]
        public void DayTimestamps_SpanTheWholeDayInMilliseconds()
        {
            var time = new DateTime(2024, 3, 5, 14, 7, 9);
            var start = DateTimeUtils.GetDateStartTimestamp(time);
            Assert.Equal(DateTimeUtils.ConvertDateTimeToInt(time.Date), start);
            // The end stamp is the start plus 86,400,000 ms less one, so a day's range is
            // inclusive at both ends.
            Assert.Equal(start + 24 * 60 * 60 * 1000 - 1, DateTimeUtils.GetDateEndTimestamp(time));
            // The Unix epoch in UTC maps to 0, so the values are milliseconds since 1970.
            Assert.Equal(0, DateTimeUtils.ConvertDateTimeToInt(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)));
        }

        [Fact]
        public void GetNullIfNullOrWhiteSpaceAndTrim_BlankIsNull()
        {
            Assert.Null(StringUtils.GetNullIfNullOrWhiteSpaceAndTrim("  "));
            Assert.Equal("备注", StringUtils.GetNullIfNullOrWhiteSpaceAndTrim(" 备注 "));
        }

        [Theory]
        [InlineData("12.5", "12.5")]
        [InlineData("a1.2.3", "1.23")]
        [InlineData(".5", "0.5")]
        [InlineData("007", "7")]
        [InlineData("0.05", "0.05")]
        [InlineData("12.", "12.")]
        public void MakeDecimalValue_LeavesParseableAmountText(string typed, string expected)
        {
            // The cases show the cleanup: non-digits are dropped, only the first point is kept
            // ("a1.2.3" gives 1.23), a leading point gains a 0, leading zeros go, and a trailing
            // point stays.
            var value = InputCheck.MakeDecimalValue(typed);
            Assert.Equal(expected, value);
            // Convert.ToDecimal throws on text that is not a number, which fails the test; "12."
            // still parses as 12.
            Convert.ToDecimal(value);
        }

        [Theory]
        [InlineData("12", "3", true)]
        [InlineData("12", ".", true)]
        [InlineData("1.2", ".", false)]
        [InlineData("12", "a", false)]
        public void NumberCheck_AllowsDigitsAndOnePoint(string text, string input, bool expected)
        {
            // A point is accepted only while the text has none, and any other non-digit is
            // refused.
            Assert.Equal(expected, InputCheck.NumberCheck(text, input));
        }

        [Theory]
        [InlineData("13812345678", true)]
        [InlineData("23812345678", false)]
        [InlineData("1381234567", false)]
        public void MobilePhoneCheck_ElevenDigitsStartingWithOne(string phone, bool expected)
        {
            Assert.Equal(expected, InputCheck.MobilePhoneCheck(phone));
        }

        [Theory]
        [InlineData("shop01", true)]
        [InlineData("1shop", false)]
        [InlineData("shop_01", false)]
        public void UserNameCheck_LetterFirstThenLettersAndDigits(string name, bool expected)
        {
            Assert.Equal(expected, InputCheck.UserNameCheck(name));
        }

        [Theory]
        [InlineData("鲁A12345", true)]
        [InlineData("B 01", false)]
        [InlineData("B-01", false)]
        public void NameCheck_ChineseLettersAndDigitsOnly(string name, bool expected)
        {
            // A space or hyphen makes the name invalid, while Chinese characters, letters and
            // digits pass.
            Assert.Equal(expected, InputCheck.NameCheck(name));
        }
    }
}
