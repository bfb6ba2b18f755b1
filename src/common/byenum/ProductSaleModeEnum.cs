namespace ValriRa.common.byenum
{
    /// <summary>
    /// Sale mode of a product (sale_mode): by weight or by count.
    /// </summary>
    public enum ProductSaleModeEnum
    {
        BYWEIGHT = 1,
        BYCOUNT = 2
    }
}
