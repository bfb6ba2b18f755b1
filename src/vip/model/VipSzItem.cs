/*
 * Keeps a money amount as both a nullable decimal and its text form. The ByTable attributes map
 * the id, name and money columns, and name is skipped on add and update. Setting the text clamps
 * the amount and raises a notification, while setting the decimal refreshes the text only when the
 * amount is nonzero.
 */
using System;
using ValriRa.common;
using ValriRa.common.annotation;
using ValriRa.common.model;
using ValriRa.common.utils;

namespace ValriRa.vip.model
{
    public class VipSzItem : NotifyPropertyChangedModel
    {
        [ByTable(Column = "id", PrimaryKey = true)]
        public string SzTypeId { get; set; }
        [ByTable(Column = "name", IgnoreAdd = true, IgnoreUpdate = true)]
        public string SzTypeName { get; set; }

        private string _szMoneyAsString;
        private decimal? _szMoney;
        [ByTable(Column = "money")]
        public decimal? SzMoney
        {
            get
            {
                return _szMoney;
            }

            set
            {
                _szMoney = value;
                // A null or zero amount leaves the text unchanged.
                if (_szMoney.GetValueOrDefault() != 0)
                {
                    _szMoneyAsString = MathCalculateUtil.RoundAsStringWithDecimalExactly(value.GetValueOrDefault(), 2);
                }
            }
        }

        public string SzMoneyAsString
        {
            get { return _szMoneyAsString; }
            set
            {
                // Equal text returns early, with no parsing or notification.
                if (_szMoneyAsString == value)
                    return;
                // The text from InputCheck is what gets parsed and stored, and blank text stores
                // 0.
                value = InputCheck.MakeDecimalValue(value);
                decimal money = 0;
                if (!string.IsNullOrWhiteSpace(value))
                {
                    money = Convert.ToDecimal(value);
                    // For example, 12345 is clamped to 9999.99 and the text is rebuilt from the
                    // clamped value.
                    if (money > 9999.99m)
                    {
                        money = 9999.99m;
                        value = Convert.ToString(money);
                    }
                }
                _szMoney = money;
                _szMoneyAsString = value;
                // Only the text property raises a change here, even though the decimal also
                // changes.
                OnPropertyChanged("SzMoneyAsString");
            }
        }

        public int? Index
        {
            get;

            set;
        }

        private VipSz vipSz;
        public VipSz VipSz { get => vipSz; set => vipSz = value; }
    }
}
