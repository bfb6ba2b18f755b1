/*
 * Holds one product line of a sale: quantities, prices and money, supplier and batch details, and
 * extra-charge, tare and basket figures. CalculateSaleMoney sets SaleMoney from weight or count
 * times price, picked by SaleMode, so it should run after those inputs are set. The read-only
 * properties build display strings from the stored values and never change them. Figures such as
 * ExtraMoney, PeelWeight and BasketMoney are printed exactly as stored and are not recomputed
 * here.
 */
using ValriRa.common.utils;
using ValriRa.tenant.model;

namespace ValriRa.sale.model
{
    public class SaleProduct
    {
        //ÏúÊÛID
        public string SaleId { get; set; }

        //ÏúÊÛÉÌÆ·ID
        public string Id { get; set; }

        //ÉÌÆ·ID
        public string ProductId { get; set; }

        /// <summary>
        /// Starts true, so the weight and count strings are shown unless IsProduct is cleared.
        /// </summary>
        private bool _isProduct = true;

        //ÉÌÆ·ÊýÁ¿£¨Ïä¡¢¼þ¡¢´ü£©
        public decimal? ProductCount { get; set; }

        //Ê×¼ÆÀ´Ô´£¨1×Ô½²£¬2£ºÔÄÏØû£¬3ÍÐÖÎ£©
        public int? SupplyMode { get; set; }

        //ÏúÊÛ·½Ê½£¨1ÖØÁ¿£¬2¼þÊý)
        public int? SaleMode { get; set; }

        //ÏúÊÛÖØÁ¿£¨½ï£©
        public decimal? ProductWeight { get; set; }

        //ÏúÊÛ¼Û¸ñ£¨ÔªÖ®Ç°Ò»Î»£½½ô¡¢¼þ£»ÔªÖ®ºóÁ½Î»£½ÔªÃ¿½ï¡¢ÔªÃ¿¼þ£©
        public decimal? ProductPrice { get; set; }

        //Ó¦ÊÕ½ð¶î£¨ÊµÊÕ½ð¶î¼õÈ¥ÌØÊâ·ÑÓÃ£©
        public decimal? SaleMoney { get; set; }

        //ÊµÊÕ½ð¶î
        public decimal? RealMoney { get; set; }

        //¹©»õÉÌID
        public string SupplierId { get; set; }

        //¹©»õÉÌÃû³Æ
        public string SupplierName { get; set; }


        //ÉÌÆ·±àÂë
        public string ProductCode { get; set; }

        //ÉÌÆ·Ãû³Æ
        public string ProductName { get; set; }

        //ÉÌÆ·»õÎïÃû³Æ
        public string ProductPackageName { get; set; }

        //¹æ¸ñÐÍºÅ
        public string ProductSpec { get; set; }

        //·¹¸ð¸ã
        public string SupplyBatchCode { get; set; }

        //·¹¸ð¸ã×´Ì¬
        public int? SupplyBatchState { get; set; }

        //Ê×¼ÆÅú´ÎID
        public string SupplyBatchId { get; set; }

        //³µÅÆºÅ
        public string SupplyCarNo { get; set; }

        //ÌØÊâ·ÑÓÃ-¸ö(¼þ)Êý
        public int? ExtraCount { get; set; }

        //ÌØÊâ·ÑÓÃ-¼Û¸ñ
        public decimal? ExtraPrice { get; set; }

        //ÌØÊâ·ÑÓÃ
        public decimal? ExtraMoney { get; set; }

        /// <summary>
        /// Gives the unit price actually paid: RealMoney divided by weight when SaleMode is 1,
        /// otherwise by count. It is passed to the two-decimal formatter, so RealMoney 105 over
        /// weight 20 gives 5.25.
        /// </summary>
        public string PriceAfterDiscountAsString
        {
            get
            {
                // A null SaleMode or any value other than 1 takes the count branch.
                if (SaleMode == 1)
                {
                    // A null or zero divisor returns an empty string instead of dividing by zero.
                    if ((ProductWeight ?? 0) == 0) return "";
                    return MathCalculateUtil.RoundAsStringWithDecimalExactly((RealMoney ?? 0) / (ProductWeight ?? 0),2);
                }
                else
                {
                    if ((ProductCount ?? 0) == 0) return "";
                    return MathCalculateUtil.RoundAsStringWithDecimalExactly((RealMoney ?? 0) / (ProductCount ?? 0),2);
                }

            }
        }


        //Æ¤ÖØ¼°Æ¤ÖØ¸öÊý
        public int? PeelCount { get; set; }

        public decimal? UnitPeelWeight { get; set; }
        public decimal? PeelWeight { get; set; }

        /// <summary>
        /// Çó½ôÊý¼°½ôÖØ
        /// </summary>
        public void CalculateSaleMoney()
        {
            // Uses the same mode split as PriceAfterDiscountAsString, but multiplies by
            // ProductPrice, so SaleMoney can differ from RealMoney.
            if (SaleMode == 1)
            {
                // A null weight or price counts as 0 and gives SaleMoney 0. Weight 12.5 at price
                // 3.2 gives 40.00.
                SaleMoney = MathCalculateUtil.Round((ProductWeight ?? 0) * (ProductPrice ?? 0), 2);
            }
            else
            {
                SaleMoney = MathCalculateUtil.Round((ProductCount ?? 0) * (ProductPrice ?? 0), 2);
            }
        }

        //ÒõÂú¿Õ¿ò¸öÊý  Õý:ÒõÂú¿Õ¿ò Ç©ÊÕ  ¸º:ÍË»¹Å©»§¿Õ¿ò ×÷·Å
        public decimal? BasketPrice { get; set; }

        /// <summary>
        /// Stored as given; it is not derived from BasketCount × BasketPrice here.
        /// </summary>
        public decimal? BasketMoney { get; set; }

        /// <summary>
        /// ÒõÂú¿Õ¿ò¸öÊý
        /// </summary>
        public int? BasketCount { get; set; }

        //¹©»õÉÌ½ÇÉ«  1.½»ÊÖ·Ñ¹©»õÉÌ 2.Å©»§
        public int? SupplierRole { get; set; }

        /// <summary>
        /// Starts from SupplyBatchCode and adds the first four characters of SupplierName in front
        /// only when SupplierRole is 1. "/" and the car number are added when a car number is
        /// present. SupplierName "ABCDEF", code "B01" and car "X9" give "ABCDB01/X9". With no name
        /// and no car, the batch code is returned unchanged, null included.
        /// </summary>
        public string SupplierNameSupplyBatchCodeSupplyCarNo
        {
            get
            {
                string cValue = SupplyBatchCode;
                if (!string.IsNullOrWhiteSpace(SupplierName) && SupplierRole == 1)
                {
                    if (SupplierName.Length > 4)
                    {
                        cValue = SupplierName.Substring(0, 4) + cValue;
                    }
                    else
                    {
                        cValue = SupplierName + cValue;
                    }
                }
                if (!string.IsNullOrWhiteSpace(SupplyCarNo))
                {
                    cValue = cValue + "/" + SupplyCarNo;
                }
                return cValue;
            }
        }

        /// <summary>
        /// Although declared nullable, it always holds true or false.
        /// </summary>
        public bool? IsWeightSale
        {
            get
            {
                return SaleMode == 1;
            }
        }


        public string SupplyBatchStateAsString
        {
            get
            {
                // Only state 3 gets the "已核算" label. Every other state, null included, gives an
                // empty string.
                if (SupplyBatchState == 3) //ºËËã
                {
                    return "已核算";
                }
                return "";
            }
        }


        public string ProductWeightAsString
        {
            get
            {
                // Rows with IsProduct false show nothing. A zero or null weight shows a single
                // backslash, since "\\" is the C# escape for one.
                if (!IsProduct) return "";
                if ((ProductWeight ?? 0) == 0) return "\\";
                return MathCalculateUtil.ToString(ProductWeight ?? 0,"0.####");
            }
        }

        /// <summary>
        /// When IsTy is true, the count is printed even for a zero count or a row with IsProduct
        /// false, ahead of both checks below.
        /// </summary>
        public string ProductCountAsString
        {
            get
            {
                //ÌÕ¿¨
                if (IsTy) return MathCalculateUtil.ToString(ProductCount ?? 0,"0.####");
                if (!IsProduct) return "";
                if ((ProductCount ?? 0) == 0) return "\\";
                return MathCalculateUtil.ToString(ProductCount ?? 0 ,"0.####");
            }
        }

        //ÕÛÀ£¼°ÕÛÀ£¿ò¸öÊý   Õý:ÒõÂú¿Õ¿ò Ç©ÊÕ  ¸º:ÍË»¹Å©»§¿Õ¿ò ×÷·Å
        public int? BasketFlag { get; set; }

        public int? PeelFlag { get; set; }

        public int? ExtraFlag { get; set; }

        /// <summary>
        /// Joins up to three parts in a fixed order: extra charge, tare, then basket. Each part
        /// appears only when its count is nonzero, so the result is empty when all three counts are
        /// zero or null.
        /// </summary>
        public string BasketAndPeelInfo
        {
            get
            {
                string cExtraPriceAndExtraMoneyAndCauseAsString = "";
                if ((ExtraCount ?? 0) != 0)
                {
                    // The extra-charge label is read only when there is an extra charge.
                    string cExtra = TenantConfig.GetExtraName() +":";
                    cExtraPriceAndExtraMoneyAndCauseAsString = cExtraPriceAndExtraMoneyAndCauseAsString + cExtra + ExtraCount
                        + "×" + MathCalculateUtil.RoundAsStringWithDecimalExactly(ExtraPrice ?? 0,2)
                        + "=" + MathCalculateUtil.RoundAsStringWithDecimalExactly(ExtraMoney ?? 0,2);
                }

                // Gross weight is shown as PeelWeight plus ProductWeight, which treats
                // ProductWeight as net. PeelCount 3, UnitPeelWeight 0.5, PeelWeight 1.5 and weight
                // 20 give " 毛重:21.5 皮重:3×0.5=1.5".
                if ((PeelCount ?? 0) != 0)
                {
                    cExtraPriceAndExtraMoneyAndCauseAsString = cExtraPriceAndExtraMoneyAndCauseAsString + " "  
                                                                + "毛重:" 
                                                                + MathCalculateUtil.ToString((PeelWeight ?? 0) + (ProductWeight ?? 0),"0.####")
                                                                + " "
                                                                + "皮重:"+ PeelCount + "×" + MathCalculateUtil.ToString(UnitPeelWeight ?? 0,"0.####")
                                                                + "=" + MathCalculateUtil.ToString(PeelWeight??0, "0.####");
                }

                if ((BasketCount ?? 0) != 0)
                {
                    string cBasket = " 押筐:";
                    // A negative count switches the label to 退筐 and keeps its minus sign in the
                    // text, for example 退筐:-2×….
                    if (BasketCount < 0)
                    {
                        cBasket = " 退筐:";
                    }
                    
                    cExtraPriceAndExtraMoneyAndCauseAsString = cExtraPriceAndExtraMoneyAndCauseAsString
                        + cBasket + BasketCount + "×" + MathCalculateUtil.RoundAsStringWithDecimalExactly(BasketPrice ?? 0,2)
                        + "=" + MathCalculateUtil.RoundAsStringWithDecimalExactly(BasketMoney ?? 0,2);
                }

                return cExtraPriceAndExtraMoneyAndCauseAsString;
            }
        }

        public bool IsProduct
        {
            get { return _isProduct; }
            set { _isProduct = value; }
        }

        public bool IsSz { get; set; }
        /// <summary>
        /// Read only by ProductCountAsString, where it forces the count to be shown.
        /// </summary>
        public bool IsTy { get; set; }
    }
}
