/*
 * Backs the sale or return dialog for one cart product. It keeps the typed text of each input
 * alongside its parsed value, and recomputes the totals whenever one changes. The constructor
 * seeds all state from the CartProduct, the supplier role and a SaleTenantConfig, writing backing
 * fields directly so that no setter side effects run midway. Afterwards, each text setter cleans
 * its input, caps it, stores both forms and raises OnPropertyChanged. Some setters then call the
 * Reset helpers, which share ProductWeight, PeelWeight, ProductPrice and ProductCount.
 * SaleTenantConfig carries the tenant switches that the constructor reads.
 */
using System;
using System.Linq;
using ValriRa.common;
using ValriRa.common.model;
using ValriRa.common.utils;
using ValriRa.supply.model;
using ValriRa.tenant.model;

namespace ValriRa.sale.model
{
    public class SaleProductWindowModel : NotifyPropertyChangedModel
    {
        /// <summary>
        /// Text shown in the bound input boxes; a null or blank string means the field is empty,
        /// and the matching numeric property is then 0.
        /// </summary>
        private String _productPriceAsString;
        private String _productCountAsString;
        private String _productWeightAsString;
        private String _totalMoneyAsString;
        private String _totalMoneyAfterYhAsString;
        private String _averageWeight;
        private String _mlText;

        //收筐/皮重/增值税
        private bool _basketFlag; //勾选
        /// <summary>
        /// Basket, peel and extra groups each pair a flag with count and unit text; the money or
        /// weight field holds the product of the two parsed values, recomputed whenever either text
        /// changes.
        /// </summary>
        private String _basketCountAsString;
        private String _unitBasketPriceAsString;
        private Decimal _basketMoney;
        private bool _peelFlag; //勾选
        private String _peelCountAsString;
        private String _unitPeelWeightAsString;
        private Decimal _peelWeight;
        private String _peelInfoAsString;
        /// <summary>
        /// Controls whether the doubling action is offered; cleared after the doubling runs and set
        /// again after weight edits when the weight unit code is "1".
        /// </summary>
        private bool _showMulti2;

        /// <summary>
        /// Seeded from the cart and then recomputed by both extra text setters, independently of
        /// TotalMoney.
        /// </summary>
        private Decimal _extraMoney;
        private bool _extraFlag;
        private String _extraCountAsString;
        private String _extraPriceAsString;

        public String ProductCountPlaceHolder { get; set; }

        public CartProduct CartProduct { get; private set; }
        public String ModalTitle { get; private set; }

        /// <summary>
        /// Set to true only in the constructor's SupplierRoleEnum.Gs branch; the Hz branch sets it
        /// false and other roles leave the default.
        /// </summary>
        public bool IsGs { get; set; }
        public bool Dpzr { get; private set; }
        /// <summary>
        /// Upper bounds used by the count, weight and price setters to cap typed input; MaxPrice is
        /// the catalog price unless free pricing applies.
        /// </summary>
        public int MaxCount { get; private set; }
        public Decimal MaxWeight { get; private set; }
        public Decimal MaxPrice { get; private set; }

        public String ProductTitle { get; set; }

        /// <summary>
        /// Order matters here: the titles and caps come first, then the price rule, then the
        /// numeric values and their text. The basket, peel and extra groups follow, and the three
        /// Reset calls run last, once every input they read is in place.
        /// </summary>
        public SaleProductWindowModel(CartProduct cartProduct, int supplierRole, SaleTenantConfig saleTenantConfig)
        {
            this.CartProduct = cartProduct;

            this.ProductTitle = "商品:" + cartProduct.Product.ProductName;

            this.MaxCount = Constants.MaxSaleCount;
            this.MaxWeight = Constants.MaxSaleWeight;

            // A SaleFunc of 2 selects the return title and, further down, also blocks the extra
            // charge group.
            if (cartProduct.SaleFunc == 2)
            {
                this.ModalTitle = "退货";
            }
            else
            {
                this.ModalTitle = "销售";
            }

            if (cartProduct.Product.IsSaleByWeight.GetValueOrDefault())
            {
                this.ProductTitle = this.ProductTitle + "-称重销售";
            }
            else if (cartProduct.Product.IsSaleByPackage.GetValueOrDefault())
            {
                this.ProductTitle = this.ProductTitle + "-按件销售";
            }

            // Package supply asks for a piece count; weight supply marks the count as optional. If
            // neither holds, the placeholder stays null.
            if (cartProduct.Product.IsSupplyByPackage.GetValueOrDefault())
            {
                this.ProductCountPlaceHolder = "填写件数";
            }
            else if (cartProduct.Product.IsSupplyByWeight.GetValueOrDefault())
            {
                this.ProductCountPlaceHolder = "选填";
            }

            // theRealPrice stays 0 when the product is sold neither by weight nor by package,
            // which then takes the free-price branch below.
            Decimal theRealPrice = 0;
            if (cartProduct.Product.IsSaleByWeight.GetValueOrDefault())
            {
                this.MaxPrice = cartProduct.Product.WeightPrice.GetValueOrDefault();
                theRealPrice = cartProduct.Product.WeightPrice.GetValueOrDefault();
            }
            else if (cartProduct.Product.IsSaleByPackage.GetValueOrDefault())
            {
                this.MaxPrice = cartProduct.Product.PackagePrice.GetValueOrDefault();
                theRealPrice = cartProduct.Product.PackagePrice.GetValueOrDefault();
            }

            // With free pricing, or with a catalog price of 0, any price up to 9999.99 is accepted
            // and Dpzr is true. Otherwise MaxPrice is the catalog price, so a typed 6 against a
            // WeightPrice of 5 is capped to 5 by ProductPriceAsString.
            if (saleTenantConfig.AllowFreePrice)
            {
                this.MaxPrice = 9999.99M;
                this.Dpzr = true;
            }
            else
            {
                this.Dpzr = false;
                if (theRealPrice == 0)
                {
                    this.MaxPrice = 9999.99M;
                    this.Dpzr = true;
                }
            }

            // The numeric properties and backing text fields are written directly rather than
            // through the text setters, so no count syncing or recomputation fires while the rest
            // of the state is still unset.
            this.ProductCount = cartProduct.Count;
            this._productCountAsString = cartProduct.Count == 0 ? "" : MathCalculateUtil.ToString(cartProduct.Count, "0.####");

            this.ProductPrice = cartProduct.Price;
            this._productPriceAsString = ProductPrice == 0 ? "" : cartProduct.PriceAsString;

            // The weight field holds the cart weight plus the peel weight, and ResetTotalMoney
            // subtracts PeelWeight again. For example, a cart Weight of 48 with a PeelWeight of 2
            // shows 50 and bills on 48.
            this.ProductWeight = cartProduct.Weight + cartProduct.PeelWeight;
            // The test uses the cart weight, not ProductWeight, so a product with only peel weight
            // still opens with a blank weight box, and its total shows "0.00".
            if (cartProduct.Weight == 0)
            {
                this._productWeightAsString = "";
                //是否激活小计按钮
                if (TenantConfig.GetProductWeightUnitCode() == "1")
                {
                    this._showMulti2 = true;
                }
            }
            else
            {
                this._productWeightAsString = MathCalculateUtil.ToString(this.ProductWeight, "0.####");
                this._showMulti2 = false;
            }

            // Only the Gs role gets basket handling. For Hz and any other role, AllowBasket and
            // the basket flag stay false and the basket values keep their defaults.
            if (supplierRole == SupplierRoleEnum.Hz.Code)
            {
                this.IsGs = false;
                this.AllowBasket = false;
                this._basketFlag = false;
            }
            else if (supplierRole == SupplierRoleEnum.Gs.Code)
            {
                //收筐
                this.IsGs = true;
                this.AllowBasket = saleTenantConfig.AllowBasket;
                this._basketFlag = AllowBasket && cartProduct.EnableBasket;
                this.BasketCount = cartProduct.BasketCount;
                this.BasketPrice = cartProduct.BasketPrice.GetValueOrDefault();
                // A non-zero basket count already on the cart forces the basket group on even when
                // the tenant disallows baskets, so the existing entry stays visible and editable.
                if (cartProduct.BasketCount != 0)
                {
                    this._basketCountAsString = Convert.ToString(cartProduct.BasketCount); ;
                    this.AllowBasket = true;
                    this._basketFlag = true;
                }
                // A stored unit price is shown to two decimals. With no stored price but a
                // non-zero count, "0.00" is shown instead, and with neither, the text stays null.
                if (cartProduct.BasketPrice.HasValue)
                {
                    this._unitBasketPriceAsString = MathCalculateUtil.RoundAsStringWithDecimalExactly(cartProduct.BasketPrice.GetValueOrDefault(), 2);
                }
                else
                {
                    if (cartProduct.BasketCount != 0)
                    {
                        this._unitBasketPriceAsString = "0.00";
                    }
                }

                // BasketMoney is copied from the cart here; it is only recomputed once a basket
                // count or price text changes.
                this.BasketMoney = cartProduct.BasketMoney;
            }

            // Peel is offered only for weight-sold products, unless the cart already has a peel
            // count, which forces the group on below as with baskets.
            this.AllowPeel = saleTenantConfig.AllowPeel && cartProduct.Product.IsSaleByWeight.GetValueOrDefault();
            this._peelFlag = AllowPeel && cartProduct.EnablePeel;
            this.PeelCount = cartProduct.PeelCount;
            this.UnitPeelWeight = cartProduct.UnitPeelWeight;
            if (cartProduct.PeelCount != 0)
            {
                this._peelCountAsString = Convert.ToString(cartProduct.PeelCount);
                this.AllowPeel = true;
                this._peelFlag = true;
            }
            if (cartProduct.UnitPeelWeight != 0)
            {
                this._unitPeelWeightAsString = MathCalculateUtil.ToString(cartProduct.UnitPeelWeight, "0.####");
            }
            this.PeelWeight = cartProduct.PeelWeight;

            // Extra charges are offered only for non-return sales with the tenant switch on; a
            // non-zero existing extra count overrides both conditions.
            this.AllowExtra = (saleTenantConfig.AllowExtra && cartProduct.SaleFunc != 2);
            this._extraFlag = AllowExtra && cartProduct.EnableExtra;
            this.ExtraPrice = cartProduct.ExtraPrice;
            this.ExtraCount = cartProduct.ExtraCount;

            if (cartProduct.ExtraCount != 0)
            {
                this._extraCountAsString = MathCalculateUtil.ToString((Decimal)cartProduct.ExtraCount, "0.####");
                this.AllowExtra = true;
                this._extraFlag = true;
            }
            this._extraMoney = cartProduct.ExtraMoney;
            if (cartProduct.ExtraPrice != 0)
            {
                this._extraPriceAsString = MathCalculateUtil.RoundAsStringWithDecimalExactly(cartProduct.ExtraPrice, 2);
            }

            // ResetPeelInfo reads PeelWeight and ProductWeight, so it has to run after both were
            // assigned above.
            this.ResetPeelInfo();

            this.ResetTotalMoney();
            this.ResetAverageWeight();
        }

        /// <summary>
        /// Parsed values behind the text inputs; the Reset helpers read these, not the strings.
        /// </summary>
        public Decimal ProductCount { get; set; }

        public Decimal ProductWeight { get; set; }

        public Decimal ProductPrice { get; set; }

        public Decimal TotalMoney { get; set; }
   
        /// <summary>
        /// The price setter always recomputes the total, whatever the sale mode.
        /// </summary>
        public String ProductPriceAsString
        {
            get
            {
                return this._productPriceAsString;
            }
            set
            {
                // The equality check compares the raw incoming text before cleaning, so a value
                // that cleans to the current text still passes through.
                if (this._productPriceAsString == value)
                    return;
                //只允许输入正确的价格格式
                value = InputCheck.MakeDecimalValue(value);
                Decimal theValue = 0;
                if (!String.IsNullOrWhiteSpace(value))
                {
                    theValue = Convert.ToDecimal(value);
                    // Input above MaxPrice is replaced with MaxPrice and its text. With MaxPrice
                    // 9999.99, typing 12000 stores 9999.99 and shows "9999.99".
                    if (theValue > MaxPrice)
                    {
                        theValue = MaxPrice;
                        value = MathCalculateUtil.ToString(MaxPrice, "0.####");
                    }
                }

                this.ProductPrice = theValue;
                this._productPriceAsString = value;

                this.OnPropertyChanged("ProductPriceAsString");
                this.ResetTotalMoney();
            }
        }
        /// <summary>
        /// The count setter also drives the peel, basket and extra counts when their flags are on.
        /// It recomputes money only for package sales; for weight sales, the count only affects the
        /// average weight.
        /// </summary>
        public String ProductCountAsString
        {
            get
            {
                return this._productCountAsString;
            }
            set
            {
                if (this._productCountAsString == value)
                    return;
                //只允许输入正确的价格格式
                value = InputCheck.MakeDecimalValue(value);
                Decimal theValue = 0;
                if (!String.IsNullOrWhiteSpace(value))
                {
                    theValue = Convert.ToDecimal(value);
                    if (theValue > (Decimal)MaxCount)
                    {
                        theValue = (Decimal)MaxCount;
                        value = MathCalculateUtil.ToString(theValue, "0.####");
                    }
                }

                this._productCountAsString = value;
                // ProductCount must be set before the syncing below, because PeelCountAsString
                // leads through ResetPeelWeight to ResetAverageWeight, which divides by
                // ProductCount.
                this.ProductCount = theValue;

                // Synced counts are whole numbers: 3.7 is floored to "3". A blank count syncs "",
                // which sets those counts to 0. The integer text is needed because the count
                // setters parse with Convert.ToInt32.
                String countInteger = "";
                if (!String.IsNullOrWhiteSpace(value))
                {
                    countInteger = Convert.ToString(Convert.ToInt32(Math.Floor(theValue)));
                }
                // With PeelFlag on and a UnitPeelWeight of 0.5, a count of 3.7 sets the peel count
                // to 3 and PeelWeight to 1.5, which also recomputes the total.
                if (this.PeelFlag)
                {
                    //增加皮重件数与之同步
                    this.PeelCountAsString = countInteger;
                }
                if (this.BasketFlag)
                {
                    //收筐件数与之同步
                    this.BasketCountAsString = countInteger;
                }
                if (this.ExtraFlag)
                {
                    this.ExtraCountAsString = countInteger;
                }

                this.OnPropertyChanged("ProductCountAsString");
                if (CartProduct.Product.IsSaleByPackage.GetValueOrDefault())
                {
                    /**
                     * 整件销售计件时需要开启自动计算金额
                     **/
                    this.ResetTotalMoney();
                }
                this.ResetAverageWeight();
            }
        }

        /// <summary>
        /// Raises its change on every set, even when the value is unchanged.
        /// </summary>
        public bool ShowMulti2 {
            get
            {
                return this._showMulti2;
            }
            set
            {
                this._showMulti2 = value;
                this.OnPropertyChanged("ShowMulti2");
            }
        }
        /** 小计操作 **/
        public void ProductWeightMulti2()
        {
            ProductWeight = ProductWeight * 2;
            ProductWeightAsString = MathCalculateUtil.ToString(ProductWeight, "0.####");
            // This must come after the weight assignment, because that setter can switch
            // ShowMulti2 back on when the unit code is "1".
            this.ShowMulti2 = false;
        }
        /// <summary>
        /// A weight change refreshes the peel text, the total and the average. The order does not
        /// matter among them, since none of the three reads another's output.
        /// </summary>
        public String ProductWeightAsString
        {
            get
            {
                return this._productWeightAsString;
            }
            set
            {
                if (this._productWeightAsString == value)
                    return;
                //只允许输入正确的的格式
                value = InputCheck.MakeDecimalValue(value);
                Decimal theValue = 0;
                if (!String.IsNullOrWhiteSpace(value))
                {
                    theValue = Convert.ToDecimal(value);
                    // A weight above MaxWeight is replaced by MaxWeight and its formatted text.
                    if (theValue > MaxWeight)
                    {
                        theValue = MaxWeight;
                        value = MathCalculateUtil.ToString(theValue, "0.####");
                    }
                }

                this.ProductWeight = theValue;
                this._productWeightAsString = value;

                this.OnPropertyChanged("ProductWeightAsString");
                this.ResetPeelInfo();
                this.ResetTotalMoney();
                this.ResetAverageWeight();

                //是否激活小计按钮
                if (TenantConfig.GetProductWeightUnitCode() == "1")
                {
                    this.ShowMulti2 = true;
                }
            }
        }

        /// <summary>
        /// Holds display text only; ResetTotalMoney is the sole writer of computed values.
        /// </summary>
        public String TotalMoneyAsString
        {
            get
            {
                return this._totalMoneyAsString;
            }
            set
            {
                if (this._totalMoneyAsString == value)
                    return;

                this._totalMoneyAsString = value;
                this.OnPropertyChanged("TotalMoneyAsString");
            }
        }

        //平均斤数
        public String AverageWeight
        {
            get
            {
                return this._averageWeight;
            }
            set
            {
                if (this._averageWeight == value)
                    return;

                this._averageWeight = value;
                this.OnPropertyChanged("AverageWeight");
            }
        }


        /// <summary>
        /// Weight sales bill price × (ProductWeight − PeelWeight); for example, 3 × (50 − 2) = 144,
        /// formatted to two decimals as "144.00". A blank weight box yields "0.00". All other
        /// products bill price × count, including products flagged neither way.
        /// </summary>
        private void ResetTotalMoney()
        {
            if (CartProduct.Product.IsSaleByWeight.GetValueOrDefault())
            {
                TotalMoneyAsString = String.IsNullOrWhiteSpace(this.ProductWeightAsString) ? "0.00"
                : MathCalculateUtil.RoundAsStringWithDecimalExactly(this.ProductPrice * (this.ProductWeight - this.PeelWeight), 2);
            }
            else
            {
                this.TotalMoneyAsString = MathCalculateUtil.RoundAsStringWithDecimalExactly(this.ProductPrice * this.ProductCount, 2);
            }
        }
        /// <summary>
        /// Applies only to weight-sold products; other products keep whatever AverageWeight held.
        /// </summary>
        private void ResetAverageWeight()
        {
            if (!CartProduct.Product.IsSaleByWeight.GetValueOrDefault())
            {
                return;
            }
            if (String.IsNullOrWhiteSpace(this._productWeightAsString))
            {
                this.AverageWeight = "";
            }
            else if (this.ProductCount == 0)
            {
                this.AverageWeight = "";
            }
            else
                this.AverageWeight = MathCalculateUtil.RoundAsString(this.ProductWeight / this.ProductCount, 1);
        }

        /// <summary>
        /// 皮重或者收筐选项相关属性
        /// </summary>
        public bool ShowPeelOrBasket
        {
            // Computed from the three flags, so each flag setter raises a change for it as well.
            get
            {
                return _basketFlag || _peelFlag || _extraFlag;
            }
        }
        public bool BasketFlag
        {
            get
            {
                return this._basketFlag;
            }
            set
            {
                this._basketFlag = value;
                this.OnPropertyChanged("BasketFlag");
                this.OnPropertyChanged("ShowPeelOrBasket");
            }
        }

        public int BasketCount { get; set; }
        public Decimal BasketPrice { get; set; }
        /// <summary>
        /// The basket count feeds BasketMoney only; it never touches TotalMoney.
        /// </summary>
        public String BasketCountAsString
        {
            get
            {
                return this._basketCountAsString;
            }
            set
            {
                // The text is not cleaned here and goes straight to Convert.ToInt32, so it must be
                // integer text; the count setter supplies it in that form when syncing.
                if (this._basketCountAsString == value)
                    return;
                int theValue = 0;
                if (!String.IsNullOrWhiteSpace(value))
                {
                    theValue = Convert.ToInt32(value);
                    // Basket counts are capped at 99999, whereas peel counts are capped at 9999.
                    if (theValue > 99999)
                    {
                        theValue = Convert.ToInt32(99999);
                        value = MathCalculateUtil.ToString(theValue, "0.####");
                    }
                }

                this._basketCountAsString = value;
                this.BasketCount = theValue;

                this.OnPropertyChanged("BasketCountAsString");
                this.ResetBasketMoney();
            }
        }
        public String UnitBasketPriceAsString
        {
            get
            {
                return this._unitBasketPriceAsString;
            }
            set
            {
                if (this._unitBasketPriceAsString == value)
                    return;
                //只允许输入正确的价格格式
                value = InputCheck.MakeDecimalValue(value);
                Decimal theValue = 0;
                if (!String.IsNullOrWhiteSpace(value))
                {
                    theValue = Convert.ToDecimal(value);
                    // Unit basket price is capped at 9999.99, and the capped text replaces the
                    // typed text.
                    if (theValue > 9999.99M)
                    {
                        theValue = 9999.99M;
                        value = Convert.ToString(9999.99M);
                    }
                }
                this.BasketPrice = theValue;
                this._unitBasketPriceAsString = value;

                this.OnPropertyChanged("UnitBasketPriceAsString");
                this.ResetBasketMoney();
            }
        }
        /// <summary>
        /// Raises a change on every set; its value comes from the cart at construction or from
        /// ResetBasketMoney.
        /// </summary>
        public Decimal BasketMoney
        {
            get
            {
                return this._basketMoney;
            }
            set
            {
                this._basketMoney = value;
                this.OnPropertyChanged("BasketMoney");
            }
        }
        /// <summary>
        /// Setting this flag does not refresh PeelInfoAsString or the total; they change at the
        /// next weight or peel edit, or when ResetPeelInfo is called.
        /// </summary>
        public bool PeelFlag
        {
            get
            {
                return this._peelFlag;
            }
            set
            {
                this._peelFlag = value;
                this.OnPropertyChanged("PeelFlag");
                this.OnPropertyChanged("ShowPeelOrBasket");
            }
        }

        public int PeelCount { get; set; }
        public Decimal UnitPeelWeight { get; set; }
        /// <summary>
        /// Like the basket count, this parses with Convert.ToInt32 and caps at 9999 before
        /// recomputing PeelWeight.
        /// </summary>
        public String PeelCountAsString
        {
            get
            {
                return this._peelCountAsString;
            }
            set
            {
                if (this._peelCountAsString == value)
                    return;
                int theValue = 0;
                if (!String.IsNullOrWhiteSpace(value))
                {
                    theValue = Convert.ToInt32(value);
                    if (theValue > 9999)
                    {
                        theValue = 9999;
                        value = MathCalculateUtil.ToString(theValue, "0.####");
                    }
                }

                this._peelCountAsString = value;
                this.PeelCount = theValue;

                this.OnPropertyChanged("PeelCountAsString");
                this.ResetPeelWeight();
            }
        }
        public String UnitPeelWeightAsString
        {
            get
            {
                return this._unitPeelWeightAsString;
            }
            // Unit peel weight is capped at 9999.99 and then recomputes PeelWeight through
            // ResetPeelWeight.
            set
            {
                if (this._unitPeelWeightAsString == value)
                    return;
                //只允许输入正确的价格格式
                value = InputCheck.MakeDecimalValue(value);
                Decimal theValue = 0;
                if (!String.IsNullOrWhiteSpace(value))
                {
                    theValue = Convert.ToDecimal(value);
                    if (theValue > 9999.99M)
                    {
                        theValue = 9999.99M;
                        value = Convert.ToString(9999.99M);
                    }
                }
                this.UnitPeelWeight = theValue;
                this._unitPeelWeightAsString = value;

                this.OnPropertyChanged("UnitPeelWeightAsString");
                this.ResetPeelWeight();
            }
        }
        public Decimal PeelWeight
        {
            get
            {
                return this._peelWeight;
            }
            set
            {
                this._peelWeight = value;
                this.OnPropertyChanged("PeelWeight");
            }
        }

        /// <summary>
        /// PeelWeight is UnitPeelWeight × PeelCount rounded to two places. It must be stored first,
        /// because the peel text, the total and the average all read it. The total then bills on
        /// the net weight, so a larger peel lowers the money.
        /// </summary>
        private void ResetPeelWeight()
        {
            this.PeelWeight = MathCalculateUtil.Round(this.UnitPeelWeight * this.PeelCount, 2);
            //重新设置增减皮重信息
            this.ResetPeelInfo();

            this.ResetTotalMoney();
            this.ResetAverageWeight();
        }
        /// <summary>
        /// Basket money is kept separate from the product total; neither affects the other here.
        /// </summary>
        private void ResetBasketMoney()
        {
            this.BasketMoney = MathCalculateUtil.Round(this.BasketPrice * this.BasketCount, 2);
        }

        public String PeelInfoAsString
        {
            get
            {
                return this._peelInfoAsString;
            }
            set
            {
                if (this._peelInfoAsString == value)
                    return;

                this._peelInfoAsString = value;

                this.OnPropertyChanged("PeelInfoAsString");
            }
        }
        /// <summary>
        /// Public so that callers can refresh the text after toggling PeelFlag. When the flag is
        /// on, it shows the peel weight and, once a weight is typed, the net weight: for 50 and a
        /// peel of 2, "皮重:2 净重:48". When the flag is off, it shows an empty string.
        /// </summary>
        public void ResetPeelInfo()
        {
            if (this.PeelFlag)
            {
                String tmpStr = "皮重:" + MathCalculateUtil.ToString(this.PeelWeight, "0.####");
                if (!String.IsNullOrWhiteSpace(this.ProductWeightAsString))
                {
                    tmpStr += " 净重:" + MathCalculateUtil.ToString(this.ProductWeight - this.PeelWeight, "0.####");
                }

                this.PeelInfoAsString = tmpStr;
            }
            else
            {
                this.PeelInfoAsString = "";
            }

        }

        /// <summary>
        /// Set only in the constructor from tenant switches and existing cart data; they stay fixed
        /// while the dialog is open.
        /// </summary>
        public bool AllowPeel { get; private set; }

        public bool AllowBasket { get; private set; }

        public bool AllowExtra { get; private set; }

        /// <summary>
        /// Like the other flags, this raises changes for itself and ShowPeelOrBasket only;
        /// ExtraMoney is left as it is.
        /// </summary>
        public bool ExtraFlag
        {
            get
            {
                return this._extraFlag;
            }
            set
            {
                this._extraFlag = value;
                this.OnPropertyChanged("ExtraFlag");
                this.OnPropertyChanged("ShowPeelOrBasket");
            }
        }

        public int ExtraCount { get; set; }
        public Decimal ExtraPrice { get; set; }

        /// <summary>
        /// Parses with Convert.ToInt32, caps at 99999 and recomputes ExtraMoney as count × price
        /// rounded to two places. For example, 4 × 2.5 gives 10.
        /// </summary>
        public String ExtraCountAsString
        {
            get
            {
                return this._extraCountAsString;
            }
            set
            {
                if (this._extraCountAsString == value)
                    return;
                int theValue = 0;
                if (!String.IsNullOrWhiteSpace(value))
                {
                    theValue = Convert.ToInt32(value);
                    if (theValue > 99999)
                    {
                        theValue = Convert.ToInt32(99999);
                        value = MathCalculateUtil.ToString(theValue, "0.####");
                    }
                }

                this._extraCountAsString = value;
                this.ExtraCount = theValue;

                this.OnPropertyChanged("ExtraCountAsString");
                this.ExtraMoney = MathCalculateUtil.Round((Decimal)this.ExtraCount * this.ExtraPrice, 2);
            }
        }
        public String ExtraPriceAsString
        {
            get
            {
                return this._extraPriceAsString;
            }
            set
            {
                if (this._extraPriceAsString == value)
                    return;
                //只允许输入正确的价格格式
                value = InputCheck.MakeDecimalValue(value);
                Decimal theValue = 0;
                if (!String.IsNullOrWhiteSpace(value))
                {
                    theValue = Convert.ToDecimal(value);
                    // Extra price is capped at 9999.99; ExtraMoney is recomputed with the current
                    // ExtraCount.
                    if (theValue > 9999.99M)
                    {
                        theValue = 9999.99M;
                        value = Convert.ToString(9999.99M);
                    }
                }
                this.ExtraPrice = theValue;
                this._extraPriceAsString = value;

                this.OnPropertyChanged("ExtraPriceAsString");
                this.ExtraMoney = MathCalculateUtil.Round((Decimal)this.ExtraCount * this.ExtraPrice, 2);
            }
        }
        public Decimal ExtraMoney
        {
            get
            {
                return this._extraMoney;
            }
            set
            {
                this._extraMoney = value;
                this.OnPropertyChanged("ExtraMoney");
            }
        }
    }

    /// <summary>
    /// Tenant switches passed into the window model. The constructor reads AllowFreePrice,
    /// AllowExtra, AllowPeel and AllowBasket. AllowNegative, NegativePrompt, AllowResetPrice,
    /// ExtraName and AllowHz are not read in this file.
    /// </summary>
    public class SaleTenantConfig
    {
        public bool AllowNegative { get; set; }
        public bool AllowFreePrice { get; set; }
        public bool NegativePrompt { get; set; }
        public bool AllowExtra { get; set; }
        public bool AllowPeel { get; set; }
        public bool AllowBasket { get; set; }
        public bool AllowResetPrice { get; set; }
        public String ExtraName { get; set; }

        public bool AllowHz { get; set; }
   
    }
}
