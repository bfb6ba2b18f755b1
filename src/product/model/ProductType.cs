/*
 * A product category row of t_product_type with a UI selection flag that notifies bindings;
 * DelFlag and MqttOptType carry no ByTable column.
 */
using ValriRa.common.annotation;
using ValriRa.common.model;

namespace ValriRa.product.model
{
    /// <summary>
    /// 商品分类，本地表t_product_type（表中无enable_flag/description列，故不继承BaseModel）
    /// </summary>
    [ByTable(Table = "t_product_type")]
    public class ProductType : NotifyPropertyChangedModel
    {
        private bool _selected;

        [ByTable(Column = "id", PrimaryKey = true)]
        public string Id { get; set; }

        [ByTable(Column = "product_type_name")]
        public string ProductTypeName { get; set; }

        [ByTable(Column = "px")]
        public int? Px { get; set; }

        public int? DelFlag { get; set; }

        //mqtt操作 0表示是新增数据 1表示是更新数据 2表示是删除数据
        public int? MqttOptType { get; set; }

        /// <summary>
        /// 界面上是否选中
        /// </summary>
        public bool Selected
        {
            get { return _selected; }
            // The change is raised on every set, even when the value is the same, so bound lists
            // always refresh.
            set
            {
                _selected = value;
                OnPropertyChanged("Selected");
            }
        }
    }
}
