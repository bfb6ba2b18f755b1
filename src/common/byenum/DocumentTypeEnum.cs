using System.Collections.Generic;

namespace ValriRa.common.byenum
{
    /// <summary>
    /// 单据类型. Every document carries one of these codes; a code ending in "FJ" is the voided
    /// (作废) form of the document of the same code without it. Name is the document name shown in
    /// lists and print titles, PrintName the shorter one of statements (supplier statements print
    /// PrintName + "单"). The private constructor keeps the static instances the only ones, so they
    /// compare by reference; ToString gives the code.
    /// </summary>
    public class DocumentTypeEnum
    {
        private static readonly Dictionary<string, DocumentTypeEnum> ByCode = new Dictionary<string, DocumentTypeEnum>();

        private DocumentTypeEnum(string code, string name, string printName = null)
        {
            Code = code;
            Name = name;
            PrintName = printName ?? name;
            ByCode[code] = this;
        }

        public string Code { get; }
        public string Name { get; }
        public string PrintName { get; }

        public static readonly DocumentTypeEnum XS = new DocumentTypeEnum("XS", "销售");
        public static readonly DocumentTypeEnum XSFJ = new DocumentTypeEnum("XSFJ", "销售作废");
        public static readonly DocumentTypeEnum XT = new DocumentTypeEnum("XT", "销售退货", "退货");
        public static readonly DocumentTypeEnum XTFJ = new DocumentTypeEnum("XTFJ", "销售退货作废");
        /// <summary>
        /// 销售界面暂存的挂单
        /// </summary>
        public static readonly DocumentTypeEnum GD = new DocumentTypeEnum("GD", "挂单");
        public static readonly DocumentTypeEnum GDFJ = new DocumentTypeEnum("GDFJ", "挂单作废");
        /// <summary>
        /// 客户下的订单（通知单）
        /// </summary>
        public static readonly DocumentTypeEnum DD = new DocumentTypeEnum("DD", "订单");
        /// <summary>
        /// 库存盘点
        /// </summary>
        public static readonly DocumentTypeEnum PD = new DocumentTypeEnum("PD", "盘点");
        /// <summary>
        /// 收押筐
        /// </summary>
        public static readonly DocumentTypeEnum SY = new DocumentTypeEnum("SY", "押筐");
        public static readonly DocumentTypeEnum SYFJ = new DocumentTypeEnum("SYFJ", "押筐作废");
        /// <summary>
        /// 退押筐
        /// </summary>
        public static readonly DocumentTypeEnum TY = new DocumentTypeEnum("TY", "退筐");
        public static readonly DocumentTypeEnum TYFJ = new DocumentTypeEnum("TYFJ", "退筐作废");
        /// <summary>
        /// 随销售单收的押筐
        /// </summary>
        public static readonly DocumentTypeEnum XSSY = new DocumentTypeEnum("XSSY", "销售押筐");
        /// <summary>
        /// 随退货单退的押筐
        /// </summary>
        public static readonly DocumentTypeEnum XTTY = new DocumentTypeEnum("XTTY", "退货退筐");
        /// <summary>
        /// 收支：支出
        /// </summary>
        public static readonly DocumentTypeEnum ZC = new DocumentTypeEnum("ZC", "支出");
        public static readonly DocumentTypeEnum ZCFJ = new DocumentTypeEnum("ZCFJ", "支出作废");
        /// <summary>
        /// 收支：收入
        /// </summary>
        public static readonly DocumentTypeEnum SR = new DocumentTypeEnum("SR", "收入");
        public static readonly DocumentTypeEnum SRFJ = new DocumentTypeEnum("SRFJ", "收入作废");
        public static readonly DocumentTypeEnum HYJS = new DocumentTypeEnum("HYJS", "客户结算");
        public static readonly DocumentTypeEnum HYJSFJ = new DocumentTypeEnum("HYJSFJ", "客户结算作废");
        /// <summary>
        /// 客户下单时的结算
        /// </summary>
        public static readonly DocumentTypeEnum HYXDJS = new DocumentTypeEnum("HYXDJS", "客户下单结算");
        public static readonly DocumentTypeEnum HYXDJSFJ = new DocumentTypeEnum("HYXDJSFJ", "客户下单结算作废");
        /// <summary>
        /// 退给客户的款
        /// </summary>
        public static readonly DocumentTypeEnum HYTK = new DocumentTypeEnum("HYTK", "客户退款");
        public static readonly DocumentTypeEnum HYTKFJ = new DocumentTypeEnum("HYTKFJ", "客户退款作废");
        public static readonly DocumentTypeEnum HYCZ = new DocumentTypeEnum("HYCZ", "客户充值");
        public static readonly DocumentTypeEnum HYCZFJ = new DocumentTypeEnum("HYCZFJ", "客户充值作废");
        public static readonly DocumentTypeEnum HYQK = new DocumentTypeEnum("HYQK", "客户欠款");
        public static readonly DocumentTypeEnum HYQKFJ = new DocumentTypeEnum("HYQKFJ", "客户欠款作废");
        /// <summary>
        /// 记在客户名下的支出
        /// </summary>
        public static readonly DocumentTypeEnum HYZC = new DocumentTypeEnum("HYZC", "客户支出");
        public static readonly DocumentTypeEnum HYZCFJ = new DocumentTypeEnum("HYZCFJ", "客户支出作废");
        /// <summary>
        /// 供商进货
        /// </summary>
        public static readonly DocumentTypeEnum JH = new DocumentTypeEnum("JH", "进货");
        public static readonly DocumentTypeEnum JHFJ = new DocumentTypeEnum("JHFJ", "进货作废");
        /// <summary>
        /// 退给供商的货
        /// </summary>
        public static readonly DocumentTypeEnum JT = new DocumentTypeEnum("JT", "进货退货", "退货");
        public static readonly DocumentTypeEnum JTFJ = new DocumentTypeEnum("JTFJ", "进货退货作废");
        /// <summary>
        /// 货主的代销货
        /// </summary>
        public static readonly DocumentTypeEnum DXJH = new DocumentTypeEnum("DXJH", "代销进货", "代销");
        public static readonly DocumentTypeEnum DXJHFJ = new DocumentTypeEnum("DXJHFJ", "代销进货作废");
        /// <summary>
        /// 代销货的核算（结算货款）
        /// </summary>
        public static readonly DocumentTypeEnum DXHS = new DocumentTypeEnum("DXHS", "代销核算", "核算");
        public static readonly DocumentTypeEnum DXHSFJ = new DocumentTypeEnum("DXHSFJ", "代销核算作废");
        /// <summary>
        /// 批次下架
        /// </summary>
        public static readonly DocumentTypeEnum XJ = new DocumentTypeEnum("XJ", "下架");
        public static readonly DocumentTypeEnum XJFJ = new DocumentTypeEnum("XJFJ", "下架作废");
        /// <summary>
        /// 代销批次下架
        /// </summary>
        public static readonly DocumentTypeEnum DXXJ = new DocumentTypeEnum("DXXJ", "代销下架");
        public static readonly DocumentTypeEnum DXXJFJ = new DocumentTypeEnum("DXXJFJ", "代销下架作废");
        /// <summary>
        /// 与供商/货主结算
        /// </summary>
        public static readonly DocumentTypeEnum GSJS = new DocumentTypeEnum("GSJS", "供商结算");
        public static readonly DocumentTypeEnum GSJSFJ = new DocumentTypeEnum("GSJSFJ", "供商结算作废");
        /// <summary>
        /// 下单时与供商的结算
        /// </summary>
        public static readonly DocumentTypeEnum GSXDJS = new DocumentTypeEnum("GSXDJS", "供商下单结算");
        public static readonly DocumentTypeEnum GSXDJSFJ = new DocumentTypeEnum("GSXDJSFJ", "供商下单结算作废");
        /// <summary>
        /// 供商退回的款
        /// </summary>
        public static readonly DocumentTypeEnum GSTK = new DocumentTypeEnum("GSTK", "供商退款");
        public static readonly DocumentTypeEnum GSTKFJ = new DocumentTypeEnum("GSTKFJ", "供商退款作废");
        /// <summary>
        /// 预付给供商的款
        /// </summary>
        public static readonly DocumentTypeEnum GSYF = new DocumentTypeEnum("GSYF", "供商预付");

        /// <summary>
        /// The instance of a code, or null for a null or unknown code.
        /// </summary>
        public static DocumentTypeEnum FromCode(string code)
        {
            if (code == null) return null;
            DocumentTypeEnum documentType;
            return ByCode.TryGetValue(code, out documentType) ? documentType : null;
        }

        public override string ToString()
        {
            return Code;
        }
    }
}
