/*
 * Holds the amount and note typed when adding a supplier fee, normalising the amount text and
 * keeping its parsed decimal in PayMoney alongside it.
 */
using System;
using ValriRa.common;
using ValriRa.common.model;

namespace ValriRa.sz.model
{
    /// <summary>
    /// 添加货主费用时的输入：金额文本（解析为PayMoney）与备注
    /// </summary>
    public class SupplierSzInfo : NotifyPropertyChangedModel
    {
        private string _payMoneyAsStringForInput;
        private string _description;

        /// <summary>
        /// 空白时为null
        /// </summary>
        public decimal? PayMoney { get; private set; }

        public string PayMoneyAsStringForInput
        {
            get { return _payMoneyAsStringForInput; }
            set
            {
                // The equality test uses the incoming raw text, before it is normalised.
                if (_payMoneyAsStringForInput == value)
                    return;
                value = InputCheck.MakeDecimalValue(value);
                // Blank text after normalising sets PayMoney to null; any other text goes through
                // Convert.ToDecimal.
                PayMoney = String.IsNullOrWhiteSpace(value) ? (decimal?)null : Convert.ToDecimal(value);
                _payMoneyAsStringForInput = value;
                OnPropertyChanged("PayMoneyAsStringForInput");
            }
        }

        public string Description
        {
            get { return _description; }
            set
            {
                _description = value;
                OnPropertyChanged("Description");
            }
        }
    }
}
