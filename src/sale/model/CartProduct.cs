/*
 * One cart line whose Count, Weight and Price setters each raise a change notification and
 * recompute TotalMoney, so the total follows any edit. The basket, peel and extra fields are plain
 * properties that neither notify nor affect TotalMoney.
 */
using ValriRa.common.model;
using ValriRa.common.utils;
using ValriRa.product.model;

namespace ValriRa.sale.model
{
    /// <summary>
    /// 销售界面购物车中的一行商品
    /// </summary>
    public class CartProduct : NotifyPropertyChangedModel
    {
        private int _index;
        private decimal _count;
        private decimal _weight;
        private decimal _price;
        private decimal _totalMoney;

        public Product Product { get; set; }

        /// <summary>
        /// 1销售 2退货（SaleFuncMode）
        /// </summary>
        public int SaleFunc { get; set; }

        /// <summary>
        /// 购物车中的序号
        /// </summary>
        public int Index
        {
            get { return _index; }
            set
            {
                _index = value;
                OnPropertyChanged("Index");
            }
        }

        public decimal Count
        {
            get { return _count; }
            set
            {
                _count = value;
                OnPropertyChanged("Count");
                // Recomputed after every set, even when the product sells by weight and the count
                // does not change the total.
                ResetTotalMoney();
            }
        }

        /// <summary>
        /// 净重（毛重减去皮重）
        /// </summary>
        public decimal Weight
        {
            get { return _weight; }
            set
            {
                _weight = value;
                OnPropertyChanged("Weight");
                ResetTotalMoney();
            }
        }

        public decimal Price
        {
            get { return _price; }
            set
            {
                _price = value;
                OnPropertyChanged("Price");
                // PriceAsString is computed from Price, so its change is raised here too for
                // bindings to refresh.
                OnPropertyChanged("PriceAsString");
                ResetTotalMoney();
            }
        }

        public string PriceAsString
        {
            // Always two decimals; for example, 3.5 shows as "3.50".
            get { return MathCalculateUtil.RoundAsStringWithDecimalExactly(Price, 2); }
        }

        /// <summary>
        /// 商品金额：按重量销售为单价×重量，否则为单价×件数，保留2位
        /// </summary>
        public decimal TotalMoney
        {
            get { return _totalMoney; }
            // The setter is public: a value assigned here stands until the next Count, Weight or
            // Price change recomputes it.
            set
            {
                _totalMoney = value;
                OnPropertyChanged("TotalMoney");
            }
        }

        public bool EnableBasket { get; set; }
        public int BasketCount { get; set; }
        public decimal? BasketPrice { get; set; }
        public decimal BasketMoney { get; set; }

        public bool EnablePeel { get; set; }
        public int PeelCount { get; set; }
        public decimal UnitPeelWeight { get; set; }
        public decimal PeelWeight { get; set; }

        public bool EnableExtra { get; set; }
        public int ExtraCount { get; set; }
        public decimal ExtraPrice { get; set; }
        public decimal ExtraMoney { get; set; }

        /// <summary>
        /// 超出库存销售已确认过
        /// </summary>
        public bool IsNegativeConfirmed { get; set; }

        private void ResetTotalMoney()
        {
            // The weight path needs a product flagged IsSaleByWeight; a null product or flag falls
            // to the count path. Example: 3.2 × 2.345 = 7.504, kept as 7.50; by count, 12 × 3 =
            // 36.
            if (Product != null && Product.IsSaleByWeight.GetValueOrDefault())
                TotalMoney = MathCalculateUtil.Round(Price * Weight, 2);
            else
                TotalMoney = MathCalculateUtil.Round(Price * Count, 2);
        }
    }
}
