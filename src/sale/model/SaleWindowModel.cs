/*
 * Holds the in-memory state behind a sale window: lookup maps for product types, packages,
 * products and suppliers, the collections bound for display, selection and search state, the
 * current vip, the tenant's sale settings and the cart. Setting Vip also pushes the value into
 * CartModel, so both refer to the same vip. ClearCollection empties most lookups and lists between
 * loads. TryToResetTenantConfig reloads settings from TenantConfig only while the cart is empty,
 * so settings stay fixed while a cart holds products.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using ValriRa.basket.model;
using ValriRa.product.model;
using ValriRa.supply.model;
using ValriRa.tenant.model;
using ValriRa.vip.model;

namespace ValriRa.sale.model
{
    public class SaleWindowModel
    {
        public readonly Dictionary<string, ProductType> ProductTypeByIdMap = new Dictionary<string, ProductType>();
        public readonly Dictionary<string, ProductPackage> ProductPackageByIdMap = new Dictionary<string, ProductPackage>();
        public readonly Dictionary<string, Product> ProductByIdMap = new Dictionary<string, Product>();
        /// <summary>
        /// Groups products under their type id, each entry a list that may hold several products.
        /// </summary>
        public readonly Dictionary<string, List<Product>> ProductsByTypeIdMap = new Dictionary<string, List<Product>>();
        
        public readonly ObservableCollection<Product> ObservedProducts = new ObservableCollection<Product>();
        /// <summary>
        /// Id lookup for the products currently in ObservedProducts, kept beside the observable
        /// list.
        /// </summary>
        public readonly Dictionary<string, Product> ObservedProductByIdMap = new Dictionary<string, Product>();
        
        public readonly ObservableCollection<Supplier> ObservedSuppliers = new ObservableCollection<Supplier>();
        public readonly Dictionary<string, Supplier> SupplierByIdMap = new Dictionary<string, Supplier>();
        public readonly List<Supplier> SupplierList = new List<Supplier>();
        /// <summary>
        /// Suppliers split into groups, each inner list one group.
        /// </summary>
        public readonly List<List<Supplier>> SupplierListByGroup = new List<List<Supplier>>();

        public readonly Dictionary<string, List<Product>> CachedProductsBySupplierMap = new Dictionary<string, List<Product>>();

        public string SelectedSupplierId { get; set; }
        public int SelectedSupplierRowIndex { get; set; }
        public bool SelectedSupplierInUp { get; set; }
        
        public int CurrentSupplierDisPlayStartRow { get; set; }

        public string SearchText { get; set; }

        private Vip _vip;
        public Vip Vip
        {
            get => _vip;
            // CartModel is initialised with the field, so it is never null here and the cart
            // always sees the vip just set, null included.
            set
            {
                _vip = value;
                CartModel.Vip = _vip;
            }
        }

        /// <summary>
        /// 会员储值列表
        /// </summary>
        public readonly ObservableCollection<VipSzItem> ObservedVipSzItems = new ObservableCollection<VipSzItem>();
        
        /// <summary>
        /// 会员挑筐记录
        /// </summary>
        public readonly ObservableCollection<BasketModel> ObservedTyItems = new ObservableCollection<BasketModel>();

        /// <summary>
        /// 零售销售租户配置
        /// </summary>
        public readonly SaleTenantConfig SaleTenantConfig = new SaleTenantConfig();
        
        /// <summary>
        /// 购物车数据
        /// </summary>
        public readonly SaleCartModel CartModel = new SaleCartModel();

        /// <summary>
        /// SupplierList, SupplierListByGroup, the selection and search properties, Vip and
        /// SaleTenantConfig are not touched here and keep their values.
        /// </summary>
        public void ClearCollection()
        {
            ObservedSuppliers.Clear();
            SupplierByIdMap.Clear();
            ObservedProductByIdMap.Clear();
            CachedProductsBySupplierMap.Clear();
            ProductTypeByIdMap.Clear();
            ProductPackageByIdMap.Clear();
            ProductByIdMap.Clear();
            ProductsByTypeIdMap.Clear();
            ObservedProducts.Clear();

            // Only the cart's product list and its id lookup are cleared, not the cart's other
            // state.
            CartModel.ObservedCartProducts.Clear();
            CartModel.ObservedCartProductByProductId.Clear();
            ObservedVipSzItems.Clear();
            ObservedTyItems.Clear();
        }

        public void TryToResetTenantConfig()
        {
            // A cart with products keeps the settings it started with.
            if (CartModel.ObservedCartProducts.Count != 0)
            {
                return;
            }
            SaleTenantConfig.AllowNegative = TenantConfig.AllowNegative();
            SaleTenantConfig.AllowFreePrice = TenantConfig.AllowSaleFreePrice();
            SaleTenantConfig.NegativePrompt = TenantConfig.AllowNegativePrompt();
            SaleTenantConfig.ExtraName = TenantConfig.GetExtraName();
            // Only the exact string "1" enables a flag; any other value, null included, leaves it
            // false.
            SaleTenantConfig.AllowExtra = TenantConfig.Get("ALLOW_EXTRA") == "1";
            SaleTenantConfig.AllowPeel = TenantConfig.Get("ALLOW_PEEL") == "1";
            SaleTenantConfig.AllowBasket = TenantConfig.Get("ALLOW_BASKET") == "1";
            SaleTenantConfig.AllowHz = TenantConfig.GetAllowHz();
        }
    }
}
