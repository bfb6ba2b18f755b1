/*
 * One payment line of a submitted document: the pay mode and its amount, both optional.
 */
namespace ValriRa.pay.model
{
    /// <summary>
    /// 提交单据时的付款行：支付方式与金额
    /// </summary>
    public class PostPay
    {
        public string PayMode { get; set; }

        public decimal? Money { get; set; }
    }
}
