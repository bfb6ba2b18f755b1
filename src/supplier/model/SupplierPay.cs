/*
 * Carries one supplier or consignor payment document for a list: who was paid, by whom, how much
 * and the discount. Selected raises a property change on every set so a bound check column
 * updates. PayModesAsString turns the stored pay-mode code into its display name through
 * PayModeEnum.
 */
using ValriRa.common.byenum;
using ValriRa.common.model;

namespace ValriRa.supplier.model
{
    /// <summary>
    /// 付供商/货主款单：结算GSJS、先打结算GSXDJS、退款GSTK（及作废FJ）
    /// </summary>
    public class SupplierPay : OrderBaseModel
    {
        private bool _selected;

        public string Id { get; set; }

        public string PayCode { get; set; }

        public string SupplierId { get; set; }

        public string SupplierCode { get; set; }

        public string SupplierName { get; set; }

        public string SupplierMobilePhone { get; set; }

        /// <summary>
        /// 1货主 2供商
        /// </summary>
        public int? SupplierRole { get; set; }

        public string EmployeeName { get; set; }

        /// <summary>
        /// 付款方式code
        /// </summary>
        public string PayModes { get; set; }

        public decimal? PayMoney { get; set; }

        /// <summary>
        /// 优惠（抹零）金额
        /// </summary>
        public decimal? MlMoney { get; set; }

        public int Index { get; set; }

        /// <summary>
        /// The change is raised on every set, even when the value is the same as before.
        /// </summary>
        public bool Selected
        {
            get { return _selected; }
            set
            {
                _selected = value;
                OnPropertyChanged("Selected");
            }
        }

        /// <summary>
        /// 付款方式名称，未知的code原样显示
        /// </summary>
        public string PayModesAsString
        {
            get
            {
                return PayModeEnum.NameOf(PayModes);
            }
        }
    }
}
