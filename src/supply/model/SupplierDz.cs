/*
 * Holds one row of a supplier statement: nullable amounts, counts and codes set from outside, plus
 * read-only string properties that turn them into display text. DocumentType decides which text a
 * getter returns. JH rows show count, weight and money, JH and DXHS rows show plus amounts and
 * payment state, and GSJS, GSXDJS and GSTK rows show paid money and pay modes. Every getter reads
 * a null amount as zero. Only Selected raises a change notification, and T is used only by
 * ProductList.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using ValriRa.common.byenum;
using ValriRa.common.model;
using ValriRa.common.utils;
using ValriRa.pay.model;

namespace ValriRa.supply.model
{
    public class SupplierDz<T>: NotifyPropertyChangedModel
    {
        private bool _selected;

        public DateTime? CreatedTime { get; set; }
        public string CreatedDate { get; set; }
        public string OrderCode { get; set; }
        public decimal? SupplyCount { get; set; }
        public decimal? SupplyWeight { get; set; }
        public decimal? RealMoney { get; set; }
        public string SupplyBatchCode { get; set; }
        public string BalanceCode { get; set; }
        public string CarNo { get; set; }
        public string SupplierName { get; set; }
        public string SupplierCode { get; set; }
        public int? State { get; set; }
        public string PayModes { get; set; }
        public decimal? PayMoney { get; set; }
        public decimal? MlMoney { get; set; }

        public string Lj { get; set; }

        public string Id { get; set; }
        public string DocumentType { get; set; }
        public decimal? QkMoney { get; set; }
        public decimal? QkPaidMoney { get; set; }
        public decimal? CurrPaidMoney { get; set; }
        public decimal? BalanceBefore { get; set; }
        public decimal? BalanceAfter { get; set; }
        public int? HsType { get; set; }
        public decimal? HsMoney { get; set; }
        public decimal? SaleRealMoney { get; set; }
        public decimal? SzMoney { get; set; }
        public decimal? DxMoney { get; set; }
        public decimal? PlusMoney { get; set; }
        public decimal? MinusMoney { get; set; }

        public string QkMoneyAsString
        {
            get
            {
                // Debt is QkMoney minus QkPaidMoney, so 100 and 30 give 70 with two decimals; the
                // sign is not removed here, so overpayment gives a negative value.
                return MathCalculateUtil.RoundAsStringWithDecimalExactly((QkMoney.GetValueOrDefault() -QkPaidMoney.GetValueOrDefault()), 2);
            }
        }

        public string PlusMoneyAsString
        {
            get
            {
                // Only JH and DXHS rows show a plus amount; other types return an empty string
                // even when PlusMoney is set.
                if(DocumentType == "JH" || DocumentType == "DXHS")
                {
                    return MathCalculateUtil.RoundAsStringWithDecimalExactly(PlusMoney.GetValueOrDefault(), 2);
                }
                return "";
            }
        }
        public string MinusMoneyAsString
        {
            get
            {
                // Null and zero both hide the value by returning an empty string, for every
                // document type.
                if(MinusMoney.GetValueOrDefault() == 0)
                    return "";
                return MathCalculateUtil.RoundAsStringWithDecimalExactly(MinusMoney.GetValueOrDefault(), 2);
            }
        }

        private string _stateAsString;
        public string StateAsString
        {
            get
            {
                // Only the settled text is cached, and it is returned before the DocumentType
                // check, so once cached, later changes to QkMoney, QkPaidMoney or DocumentType no
                // longer change this value.
                if(!string.IsNullOrWhiteSpace(_stateAsString))
                    return _stateAsString;
                if (DocumentType == "GSJS" || DocumentType == "GSXDJS" || DocumentType == "GSTK")
                {
                    return "";
                }
                // Same debt as QkMoneyAsString: 100 owed and 100 paid give 0, so the settled text
                // is cached; 100 and 40 return the credit prefix plus 60 and cache nothing.
                decimal debt = (QkMoney.GetValueOrDefault() - QkPaidMoney.GetValueOrDefault());
                if(debt == 0)
                {
                    _stateAsString = "已结清";
                }
                else
                {
                    return "赊欠:" + MathCalculateUtil.RoundAsStringWithDecimalExactly(debt, 2);
                }
                return _stateAsString;
            }
        }

        public string PayOrderStateAsString
        {
            get
            {
                if (DocumentType == "JH" || DocumentType == "DXHS")
                {
                    // This compares against CurrPaidMoney, not QkPaidMoney; two nulls count as
                    // equal and show as settled, while 100 owed and 40 paid shows the prefix plus
                    // 40.
                    if (QkMoney.GetValueOrDefault() == CurrPaidMoney.GetValueOrDefault())
                    {
                        return "已结清";
                    }
                    else
                    {
                        return "已结" + MathCalculateUtil.RoundAsStringWithDecimalExactly(CurrPaidMoney.GetValueOrDefault(),2);
                    }

                }
                return "";
            }
        }

        public bool Selected
        {
            get
            {
                return _selected;
            }
            set
            {
                _selected = value;
                // Notifies bindings under the literal name Selected, so renaming the property
                // without this string stops the notification.
                OnPropertyChanged("Selected");
            }
        }
        public List<T> ProductList { get; set; }
        public Int64? CreatedTimestamp { get; set; }
        public List<DzSupplyBalanceItem> SupplierDzItemList { get; set; }
        public int Index { get; set; }

        public string DocumentTypeAsString
        {
            get
            {
                // When FromCode returns null the raw code is shown, which may itself be null;
                // otherwise PrintName is shown with 单 appended.
                DocumentTypeEnum e = DocumentTypeEnum.FromCode(DocumentType);
                if (e == null)
                    return DocumentType;
                return e.PrintName + "单";
            }
        }
        public string SupplyCountAsString
        {
            get
            {
                if (DocumentType == "JH")
                {
                    // Null and zero show a single backslash instead of 0, and non-JH rows show
                    // nothing; the pattern 0.#### allows up to four decimals.
                    if (SupplyCount.GetValueOrDefault() == 0)
                    {
                        return "\\";
                    }
                    else
                        return MathCalculateUtil.ToString(SupplyCount.GetValueOrDefault(), "0.####");
                }
                else
                {
                    return "";
                }
            }
        }
        public string SupplyWeightAsString
        {
            get
            {
                if (DocumentType == "JH")
                {
                    // Same rules as SupplyCountAsString, applied to SupplyWeight.
                    if (SupplyWeight.GetValueOrDefault() == 0)
                    {
                        return "\\";
                    }
                    else
                        return MathCalculateUtil.ToString(SupplyWeight.GetValueOrDefault(), "0.####");

                }
                else
                {
                    return "";
                }
            }
        }
        public string RealMoneyAsString
        {
            get
            {
                // Unlike PayMoney, a null or zero value here is still formatted rather than
                // hidden.
                if (DocumentType == "JH")
                {
                    return MathCalculateUtil.RoundAsStringWithDecimalExactly(RealMoney.GetValueOrDefault(), 2);
                }
                else
                {
                    return "";
                }
            }
        }
        public string PayMoneyAsString
        {
            get
            {
                if (DocumentType == "JH")
                {
                    // JH rows hide a null or zero payment; for the GS types PayMoney and MlMoney
                    // are added, so 500 and 20 give 520 with two decimals.
                    if(PayMoney.GetValueOrDefault()==0)
                        return "";
                    return MathCalculateUtil.RoundAsStringWithDecimalExactly(PayMoney.GetValueOrDefault(), 2);
                }
                else if(DocumentType == "GSJS" || DocumentType == "GSXDJS" || DocumentType == "GSTK")
                {
                    return MathCalculateUtil.RoundAsStringWithDecimalExactly((PayMoney.GetValueOrDefault()+MlMoney.GetValueOrDefault()), 2);
                }
                else
                {
                    return "";
                }
            }
        }

        public List<SupplyBalanceSz> SzList { get; set; }
        public List<Pay> PayList { get; set; }

        public string PayModesAsString { 
            get {
                // Pay mode names come from the raw PayModes text only for the GS document types.
                if(DocumentType == "GSJS" || DocumentType == "GSXDJS" || DocumentType == "GSTK")
                {
                    return PayModeEnum.NameOf(this.PayModes);
                }
                return "";
            } 
        }

        /// <summary>
        /// Newtonsoft.Json skips this property, so it is never written to or read from JSON.
        /// </summary>
        [JsonIgnore]
        public string ZFFS
        {
            get
            {
                // A non-empty PayList takes priority over PayModes, and only its first two entries
                // are read: an YH entry is hidden and the other mode's name is shown alone,
                // otherwise both names appear with absolute amounts, so -50 and 30 show as 50 and
                // 30 joined by +.
                if (this.PayList!=null && this.PayList.Count > 0)
                {
                    if(this.PayList.Count==1)
                    {
                        return PayModeEnum.NameOf(this.PayList[0].PayMode);
                    }
                    else
                    {
                        if(this.PayList[0].PayMode == "YH")
                        {
                            return PayModeEnum.NameOf(this.PayList[1].PayMode);
                        }
                        else if(this.PayList[1].PayMode == "YH")
                        {
                            return PayModeEnum.NameOf(this.PayList[0].PayMode);
                        }
                        else
                            return PayModeEnum.NameOf(this.PayList[0].PayMode) + MathCalculateUtil.RoundAsStringWithDecimalExactly(Math.Abs(this.PayList[0].Money.GetValueOrDefault()), 2) 
                                + "+" + PayModeEnum.NameOf(this.PayList[1].PayMode) + MathCalculateUtil.RoundAsStringWithDecimalExactly(Math.Abs(this.PayList[1].Money.GetValueOrDefault()), 2);
                    }
                }
                else
                {
                    if(!string.IsNullOrEmpty(this.PayModes))
                    {
                        var str = this.PayModes;
                        // The > 0 test means a text that starts with a comma is looked up whole.
                        // Otherwise YH parts are dropped and the rest are joined with +, with the
                        // trailing + cut off; if every part is YH, nothing is built and the getter
                        // falls through to an empty string.
                        if (str.IndexOf(',')>0)
                        {
                            var l = str.Split(',');
                            string string_tmp="";
                            foreach (var item in l)
                            {
                                if (item == "YH")
                                    continue;
                                string_tmp = string_tmp + PayModeEnum.NameOf(item)+"+";
                                
                            }
                            if(string_tmp.Length>0)
                            {
                                return string_tmp.Substring(0, string_tmp.Length - 1);
                            }
        
                        }
                        else
                        {
                            return PayModeEnum.NameOf(str);
                        }
                    }
                    // Null or empty PayModes with no PayList entries also end here.
                    return "";
                   
                }
            }
        }
    }
}
