using ValriRa.common.annotation;

namespace ValriRa.common.model
{
    /// <summary>
    /// Base of the rows that can be switched off (enable_flag) and that sync or MQTT deletes when
    /// DelFlag is 1.
    /// </summary>
    public class EnableEntityBaseModel : BaseModel
    {
        [ByTable(Column = "enable_flag")]
        public int? EnableFlag { get; set; }

        public int? DelFlag { get; set; }
    }
}
