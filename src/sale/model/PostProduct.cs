namespace ValriRa.sale.model
{
    /// <summary>
    /// 批量修改商品（如重新显示隐藏的商品）时提交的内容
    /// </summary>
    public class PostProduct
    {
        public string Id { get; set; }

        public int? EnableFlag { get; set; }
    }
}
