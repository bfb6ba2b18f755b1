/*
 * Wraps a stored BasketItem for editing: the constructor seeds the number and text forms from it,
 * the text setters parse input back into count and price, and each change recomputes TotalMoney.
 * The wrapped BasketItem is not written here; callers read Count, Price and TotalMoney.
 */
using System;
using ValriRa.common.model;
using ValriRa.common.utils;
using ValriRa.sale.model;

namespace ValriRa.basket.model
{
    /// <summary>
    /// 修改押筐单时可编辑的一行筐子：个数与单价以文本输入，金额随之重算
    /// </summary>
    public class ModifiableBasketItem : NotifyPropertyChangedModel
    {
        private string _countAsString;
        private string _priceAsString;
        private int _count;
        private decimal _price;
        private decimal _totalMoney;

        public ModifiableBasketItem(BasketItem basketItem)
        {
            BasketItem = basketItem;
            // 退筐单的个数存为负数，编辑时显示为正数
            _count = Math.Abs(basketItem.BasketCount.GetValueOrDefault());
            _price = basketItem.BasketPrice.GetValueOrDefault();
            // A null count or price shows as empty text while its number falls back to 0, so such
            // a row starts with TotalMoney 0.
            _countAsString = basketItem.BasketCount.HasValue ? Convert.ToString(_count) : "";
            _priceAsString = basketItem.BasketPrice.HasValue ? MathCalculateUtil.RoundAsStringWithDecimalExactly(_price, 2) : "";
            ResetTotalMoney();
        }

        public BasketItem BasketItem { get; private set; }

        public int Count
        {
            get { return _count; }
        }

        public decimal Price
        {
            get { return _price; }
        }

        public decimal TotalMoney
        {
            get { return _totalMoney; }
            private set
            {
                _totalMoney = value;
                OnPropertyChanged("TotalMoney");
            }
        }

        public string CountAsString
        {
            get { return _countAsString; }
            set
            {
                // Equal text returns early, so rebinding the same text neither reparses nor raises
                // change events.
                if (_countAsString == value)
                    return;
                // value is passed by ref, so the stored text is whatever the parser leaves in it,
                // not necessarily what was typed.
                _count = ModifiableSaleProduct.ParseCount(ref value, 99999);
                _countAsString = value;
                OnPropertyChanged("CountAsString");
                ResetTotalMoney();
            }
        }

        public string PriceAsString
        {
            get { return _priceAsString; }
            set
            {
                if (_priceAsString == value)
                    return;
                _price = ModifiableSaleProduct.ParseUnitValue(ref value);
                _priceAsString = value;
                OnPropertyChanged("PriceAsString");
                ResetTotalMoney();
            }
        }

        private void ResetTotalMoney()
        {
            // For example count 4 at price 2.50 gives 10.00.
            TotalMoney = MathCalculateUtil.Round(_count * _price, 2);
        }
    }
}
