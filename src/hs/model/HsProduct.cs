using System;
using ValriRa.common.model;
using ValriRa.common.utils;
using ValriRa.product.model;

namespace ValriRa.hs.model
{
    /// <summary>
    /// 代销核算时的一个商品：按商品填写单位代销费（DxFee），代销费合计随之计算
    /// </summary>
    public class HsProduct : NotifyPropertyChangedModel
    {
        private string _dxFee;

        public HsProduct(Product product)
        {
            Product = product;
        }

        public Product Product { get; private set; }

        /// <summary>
        /// 代销费方式（HsTypeEnum）
        /// </summary>
        public int HsTypeCode { get; set; }

        /// <summary>
        /// 单位代销费（文本输入）
        /// </summary>
        public string DxFee
        {
            get { return _dxFee; }
            set
            {
                _dxFee = value;
                OnPropertyChanged("DxFee");
                // TotalDxFee is computed from DxFee, so its change is raised here too.
                OnPropertyChanged("TotalDxFee");
            }
        }

        /// <summary>
        /// 代销费合计：单位代销费×销售数量（按件供货用件数，按重量供货用重量），保留2位；未填或无效时为0
        /// </summary>
        public decimal TotalDxFee
        {
            get
            {
                decimal fee;
                // TryParse uses the current culture. Blank or unreadable text gives 0 and never
                // throws.
                if (String.IsNullOrWhiteSpace(_dxFee) || !Decimal.TryParse(_dxFee, out fee))
                    return 0;
                // A null IsSupplyByWeight counts as supplied by piece. Product must not be null.
                decimal quantity = Product.IsSupplyByWeight.GetValueOrDefault() ? Product.SaleWeight.GetValueOrDefault() : Product.SaleCount.GetValueOrDefault();
                // For example, a fee of 1.5 on a weight of 12.345 gives 18.5175, which is stored
                // as 18.52.
                return MathCalculateUtil.Round(fee * quantity, 2);
            }
        }
    }
}
