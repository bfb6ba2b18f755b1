namespace ValriRa.product.model
{
    /// <summary>
    /// 销售方式（1 散斤 | 2 片头 | 3 定重）
    /// </summary>
    public class SaleFuncMode
    {
        /// <summary>
        /// 散斤
        /// </summary>
        public const int XS = 1;
        /// <summary>
        /// 片头
        /// </summary>
        public const int XT = 2;
        /// <summary>
        /// 定重
        /// </summary>
        public const int PD = 3;
    }
}
