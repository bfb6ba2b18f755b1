/*
 * Checks that BeanUtils.CopyProperties copies matching properties from a source onto an existing
 * target, leaving the target's value in place where the source value is null or the source
 * property carries IgnoreCopy.
 */
using ValriRa.common.annotation;
using ValriRa.common.utils;
using Xunit;

namespace ValriRa.Tests
{
    public class BeanUtilsTests
    {
        private class Source
        {
            public string Name { get; set; }
            public string Code { get; set; }
            [IgnoreCopy]
            public string Secret { get; set; }
        }

        private class Target
        {
            public string Name { get; set; }
            public string Code { get; set; }
            public string Secret { get; set; }
        }

        [Fact]
        public void CopyProperties_CopiesValues_SkipsIgnoreCopyAndNulls()
        {
            // Code and Secret are preset so the assertions can tell a skipped copy from an
            // overwrite.
            var target = new Target { Code = "kept", Secret = "old" };

            BeanUtils.CopyProperties(new Source { Name = "n", Code = null, Secret = "new" }, target);

            Assert.Equal("n", target.Name);
            Assert.Equal("kept", target.Code);
            Assert.Equal("old", target.Secret);
        }
    }
}
