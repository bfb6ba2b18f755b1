namespace ValriRa.common.enums
{
    /// <summary>
    /// Supplier role of a product's supply (t_supplier.supplier_role), as SupplierRoleEnum codes it.
    /// </summary>
    public enum ProductSupplyTypeEnum
    {
        /// <summary>
        /// 货主: consignor, whose name prefixes the batch label
        /// </summary>
        Provider_Supplier = 1
    }
}
