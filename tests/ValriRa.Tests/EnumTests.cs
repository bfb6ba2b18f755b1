/*
 * Checks the code lookups of DocumentTypeEnum and PayModeEnum. FromCode returns the instance for a
 * known code and null for an unknown, null or comma-joined code.
 */
using ValriRa.common.byenum;
using Xunit;

namespace ValriRa.Tests
{
    public class EnumTests
    {
        [Fact]
        public void DocumentTypeFromCode_FindsACodeTheProgramUses()
        {
            const string code = "DXHSFJ";
            var documentType = DocumentTypeEnum.FromCode(code);
            Assert.NotNull(documentType);
            Assert.Equal(code, documentType.Code);
            Assert.False(string.IsNullOrEmpty(documentType.Name));
            // Assert.Same requires FromCode to hand back the static instance itself, not an equal
            // copy, and ToString is expected to give the code.
            Assert.Same(DocumentTypeEnum.ZC, DocumentTypeEnum.FromCode("ZC"));
            Assert.Equal("ZCFJ", DocumentTypeEnum.ZCFJ.ToString());
        }

        [Fact]
        public void DocumentTypeFromCode_UnknownOrNullIsNull()
        {
            Assert.Null(DocumentTypeEnum.FromCode("JSHX"));
            Assert.Null(DocumentTypeEnum.FromCode(null));
        }

        [Theory]
        [InlineData("XJ", "现金")]
        [InlineData("YE", "充值卡")]
        [InlineData("YH", "优惠")]
        public void PayModeFromCode_GivesTheName(string code, string name)
        {
            Assert.Equal(name, PayModeEnum.FromCode(code).Name);
        }

        [Fact]
        public void PayModeFromCode_CombinedOrUnknownIsNull()
        {
            // FromCode matches the whole string, so a comma-joined list of codes finds nothing.
            Assert.Null(PayModeEnum.FromCode("XJ,WZF"));
        }
    }
}
