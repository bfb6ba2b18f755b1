/*
 * Carries seven settable string values for the print code, with no logic or validation; every
 * property starts null until assigned.
 */
namespace ValriRa.print.utils {
    public class ZfBzInfo {
        public string ZfTitle { get; set; }

        public string Zffs { get; set; }

        public string Je { get; set; }

        public string Yh { get; set; }

        public string Bz { get; set; }

        public string ZfBz { get; set; }

        public string Summary { get; set; }
    }
}
