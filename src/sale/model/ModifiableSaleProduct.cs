/*
 * Holds one saved sale line in edit form. The constructor turns stored values into numbers plus
 * display strings, writing fields and private setters directly so no text setter cascade runs.
 * After that, each text setter cleans and caps its input, updates the number, raises a change and
 * recomputes what depends on it. Product count feeds the peel, basket and extra counts; peel count
 * and unit weight feed PeelWeight, which together with PeelFlag gives NetWeight and so TotalMoney.
 * Basket and extra money are recomputed in their own setters and never enter TotalMoney, and fee
 * rows keep the total typed in.
 */
using System;
using ValriRa.common;
using ValriRa.common.model;
using ValriRa.common.utils;

namespace ValriRa.sale.model
{
    /// <summary>
    /// 修改销售单时可编辑的一行：商品、随单费用（IsSz）或退筐（IsTy）。输入、上限与金额的规则同
    /// SaleProductWindowModel，只是初值取自已保存的SaleProduct。
    /// </summary>
    public class ModifiableSaleProduct : NotifyPropertyChangedModel
    {
        /// <summary>
        /// These are the caps for typed count and weight; larger input is replaced by the cap in
        /// both the number and the text.
        /// </summary>
        private const int MaxCount = Constants.MaxSaleCount;
        private const decimal MaxWeight = Constants.MaxSaleWeight;
        /// <summary>
        /// Fixed once in the constructor; see the example there.
        /// </summary>
        private readonly decimal _maxPrice;

        private string _productCountAsString;
        private string _productWeightAsString;
        private string _productPriceAsString;
        private string _totalMoneyAsString;
        private decimal _totalMoney;

        private bool _basketFlag;
        private string _basketCountAsString;
        private string _unitBasketPriceAsString;
        private decimal _basketMoney;

        private bool _peelFlag;
        private string _peelCountAsString;
        private string _unitPeelWeightAsString;
        private decimal _peelWeight;

        private bool _extraFlag;
        private string _extraCountAsString;
        private string _extraPriceAsString;
        private decimal _extraMoney;

        /// <param name="allowFreePrice">为true时单价上限为9999.99，否则不得高于原单价</param>
        public ModifiableSaleProduct(SaleProduct saleProduct, bool allowFreePrice)
        {
            SaleProduct = saleProduct;

            ProductCount = saleProduct.ProductCount.GetValueOrDefault();
            // A zero count shows an empty box; other counts print with up to four decimals and no
            // trailing zeros, so 2.5 shows as "2.5".
            _productCountAsString = ProductCount == 0 ? "" : MathCalculateUtil.ToString(ProductCount, "0.####");
            ProductPrice = saleProduct.ProductPrice.GetValueOrDefault();
            // The text depends on whether a price was stored, not on its value, so a stored 0
            // shows "0.00" while a missing price shows empty.
            _productPriceAsString = saleProduct.ProductPrice.HasValue ? MathCalculateUtil.RoundAsStringWithDecimalExactly(ProductPrice, 2) : "";
            // Example: with allowFreePrice false and a stored price of 8, typing 9.5 is cut to 8;
            // a stored price of 0, or a free price, allows up to 9999.99.
            _maxPrice = allowFreePrice || ProductPrice == 0 ? 9999.99M : ProductPrice;

            _peelFlag = saleProduct.PeelFlag == 1;
            PeelCount = saleProduct.PeelCount.GetValueOrDefault();
            UnitPeelWeight = saleProduct.UnitPeelWeight.GetValueOrDefault();
            _peelCountAsString = PeelCount == 0 ? "" : Convert.ToString(PeelCount);
            _unitPeelWeightAsString = UnitPeelWeight == 0 ? "" : MathCalculateUtil.ToString(UnitPeelWeight, "0.####");
            // Stored peel weight counts only when the peel flag was saved as 1; otherwise it is 0
            // and the shown weight is the stored one.
            _peelWeight = _peelFlag ? saleProduct.PeelWeight.GetValueOrDefault() : 0;

            // 保存的是净重，编辑时显示毛重（净重加皮重）
            ProductWeight = saleProduct.ProductWeight.GetValueOrDefault() + _peelWeight;
            // Example: a stored net weight of 10 with peel 1.5 shows "11.5"; NetWeight then
            // subtracts 1.5 again and gives back 10.
            _productWeightAsString = saleProduct.ProductWeight.HasValue ? MathCalculateUtil.ToString(ProductWeight, "0.####") : "";

            _basketFlag = saleProduct.BasketFlag == 1;
            BasketCount = saleProduct.BasketCount.GetValueOrDefault();
            BasketPrice = saleProduct.BasketPrice.GetValueOrDefault();
            _basketCountAsString = BasketCount == 0 ? "" : Convert.ToString(BasketCount);
            _unitBasketPriceAsString = saleProduct.BasketPrice.HasValue ? MathCalculateUtil.RoundAsStringWithDecimalExactly(BasketPrice, 2) : "";
            _basketMoney = saleProduct.BasketMoney.GetValueOrDefault();

            _extraFlag = saleProduct.ExtraFlag == 1;
            ExtraCount = saleProduct.ExtraCount.GetValueOrDefault();
            ExtraPrice = saleProduct.ExtraPrice.GetValueOrDefault();
            _extraCountAsString = ExtraCount == 0 ? "" : Convert.ToString(ExtraCount);
            _extraPriceAsString = saleProduct.ExtraPrice.HasValue ? MathCalculateUtil.RoundAsStringWithDecimalExactly(ExtraPrice, 2) : "";
            _extraMoney = saleProduct.ExtraMoney.GetValueOrDefault();

            if (saleProduct.IsSz)
            {
                // Fee rows keep their saved RealMoney as the total; every other row recomputes it
                // from price and quantity, which may differ from what was saved.
                _totalMoney = saleProduct.RealMoney.GetValueOrDefault();
                _totalMoneyAsString = MathCalculateUtil.RoundAsStringWithDecimalExactly(_totalMoney, 2);
            }
            else
            {
                // Runs last, once all the values it reads are set.
                ResetTotalMoney();
            }
        }

        public SaleProduct SaleProduct { get; private set; }

        /// <summary>
        /// 按重量销售的商品行才输入重量
        /// </summary>
        public bool ShowWeightInput
        {
            // SaleMode 1 is weight; package-mode rows and non-product rows take a count only.
            get { return SaleProduct.IsProduct && SaleProduct.SaleMode == 1; }
        }

        /// <summary>
        /// 已核算（批次状态3）的商品行为false，不能再改动或删除
        /// </summary>
        public bool NotHs
        {
            // Only product rows in batch state 3 return false; fee and basket-return rows always
            // stay editable.
            get { return !(SaleProduct.IsProduct && SaleProduct.SupplyBatchState == 3); }
        }

        public decimal ProductCount { get; private set; }

        /// <summary>
        /// 毛重（有皮重时）或重量
        /// </summary>
        public decimal ProductWeight { get; private set; }

        /// <summary>
        /// 净重：有皮重时为毛重减皮重
        /// </summary>
        public decimal NetWeight
        {
            // Example: gross 11.5 and peel 1.5 give 10 with the flag on, and 11.5 with it off.
            get { return PeelFlag ? ProductWeight - PeelWeight : ProductWeight; }
        }

        public decimal ProductPrice { get; private set; }

        public decimal TotalMoney
        {
            get { return _totalMoney; }
            private set
            {
                _totalMoney = value;
                OnPropertyChanged("TotalMoney");
            }
        }

        public string ProductCountAsString
        {
            get { return _productCountAsString; }
            set
            {
                // Unchanged text returns at once, so nothing is recomputed or cascaded.
                if (_productCountAsString == value)
                    return;
                value = InputCheck.MakeDecimalValue(value);
                decimal theValue = 0;
                if (!String.IsNullOrWhiteSpace(value))
                {
                    theValue = Convert.ToDecimal(value);
                    // Over the cap, both the number and the text become the cap, so the box shows
                    // the cap instead of the typed value.
                    if (theValue > MaxCount)
                    {
                        theValue = MaxCount;
                        value = MathCalculateUtil.ToString(theValue, "0.####");
                    }
                }
                _productCountAsString = value;
                ProductCount = theValue;

                // The cascaded count is the integer part, so 3.5 gives "3"; an empty count clears
                // the linked counts too.
                string countInteger = String.IsNullOrWhiteSpace(value) ? "" : Convert.ToString(Convert.ToInt32(Math.Floor(theValue)));
                // Cascading goes through the text setters, so peel weight, basket money and extra
                // money are recomputed as well; only product rows cascade.
                if (SaleProduct.IsProduct)
                {
                    // 勾选了皮重、收筐或附加费时，其件数随商品件数
                    if (PeelFlag)
                        PeelCountAsString = countInteger;
                    if (BasketFlag)
                        BasketCountAsString = countInteger;
                    if (ExtraFlag)
                        ExtraCountAsString = countInteger;
                }
                OnPropertyChanged("ProductCountAsString");
                // For weight-mode rows the count reaches the total only through the cascaded peel
                // count.
                ResetTotalMoney();
            }
        }

        public string ProductWeightAsString
        {
            get { return _productWeightAsString; }
            set
            {
                if (_productWeightAsString == value)
                    return;
                value = InputCheck.MakeDecimalValue(value);
                decimal theValue = 0;
                if (!String.IsNullOrWhiteSpace(value))
                {
                    theValue = Convert.ToDecimal(value);
                    if (theValue > MaxWeight)
                    {
                        theValue = MaxWeight;
                        value = MathCalculateUtil.ToString(theValue, "0.####");
                    }
                }
                // This is the gross weight when peel applies; NetWeight takes the peel off before
                // pricing.
                ProductWeight = theValue;
                _productWeightAsString = value;
                OnPropertyChanged("ProductWeightAsString");
                ResetTotalMoney();
            }
        }

        public string ProductPriceAsString
        {
            get { return _productPriceAsString; }
            set
            {
                if (_productPriceAsString == value)
                    return;
                value = InputCheck.MakeDecimalValue(value);
                decimal theValue = 0;
                if (!String.IsNullOrWhiteSpace(value))
                {
                    theValue = Convert.ToDecimal(value);
                    // The text is set to the cap too; for example, cap 8 and input 9.5 give "8".
                    if (theValue > _maxPrice)
                    {
                        theValue = _maxPrice;
                        value = MathCalculateUtil.ToString(_maxPrice, "0.####");
                    }
                }
                ProductPrice = theValue;
                _productPriceAsString = value;
                OnPropertyChanged("ProductPriceAsString");
                ResetTotalMoney();
            }
        }

        /// <summary>
        /// 费用行直接输入金额，其他行显示算出的金额
        /// </summary>
        public string TotalMoneyAsString
        {
            get { return _totalMoneyAsString; }
            set
            {
                if (_totalMoneyAsString == value)
                    return;
                // Only fee rows take a typed total; for other rows the text is kept, but
                // TotalMoney is left as ResetTotalMoney computed it.
                if (SaleProduct.IsSz)
                {
                    value = InputCheck.MakeDecimalValue(value);
                    decimal theValue = 0;
                    if (!String.IsNullOrWhiteSpace(value))
                    {
                        theValue = Convert.ToDecimal(value);
                        // Fee totals are capped at 99999.99, above the 9999.99 unit cap.
                        if (theValue > 99999.99M)
                        {
                            theValue = 99999.99M;
                            value = Convert.ToString(99999.99M);
                        }
                    }
                    TotalMoney = theValue;
                }
                _totalMoneyAsString = value;
                OnPropertyChanged("TotalMoneyAsString");
            }
        }

        public bool BasketFlag
        {
            get { return _basketFlag; }
            set
            {
                _basketFlag = value;
                OnPropertyChanged("BasketFlag");
            }
        }

        public int BasketCount { get; private set; }

        public decimal BasketPrice { get; private set; }

        public decimal BasketMoney
        {
            get { return _basketMoney; }
            private set
            {
                _basketMoney = value;
                OnPropertyChanged("BasketMoney");
            }
        }

        public string BasketCountAsString
        {
            get { return _basketCountAsString; }
            set
            {
                if (_basketCountAsString == value)
                    return;
                // Basket and extra counts cap at 99999, peel counts at 9999.
                int theValue = ParseCount(ref value, 99999);
                _basketCountAsString = value;
                BasketCount = theValue;
                OnPropertyChanged("BasketCountAsString");
                // Example: 3 baskets at 2.50 give 7.50; BasketMoney stays apart from TotalMoney.
                BasketMoney = MathCalculateUtil.Round(BasketPrice * BasketCount, 2);
            }
        }

        public string UnitBasketPriceAsString
        {
            get { return _unitBasketPriceAsString; }
            set
            {
                if (_unitBasketPriceAsString == value)
                    return;
                decimal theValue = ParseUnitValue(ref value);
                BasketPrice = theValue;
                _unitBasketPriceAsString = value;
                OnPropertyChanged("UnitBasketPriceAsString");
                // Both price and count changes recompute basket money, so the order in which they
                // are typed does not matter.
                BasketMoney = MathCalculateUtil.Round(BasketPrice * BasketCount, 2);
            }
        }

        public bool PeelFlag
        {
            get { return _peelFlag; }
            set
            {
                _peelFlag = value;
                OnPropertyChanged("PeelFlag");
                // The flag switches NetWeight between gross and gross minus peel, so the total is
                // recomputed at once.
                ResetTotalMoney();
            }
        }

        public int PeelCount { get; private set; }

        public decimal UnitPeelWeight { get; private set; }

        public decimal PeelWeight
        {
            get { return _peelWeight; }
            private set
            {
                _peelWeight = value;
                OnPropertyChanged("PeelWeight");
            }
        }

        public string PeelCountAsString
        {
            get { return _peelCountAsString; }
            set
            {
                if (_peelCountAsString == value)
                    return;
                int theValue = ParseCount(ref value, 9999);
                _peelCountAsString = value;
                PeelCount = theValue;
                OnPropertyChanged("PeelCountAsString");
                // Peel weight depends on both count and unit weight, so either setter recomputes
                // it, and through it the total.
                ResetPeelWeight();
            }
        }

        public string UnitPeelWeightAsString
        {
            get { return _unitPeelWeightAsString; }
            set
            {
                if (_unitPeelWeightAsString == value)
                    return;
                decimal theValue = ParseUnitValue(ref value);
                UnitPeelWeight = theValue;
                _unitPeelWeightAsString = value;
                OnPropertyChanged("UnitPeelWeightAsString");
                ResetPeelWeight();
            }
        }

        public bool ExtraFlag
        {
            get { return _extraFlag; }
            set
            {
                _extraFlag = value;
                OnPropertyChanged("ExtraFlag");
            }
        }

        public int ExtraCount { get; private set; }

        public decimal ExtraPrice { get; private set; }

        public decimal ExtraMoney
        {
            get { return _extraMoney; }
            private set
            {
                _extraMoney = value;
                OnPropertyChanged("ExtraMoney");
            }
        }

        public string ExtraCountAsString
        {
            get { return _extraCountAsString; }
            set
            {
                if (_extraCountAsString == value)
                    return;
                int theValue = ParseCount(ref value, 99999);
                _extraCountAsString = value;
                ExtraCount = theValue;
                OnPropertyChanged("ExtraCountAsString");
                // Example: 4 extras at 1.25 give 5.00.
                ExtraMoney = MathCalculateUtil.Round(ExtraCount * ExtraPrice, 2);
            }
        }

        public string ExtraPriceAsString
        {
            get { return _extraPriceAsString; }
            set
            {
                if (_extraPriceAsString == value)
                    return;
                decimal theValue = ParseUnitValue(ref value);
                ExtraPrice = theValue;
                _extraPriceAsString = value;
                OnPropertyChanged("ExtraPriceAsString");
                ExtraMoney = MathCalculateUtil.Round(ExtraCount * ExtraPrice, 2);
            }
        }

        /// <summary>
        /// 皮重合计为单位皮重×件数，保留2位；皮重改变净重，故重算金额
        /// </summary>
        private void ResetPeelWeight()
        {
            // Example: 4 pieces at 0.35 give 1.40.
            PeelWeight = MathCalculateUtil.Round(UnitPeelWeight * PeelCount, 2);
            ResetTotalMoney();
        }

        /// <summary>
        /// 退筐行为件数×单价的负数（退还的筐钱）；按重量销售为单价×净重；其他为单价×件数。费用行的金额是输入的，不在此算
        /// </summary>
        private void ResetTotalMoney()
        {
            // A fee row's total comes only from TotalMoneyAsString, so nothing here overwrites it.
            if (SaleProduct.IsSz)
                return;
            // Weight-mode product rows price the net weight, and other rows price by count.
            // Example: a basket-return row at 5 per piece for 4 pieces totals -20.00.
            if (SaleProduct.IsProduct && SaleProduct.SaleMode == 1)
                TotalMoney = MathCalculateUtil.Round(ProductPrice * NetWeight, 2);
            else if (SaleProduct.IsTy)
                TotalMoney = -MathCalculateUtil.Round(ProductPrice * ProductCount, 2);
            else
                TotalMoney = MathCalculateUtil.Round(ProductPrice * ProductCount, 2);
            // The text is written straight to the field, not through the setter, so the fee-row
            // check there is bypassed and the change is raised here.
            _totalMoneyAsString = MathCalculateUtil.RoundAsStringWithDecimalExactly(TotalMoney, 2);
            OnPropertyChanged("TotalMoneyAsString");
        }

        /// <summary>
        /// 整数件数，超出上限时改为上限；非整数文本按0计
        /// </summary>
        internal static int ParseCount(ref string value, int max)
        {
            int theValue = 0;
            // Int32.TryParse sets 0 on failure, so "2.5" or "abc" returns 0 while the text stays
            // as typed; only a value over max changes the text.
            if (!String.IsNullOrWhiteSpace(value) && Int32.TryParse(value, out theValue) && theValue > max)
            {
                theValue = max;
                value = Convert.ToString(max);
            }
            return theValue;
        }

        /// <summary>
        /// 单价或单位皮重，上限9999.99
        /// </summary>
        internal static decimal ParseUnitValue(ref string value)
        {
            // Unlike ParseCount, the text is first cleaned with MakeDecimalValue, and a value over
            // the cap replaces the text as well as the number.
            value = InputCheck.MakeDecimalValue(value);
            decimal theValue = 0;
            if (!String.IsNullOrWhiteSpace(value))
            {
                theValue = Convert.ToDecimal(value);
                if (theValue > 9999.99M)
                {
                    theValue = 9999.99M;
                    value = Convert.ToString(9999.99M);
                }
            }
            return theValue;
        }
    }
}
