/*
 * Holds the Id of a sale or held order being voided and the reason given for it.
 */
namespace ValriRa.sale.model
{
    /// <summary>
    /// 作废销售单/挂单时提交的内容：单据Id与作废原因
    /// </summary>
    public class PostSale
    {
        public string Id { get; set; }

        public string Description { get; set; }
    }
}
