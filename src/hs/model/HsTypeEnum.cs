namespace ValriRa.hs.model
{
    /// <summary>
    /// 代销核算的代销费方式：1 按整批填一个总额，2 按商品逐个填单位代销费
    /// </summary>
    public enum HsTypeEnum
    {
        ProductUnit = 1,
        Batch = 2
    }
}
