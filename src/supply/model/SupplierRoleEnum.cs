namespace ValriRa.supply.model
{
    /// <summary>
    /// Role of a supplier (t_supplier.supplier_role). The private constructor keeps Hz and Gs the
    /// only instances; compare codes through Code.
    /// </summary>
    public class SupplierRoleEnum
    {
        private SupplierRoleEnum(int code)
        {
            Code = code;
        }

        public int Code { get; }

        /// <summary>
        /// 货主: consignor, goods sold on commission
        /// </summary>
        public static readonly SupplierRoleEnum Hz = new SupplierRoleEnum(1);
        /// <summary>
        /// 供商: supplier of the shop's own goods
        /// </summary>
        public static readonly SupplierRoleEnum Gs = new SupplierRoleEnum(2);
    }
}
