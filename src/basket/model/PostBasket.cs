/*
 * Pairs a basket document id with the reason for voiding it.
 */
namespace ValriRa.basket.model
{
    /// <summary>
    /// 作废押筐单时提交的内容：单据Id与作废原因
    /// </summary>
    public class PostBasket
    {
        public string Id { get; set; }

        public string Description { get; set; }
    }
}
