/*
 * Maps one income or expense type row of the local t_sz_type table through ByTable attributes,
 * each column bound to one property.
 */
using ValriRa.common.annotation;

namespace ValriRa.sz.model
{
    /// <summary>
    /// 收支类型（费用项目），本地表t_sz_type（表中无description/created_*列，故不继承BaseModel）
    /// </summary>
    [ByTable(Table = "t_sz_type")]
    public class SzType
    {
        [ByTable(Column = "id", PrimaryKey = true)]
        public string Id { get; set; }

        [ByTable(Column = "sz_type_code")]
        public string SzTypeCode { get; set; }

        [ByTable(Column = "sz_type_name")]
        public string SzTypeName { get; set; }

        [ByTable(Column = "document_type")]
        public string DocumentType { get; set; }

        [ByTable(Column = "last_using")]
        public int? LastUsing { get; set; }

        [ByTable(Column = "enable_flag")]
        public int? EnableFlag { get; set; }

        /// <summary>
        /// 是否默认 1默认
        /// </summary>
        [ByTable(Column = "default_flag")]
        public int? DefaultFlag { get; set; }

        [ByTable(Column = "default_money")]
        public decimal? DefaultMoney { get; set; }

        /// <summary>
        /// DelFlag and MqttOptType carry no ByTable column attribute, unlike the mapped properties
        /// above.
        /// </summary>
        public int? DelFlag { get; set; }

        //mqtt操作 0表示是新增数据 1表示是更新数据 2表示是删除数据
        public int? MqttOptType { get; set; }
    }
}
