/*
 * Wraps a SupplyBalance and its Supplier as one row for display. Most columns are preformatted
 * strings that the caller fills in, while a few read-only properties build status and
 * outstanding-amount text from the wrapped balance. Only Selected raises change notification, so a
 * bound view updates when a row is selected but not when other values are reassigned. Each row can
 * carry DzSupplyBalanceItem detail lines.
 */
using System.Collections.Generic;
using ValriRa.common.model;
using ValriRa.common.utils;

namespace ValriRa.supply.model
{
    public class DzSupplyBalance : NotifyPropertyChangedModel
    {
        /// <summary>
        /// Both are set only through the constructor. Every derived property below returns an empty
        /// string, or false, when SupplyBalance is null.
        /// </summary>
        public SupplyBalance SupplyBalance { get; private set; }
        public Supplier Supplier { get; private set; }

        public DzSupplyBalance(SupplyBalance supplyBalance, Supplier supplier)
        {
            SupplyBalance = supplyBalance;
            Supplier = supplier;
        }

        public string CreatedTime { get; set; }

        public string CreatedDate { get; set; }

        public string BalanceCode { get; set; }

        public string SupplierName { get; set; }

        public string SupplyBatchCode { get; set; }

        public string CarNo { get; set; }

        public string SaleMoney { get; set; }

        public string DxMoney { get; set; }

        public string SzMoney { get; set; }

        public string HsMoney { get; set; }

        public string Lj { get; set; }

        private decimal _qkMoney;

        public decimal QkMoney
        {
            get { return _qkMoney; }
            set { _qkMoney = value; }
        }

        public decimal QkPaidMoney { get; set; }

        /// <summary>
        /// Uses this wrapper's own QkMoney and QkPaidMoney, not the wrapped balance's values. For
        /// example, 150 and 40 give 110, rounded to two places by MathCalculateUtil.
        /// </summary>
        public string QkMoneyAsString
        {
            get
            {
                if (SupplyBalance == null)
                    return "";
                return MathCalculateUtil.RoundAsStringWithDecimalExactly(QkMoney - QkPaidMoney, 2);
            }
        }

        private string _stateAsString;

        /// <summary>
        /// Only the settled label is cached in _stateAsString, and later calls return it without
        /// rechecking ActualQkMoney. A nonzero ActualQkMoney such as 35.5 gives the due label
        /// followed by that amount to two places, and it is recomputed on every call. When
        /// ActualQkMoney is null nothing is assigned, and the field's current value is returned,
        /// which is null until the settled label has been cached.
        /// </summary>
        public string StateAsString
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(_stateAsString))
                    return _stateAsString;
                if (SupplyBalance == null)
                    return "";
                // These four document types never show a state.
                if (SupplyBalance.DocumentType == "GSJS" || SupplyBalance.DocumentType == "GSXDJS" || SupplyBalance.DocumentType == "GSYF" || SupplyBalance.DocumentType == "GSTK")
                    return "";
                if (SupplyBalance.ActualQkMoney == null)
                {

                }
                else
                {
                    if (SupplyBalance.ActualQkMoney.Value == 0)
                        _stateAsString = "已结清";
                    else
                        return "应结" + MathCalculateUtil.RoundAsStringWithDecimalExactly(
                            SupplyBalance.ActualQkMoney.Value, 2);
                }
                return _stateAsString;
            }
        }

        public string PayOrderStateAsString
        {
            get
            {
                if (SupplyBalance == null)
                    return "";
                // For DXHS the two nullable amounts are compared directly, so two nulls also count
                // as settled. Otherwise the paid amount follows the label, with null shown as 0.
                if (SupplyBalance.DocumentType == "DXHS")
                {
                    if (SupplyBalance.QkMoney == SupplyBalance.QkPaidMoney)
                        return "已结清";
                    return "已结" + MathCalculateUtil.RoundAsStringWithDecimalExactly(SupplyBalance.QkPaidMoney.GetValueOrDefault(), 2);
                }
                if (SupplyBalance.DocumentType == "GSTK")
                    return "已结清";
                return "";
            }
        }

        /// <summary>
        /// True once this wrapper's paid amount is nonzero, whether it is positive or negative.
        /// </summary>
        public bool HasJs
        {
            get
            {
                if (SupplyBalance == null)
                    return false;
                return QkPaidMoney != 0;
            }
        }

        private bool _selected = false;
        /// <summary>
        /// The only property here that raises PropertyChanged, so a bound view reflects selection
        /// changes made in code.
        /// </summary>
        public bool Selected
        {
            get
            {
                return _selected;
            }
            set
            {
                _selected = value;
                OnPropertyChanged("Selected");
            }
        }

        public List<DzSupplyBalanceItem> DzSupplyBalanceItemList { get; set; }

        public int Index { get; set; }

        public string DocumentTypeAsString { get; set; }
    }

    /// <summary>
    /// Detail row made only of text columns, shown under a DzSupplyBalance through its
    /// DzSupplyBalanceItemList.
    /// </summary>
    public class DzSupplyBalanceItem
    {
        public int Index { get; set; }
        public string Name { get; set; }
        public string SaleMoney { get; set; }
        public string DxMoney { get; set; }
        public string SzMoney { get; set; }
        public string PayMoney { get; set; }
        public string Description { get; set; }

        public string CarNo { get; set; }

        public string SupplyBatchCode { get; set; }
    }
}
