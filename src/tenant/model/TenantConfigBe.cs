/*
 * Plain name/value pair with string Name and Val properties.
 */
namespace ValriRa.tenant.model
{
    public class TenantConfigBe
    {
        public string Name { get; set; }

        public string Val { get; set; }
    }
}
