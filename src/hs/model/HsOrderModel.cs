using System.Collections.ObjectModel;
using ValriRa.supply.model;

namespace ValriRa.hs.model
{
    /// <summary>
    /// 下架单窗口的数据：单据本身及其商品与费用列表
    /// </summary>
    public class HsOrderModel
    {
        public HsOrderModel(SupplyBalance supplyBalance)
        {
            SupplyBalance = supplyBalance;
            // A null list becomes an empty collection, so bindings always get a list.
            ObservedOverviewProducts = supplyBalance.ProductList == null
                ? new ObservableCollection<SupplyBalanceProduct>()
                : new ObservableCollection<SupplyBalanceProduct>(supplyBalance.ProductList);
            // The collections copy the lists, so adding or removing rows here leaves
            // supplyBalance's lists as they were.
            ObservedSupplierSzs = supplyBalance.SzList == null
                ? new ObservableCollection<SupplyBalanceSz>()
                : new ObservableCollection<SupplyBalanceSz>(supplyBalance.SzList);
        }

        public SupplyBalance SupplyBalance { get; private set; }

        public ObservableCollection<SupplyBalanceProduct> ObservedOverviewProducts { get; private set; }

        public ObservableCollection<SupplyBalanceSz> ObservedSupplierSzs { get; private set; }
    }
}
