using System.Linq;
using System.Windows;
using ValriRa.common.cache;
using ValriRa.confirm.window;

namespace ValriRa.common.byenum
{
    /// <summary>
    /// 权限: what an employee may do. The logged-in employee's Permission (t_employee.permission)
    /// holds the codes granted, separated by commas, e.g. "sale,zf,vip_js". The private
    /// constructor keeps the static instances the only ones.
    /// </summary>
    public class PermissionEnum
    {
        private PermissionEnum(string code, string name)
        {
            Code = code;
            Name = name;
        }

        public string Code { get; }
        public string Name { get; }

        public static readonly PermissionEnum Sale = new PermissionEnum("sale", "销售");
        public static readonly PermissionEnum Zf = new PermissionEnum("zf", "作废单据");
        public static readonly PermissionEnum OrderEdit = new PermissionEnum("order_edit", "修改单据");
        public static readonly PermissionEnum ProductPriceEdit = new PermissionEnum("product_price_edit", "修改商品价格");
        public static readonly PermissionEnum VipJs = new PermissionEnum("vip_js", "客户结算");
        public static readonly PermissionEnum Supply = new PermissionEnum("supply", "进货");
        public static readonly PermissionEnum SupplierJs = new PermissionEnum("supplier_js", "供商结算");
        public static readonly PermissionEnum Sz = new PermissionEnum("sz", "收支");
        public static readonly PermissionEnum DxXj = new PermissionEnum("dx_xj", "代销下架");
        public static readonly PermissionEnum Logoff = new PermissionEnum("logoff", "注销本地账户");

        /// <summary>
        /// Whether the logged-in employee holds the permission (false with nobody logged in). When
        /// refused and showMessage is set, tells so in a MessageWindow over owner.
        /// </summary>
        public static bool Check(PermissionEnum permission, Window owner, bool showMessage = false)
        {
            var granted = HasPermission(TenantInfoCache.Employee?.Permission, permission);
            if (!granted && showMessage)
            {
                new MessageWindow("您没有“" + permission.Name + "”的权限！", false, false, owner, MessageType.Info).ShowDialog();
            }
            return granted;
        }

        /// <summary>
        /// Whether a comma-separated permission list holds the code of permission.
        /// </summary>
        private static bool HasPermission(string permissions, PermissionEnum permission)
        {
            if (string.IsNullOrWhiteSpace(permissions)) return false;
            return permissions.Split(',').Any(p => p.Trim() == permission.Code);
        }
    }
}
