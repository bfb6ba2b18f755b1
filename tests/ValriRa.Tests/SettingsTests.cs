using System.Collections.Generic;
using ValriRa.print.model;
using ValriRa.settings.model;
using Xunit;

namespace ValriRa.Tests
{
    public class SettingsTests
    {
        private static PrintSettingsModel Load(params string[] keyValues)
        {
            var list = new List<PrintConfig>();
            for (var i = 0; i < keyValues.Length; i += 2)
            {
                list.Add(new PrintConfig { Key = keyValues[i], Value = keyValues[i + 1] });
            }
            var model = new PrintSettingsModel();
            model.SetDefaultFromPrintConfigList(list);
            return model;
        }

        // the print page shows the stored t_print_config rows: a switch is on only for "1", an
        // unstored one keeps its default (on), texts are taken as stored (a stored size does not
        // reset the stored font size), and the settlement/refund switch is print_js alone
        [Fact]
        public void SetDefaultFromPrintConfigList_LoadsStoredSettings()
        {
            var model = Load(
                PrintConfig.PrintXs, "1",
                PrintConfig.PrintTenantAddress, "",
                PrintConfig.PrintSaleMoney, "true",
                PrintConfig.PrintJs, "0",
                PrintConfig.PrintVipJs, "1",
                PrintConfig.PrintSupplierJs, "1",
                PrintConfig.PrintTimes, "2",
                PrintConfig.PrintSize, "1",
                PrintConfig.PrintFontSize, "15",
                PrintConfig.PrinterName, "POS-80");

            Assert.True(model.PrintXs);
            Assert.False(model.PrintTenantAddress);
            Assert.False(model.PrintSaleMoney);
            Assert.False(model.PrintJs);
            Assert.True(model.PrintZf);
            Assert.Equal("2", model.PrintTimes);
            Assert.Equal("1", model.PrintSize);
            Assert.Equal("15", model.PrintFontSize);
            Assert.Equal("POS-80", model.PrinterName);
        }

        // print_ticket_mode "w" selects the wide preview/print, anything else the normal one
        [Theory]
        [InlineData("w", true)]
        [InlineData("n", false)]
        public void SetDefaultFromPrintConfigList_TicketMode(string mode, bool wide)
        {
            var model = Load(PrintConfig.PrintTicketMode, mode);
            Assert.Equal(wide, model.PrintWide);
            Assert.Equal(!wide, model.PrintNormal);
        }
    }
}
