namespace ValriRa.common.enums
{
    /// <summary>
    /// State of a supply batch (supply_batch_state), the codes of OrderStateEnum.
    /// </summary>
    public enum SupplyBatchStateEnum
    {
        /// <summary>
        /// 作废
        /// </summary>
        Invalid = 0,
        /// <summary>
        /// 核算
        /// </summary>
        Finished = 3,
        /// <summary>
        /// 删除（修改后的旧批次）
        /// </summary>
        Del = 9
    }
}
