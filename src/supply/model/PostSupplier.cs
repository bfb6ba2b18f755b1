/*
 * Plain data carriers: PostSupplier holds a supplier's text fields and PostSupplierQk carries only
 * an Id.
 */
namespace ValriRa.supply.model
{
    public class PostSupplier
    {
        public string Id { get; set; }
        public string SupplierName { get; set; }
        public string MobilePhone { get; set; }
        public string Telephone { get; set; }
        public string Address { get; set; }
        public string Description { get; set; }
        public string Tag { get; set; }
    }

    public class PostSupplierQk
    {
        public string Id { get; set; }
    }
}
