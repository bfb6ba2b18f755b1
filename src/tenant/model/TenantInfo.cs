/*
 * Tenant profile row mapped to t_tenant_info, with a ByTable attribute naming each stored column.
 * The three payment-code properties come in pairs: setting a ...Url property keeps the full value
 * and derives the stored link column from the text after its last '/'. DefaultSkLink then picks
 * one of the three stored links by WmLinkCode. Device, Password, Referrer and Rt carry no ByTable
 * attribute.
 */
using System;
using ValriRa.common.annotation;

namespace ValriRa.tenant.model
{
    [ByTable(Table = "t_tenant_info")]
    public class TenantInfo
    {
        [ByTable(Column = "tenant_id", PrimaryKey = true)]
        public long TenantId { get; set; }

        [ByTable(Column = "username")] public String Username { get; set; }

        [ByTable(Column = "tenant_name")]
        public String TenantName { get; set; }

        [ByTable(Column = "mobile_phone")] public String MobilePhone { get; set; }

        [ByTable(Column = "tel_phone")] public String TelPhone { get; set; }

        [ByTable(Column = "first_address")]
        public String FirstAddress { get; set; }

        [ByTable(Column = "second_address")]
        public String SecondAddress { get; set; }

        [ByTable(Column = "third_address")]
        public String ThirdAddress { get; set; }

        [ByTable(Column = "fourth_address")]
        public String FourthAddress { get; set; }

        [ByTable(Column = "address")] public String Address { get; set; }

        [ByTable(Column = "industry")] public String Industry { get; set; }

        /// <summary>
        /// Backing field for PersonalAlipayCodeLinkUrl; only the derived PersonalAlipayCodeLink has
        /// a column.
        /// </summary>
        private String _personalAlipayCodeLinkUrl;

        [ByTable(Column = "personal_alipay_code_link")]
        public String PersonalAlipayCodeLink { get; set; }

        public String PersonalAlipayCodeLinkUrl
        {
            get { return _personalAlipayCodeLinkUrl; }
            set
            {
                _personalAlipayCodeLinkUrl = value;
                if (!string.IsNullOrWhiteSpace(value))
                {
                    // Keeps the part after the last '/', e.g. "x/y/pay.png" gives "pay.png". With
                    // no '/', LastIndexOf returns -1, so the whole string is kept. A null or blank
                    // Url leaves the existing link unchanged.
                    PersonalAlipayCodeLink = value.Substring(value.LastIndexOf("/") + 1);
                }
            }
        }

        private String _personalWechatCodeLinkUrl;

        [ByTable(Column = "personal_wechat_code_link")]
        public String PersonalWechatCodeLink { get; set; }

        public String PersonalWechatCodeLinkUrl
        {
            get { return _personalWechatCodeLinkUrl; }
            set
            {
                _personalWechatCodeLinkUrl = value;
                if (!string.IsNullOrWhiteSpace(value))
                {
                    // Same trimming as the Alipay link: only the text after the last '/' is
                    // stored.
                    PersonalWechatCodeLink = value.Substring(value.LastIndexOf("/") + 1);
                }
            }
        }

        private String _personalYlkCodeLinkUrl;

        [ByTable(Column = "personal_ylk_code_link")]
        public String PersonalYlkCodeLink { get; set; }

        public String PersonalYlkCodeLinkUrl
        {
            get { return _personalYlkCodeLinkUrl; }
            set
            {
                _personalYlkCodeLinkUrl = value;
                if (!string.IsNullOrWhiteSpace(value))
                {
                    // Same trimming as the other two links, and likewise skipped for a null or
                    // blank value.
                    PersonalYlkCodeLink = value.Substring(value.LastIndexOf("/") + 1);
                }
            }
        }

        [ByTable(Column = "open_id")] public String OpenId { get; set; }

        [ByTable(Column = "wxacode_url")] public String WxacodeUrl { get; set; }

        [ByTable(Column = "supplier_wxacode_url")]
        public String SupplierWxacodeUrl { get; set; }

        /// <summary>
        /// Nullable selector read by DefaultSkLink; null is handled like any value other than 1 or
        /// 2.
        /// </summary>
        [ByTable(Column = "wm_link_code")] public int? WmLinkCode { get; set; }

        public String Device { get; set; }

        public String Password { get; set; }

        public String Referrer { get; set; }

        public Byte? Rt { get; set; }

        /// <summary>
        /// WmLinkCode 1 gives the Alipay link, 2 the WeChat link, and anything else, including
        /// null, the Ylk link. It returns the trimmed link columns, not the full Url properties.
        /// </summary>
        public String DefaultSkLink
        {
            get
            {
                if (WmLinkCode == 1)
                {
                    return PersonalAlipayCodeLink;
                }

                if (WmLinkCode == 2)
                {
                    return PersonalWechatCodeLink;
                }

                return PersonalYlkCodeLink;
            }
        }
    }
}
