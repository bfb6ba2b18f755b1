/*
 * Tracks an amount and a discount entered as text, keeping the payable amount equal to the fixed
 * starting amount minus the discount. The constructor fixes InitMoney and starts with no discount.
 * After that, callers change the discount through YhAsString. Its setter parses the text, caps the
 * discount at InitMoney and recomputes Money. It also raises change notifications so bound views
 * refresh. Yh and Money also have public setters, but setting them directly keeps the other values
 * as they are and raises no notification.
 */
using System;
using ValriRa.common;
using ValriRa.common.model;
using ValriRa.common.utils;

namespace ValriRa.confirm.model
{
    public class SelectJsModel : NotifyPropertyChangedModel
    {
        /// <summary>
        /// 显示文字
        /// </summary>
        private string _text;
        /// <summary>
        /// 金额
        /// </summary>
        private decimal _money;
        /// <summary>
        /// 原始金额，不会被修改
        /// </summary>
        private decimal _initMoney;
        /// <summary>
        /// 优惠金额
        /// </summary>
        private decimal _yh;
        /// <summary>
        /// 优惠金额字符串形式
        /// </summary>
        private string _yhAsString;

        /// <summary>
        /// 只有需要选中时才调用这个
        /// </summary>
        /// <param name="money">金额</param>
        /// <param name="orderCount">单据数量</param>
        public SelectJsModel(decimal money,int orderCount)
        {
            // Both start equal; only InitMoney is fixed, since its setter is private, while Money
            // keeps changing as discounts are applied.
            InitMoney = Money = money;
            _yhAsString = "0.00";
            Yh = 0;

            // For one order or none, Text is left null, so no label is set.
            if (orderCount > 1)
            {
                Text = "关联单据" + orderCount + "单";
            }
        }

        public string Text { get => _text; private set => _text = value; }
        public decimal Money { get => _money; set => _money = value; }
        public decimal InitMoney { get => _initMoney; private set => _initMoney = value; }
        public decimal Yh { get => _yh; set => _yh = value; }
        public string YhAsString
        {
            get
            {return _yhAsString;}
            set
            {
                // Blank or whitespace input after normalization counts as a zero discount, which
                // restores Money to InitMoney.
                decimal yh = 0;
                value = InputCheck.MakeDecimalValue(value);
                if (!String.IsNullOrWhiteSpace(value))
                {
                    // Convert.ToDecimal throws a FormatException when the normalized text is not a
                    // number.
                    yh = Convert.ToDecimal(value);
                    //过滤优惠金额
                    if (yh > InitMoney)
                    {
                        // Example: InitMoney 100 and input "120" give yh 100, the text rewritten
                        // with 2 decimal places, and Money 0.
                        yh = InitMoney;
                        value = MathCalculateUtil.RoundAsStringWithDecimalExactly(yh, 2);
                    }
                }

                _yhAsString = value;
                Yh = yh;

                // Example: InitMoney 100 and input "30" give Money 70.
                Money = InitMoney - yh;

                // Only these two names are raised; a binding on Yh is not notified.
                OnPropertyChanged("YhAsString");
                OnPropertyChanged("Money");
            }
        }
    }
}
