/*
 * Holds the state behind a checkout screen: the amount due, either one payment amount or a split
 * across two, the payment modes and which are allowed, the change to return, and an optional
 * payment code link. Setting RealMoney refreshes its display text and whether the split option is
 * enabled. The two split amounts keep each other equal to RealMoney minus the other. Most setters
 * return early on an unchanged value and otherwise raise the inherited OnPropertyChanged.
 * RealMoney must be set before PayMoney1 or PayMoney2, because they clamp and complement against
 * it and are not recomputed when it changes later.
 */
using System;
using System.Windows;
using ValriRa.common;
using ValriRa.common.byenum;
using ValriRa.common.model;
using ValriRa.common.utils;

namespace ValriRa.basket.model
{
    public class BasketCashierModel : NotifyPropertyChangedModel
    {
        /// <summary>
        /// Plain stored value with no change notification, unlike most properties here, so bindings
        /// are not told when it is reassigned.
        /// </summary>
        public decimal VipYe
        {
            get { return _vipYe; }
            set { _vipYe = value; }
        }
        /// <summary>
        /// Only changes through RealMoney, whose setter keeps _realMoneyAsString and MultiEnabled
        /// in step with it.
        /// </summary>
        private decimal _realMoney;
        private string _realMoneyAsString = "";

        /// <summary>
        /// 多种支付方式，支付1
        /// </summary>
        private PayModeEnum _payMode1;

        /// <summary>
        /// Starts Hidden while _singlePayModeVisibility starts Visible, so the single-amount entry
        /// is the one shown first.
        /// </summary>
        private Visibility _multiPayModeVisibility = Visibility.Hidden;

        /// <summary>
        /// 当前收银方式只有一种支付方式（例如：现金）
        /// </summary>
        private Visibility _singlePayModeVisibility = Visibility.Visible;

        /// <summary>
        /// 当前收银方式只有一种支付方式（例如：现金）
        /// </summary>
        private PayModeEnum _payMode = PayModeEnum.XJ;

        private PayModeEnum _payMode2;
        private string _cashierCodeLink;
        /// <summary>
        /// Left at the enum default, Visibility.Visible, until CashierCodeLink is first assigned.
        /// </summary>
        private Visibility _cashierCodeLinkVisibility;
        private string _payMoney = "";
        private string _payMoney1 = "";
        private string _payMoney2 = "";
        private bool _payMoneyEnabled = true;
        private bool _payMoney1Enabled = true;
        private bool _payMoney2Enabled = true;
        private string _returnedMoney = "0.00";
        private bool _multiChecked = false;
        private bool _multiEnabled;
        private bool _allowXj = true;
        private bool _allowSz = true;
        private bool _allowYe = true;
        private bool _initMultiEnabled;
        private string _mlString;
        /// <summary>
        /// Reentrancy guards for PayMoney1 and PayMoney2: each is set while its own setter is
        /// writing the other amount, so that other setter's write-back call returns at the guard
        /// instead of recursing.
        /// </summary>
        private bool _payMoney1Updating = false;
        private bool _payMoney2Updating = false;
        private decimal _vipYe;
        private string _mlMoney = "0.00";

        public BasketCashierModel()
        {
            // Goes through the property setter so MultiEnabled is recomputed and announced; with
            // RealMoney still 0 it comes out false.
            InitMultiEnabled = true;
        }

        /// <summary>
        /// 应付二维码链接按钮的可见性
        /// </summary>
        public Visibility CashierCodeLinkVisibility
        {
            get { return _cashierCodeLinkVisibility; }
            set
            {
                _cashierCodeLinkVisibility = value;
                OnPropertyChanged("CashierCodeLinkVisibility");
            }
        }

        /// <summary>
        /// 应付二维码，打开二维码的链接
        /// </summary>
        public string CashierCodeLink
        {
            get { return _cashierCodeLink; }
            set
            {
                _cashierCodeLink = value;
                // Null, empty or whitespace text hides the link and any other text shows it; the
                // visibility change is announced before CashierCodeLink itself.
                if (string.IsNullOrWhiteSpace(_cashierCodeLink))
                {
                    CashierCodeLinkVisibility = Visibility.Hidden;
                }
                else
                {
                    CashierCodeLinkVisibility = Visibility.Visible;
                }

                OnPropertyChanged("CashierCodeLink");
            }
        }

        /// <summary>
        /// 当笔购物的实际付款金额
        /// </summary>
        public decimal RealMoney
        {
            get { return _realMoney; }
            set
            {
                _realMoney = value;

                // RealMoney raises no notification of its own, so bindings learn of the change
                // through RealMoneyAsString and MultiEnabled, both refreshed here.
                RealMoneyAsString = MathCalculateUtil.RoundAsStringWithDecimalExactly(value, 2);

                // Triggers MultiEnabled's change event; the getter recomputes the same condition
                // rather than reading what is passed here.
                MultiEnabled = RealMoney > 0 && InitMultiEnabled;
            }
        }

        /// <summary>
        /// 当笔购物的实际付款金额
        /// </summary>
        public string RealMoneyAsString
        {
            get { return _realMoneyAsString; }
            set
            {
                // Raises the event only when the formatted text differs, so setting RealMoney
                // again to an amount with the same text announces nothing.
                if (_realMoneyAsString == value)
                {
                    // 不用刷新
                }
                else
                {
                    _realMoneyAsString = value;
                    OnPropertyChanged("RealMoneyAsString");
                }
            }
        }

        /// <summary>
        /// 收银金额是否可编辑
        /// </summary>
        public bool PayMoneyEnabled
        {
            get { return _payMoneyEnabled; }
            set
            {
                // The enabled flags are never set inside this class; they only store and announce
                // what callers assign.
                if (_payMoneyEnabled == value) return;
                _payMoneyEnabled = value;
                OnPropertyChanged("PayMoneyEnabled");
            }
        }

        /// <summary>
        /// 收银金额（方式1）是否可编辑
        /// </summary>
        public bool PayMoney1Enabled
        {
            get { return _payMoney1Enabled; }
            set
            {
                if (_payMoney1Enabled == value) return;
                _payMoney1Enabled = value;
                OnPropertyChanged("PayMoney1Enabled");
            }
        }

        /// <summary>
        /// 收银金额（方式2）是否可编辑
        /// </summary>
        public bool PayMoney2Enabled
        {
            get { return _payMoney2Enabled; }
            set
            {
                if (_payMoney2Enabled == value) return;
                _payMoney2Enabled = value;
                OnPropertyChanged("PayMoney2Enabled");
            }
        }

        /// <summary>
        /// 多种支付方式输入界面的可见性
        /// </summary>
        public Visibility MultiPayModeVisibility
        {
            get { return _multiPayModeVisibility; }
            set
            {
                // This and SinglePayModeVisibility are independent, so switching between single
                // and split entry means setting both.
                if (_multiPayModeVisibility == value) return;
                _multiPayModeVisibility = value;
                OnPropertyChanged("MultiPayModeVisibility");
            }
        }

        /// <summary>
        /// 单一支付方式输入界面的可见性
        /// </summary>
        public Visibility SinglePayModeVisibility
        {
            get { return _singlePayModeVisibility; }
            set
            {
                if (_singlePayModeVisibility == value) return;
                _singlePayModeVisibility = value;
                OnPropertyChanged("SinglePayModeVisibility");
            }
        }

        /// <summary>
        /// 收到的金额，唯一支付方式
        /// </summary>
        public string PayMoney
        {
            get { return _payMoney; }
            // Raises no change notification, and no other value in this class is derived from it.
            set { _payMoney = value; }
        }

        /// <summary>
        /// 收到的金额1
        /// </summary>
        public string PayMoney1
        {
            get { return _payMoney1; }
            set
            {
                try
                {
                    // Unchanged input, or a call arriving while this setter is already writing
                    // PayMoney2, returns without touching either amount.
                    if (_payMoney1 == value) return;
                    if (_payMoney1Updating) return;

                    _payMoney1Updating = true;

                    decimal otherValue = 0;

                    // The input goes through InputCheck.MakeDecimalValue before parsing; a blank
                    // result gives the whole amount due to PayMoney2.
                    value = InputCheck.MakeDecimalValue(value);

                    if (!string.IsNullOrWhiteSpace(value))
                    {
                        // Convert.ToDecimal parses with the current culture and throws on text it
                        // cannot read; the finally block still clears the guard in that case.
                        otherValue = Convert.ToDecimal(value);

                        // Caps this amount at RealMoney and rewrites its text to match: with
                        // RealMoney 100, typing 150 stores 100 here and 0 in PayMoney2.
                        if (otherValue > RealMoney) //超出金额
                        {
                            otherValue = RealMoney;
                            value = MathCalculateUtil.RoundAsStringWithDecimalExactly(otherValue, 2);
                        }

                        // Sets the other amount to the remainder, e.g. RealMoney 100 and input 30
                        // give PayMoney2 70; PayMoney2's setter then tries to write PayMoney1
                        // back, and that nested call stops at _payMoney1Updating.
                        PayMoney2 = MathCalculateUtil.RoundAsStringWithDecimalExactly(RealMoney - otherValue, 2);
                    }
                    else
                    {
                        PayMoney2 = RealMoneyAsString;
                    }

                    // Stored only after PayMoney2 is settled, so bound controls are told about
                    // PayMoney2 before PayMoney1.
                    _payMoney1 = value;
                    OnPropertyChanged("PayMoney1");
                }
                finally
                {
                    _payMoney1Updating = false;
                }
            }
        }

        /// <summary>
        /// 收到的金额2
        /// </summary>
        public string PayMoney2
        {
            get { return _payMoney2; }
            set
            {
                try
                {
                    // Same guard, clamp and remainder steps as PayMoney1 with the roles swapped.
                    if (_payMoney2 == value) return;
                    if (_payMoney2Updating) return;

                    _payMoney2Updating = true;

                    decimal otherValue = 0;

                    value = InputCheck.MakeDecimalValue(value);

                    if (!string.IsNullOrWhiteSpace(value))
                    {
                        otherValue = Convert.ToDecimal(value);

                        if (otherValue > RealMoney) //超出金额
                        {
                            otherValue = RealMoney;
                            value = MathCalculateUtil.RoundAsStringWithDecimalExactly(otherValue, 2);
                        }

                        // E.g. RealMoney 80 and input 20 set PayMoney1 to 60; the nested PayMoney1
                        // setter runs its own steps, and its write-back to PayMoney2 stops at
                        // _payMoney2Updating.
                        PayMoney1 = MathCalculateUtil.RoundAsStringWithDecimalExactly(RealMoney - otherValue, 2);
                    }
                    else
                    {
                        PayMoney1 = RealMoneyAsString;
                    }

                    _payMoney2 = value;
                    OnPropertyChanged("PayMoney2");
                }
                finally
                {
                    _payMoney2Updating = false;
                }
            }
        }

        /// <summary>
        /// 找零的金额
        /// </summary>
        public string ReturnedMoney
        {
            get { return _returnedMoney; }
            set
            {
                // Holds the text as given; nothing in this class computes the change, so callers
                // write the formatted amount here.
                if (_returnedMoney == value) return;
                _returnedMoney = value;
                OnPropertyChanged("ReturnedMoney");
            }
        }

        /// <summary>
        /// 多种支付方式是否选中
        /// </summary>
        public bool MultiChecked
        {
            get { return _multiChecked; }
            set
            {
                if (_multiChecked == value) return;
                _multiChecked = value;
                OnPropertyChanged("MultiChecked");
            }
        }

        /// <summary>
        /// 多种支付方式按钮的初始可用性
        /// </summary>
        public bool InitMultiEnabled
        {
            private get { return _initMultiEnabled; }
            set
            {
                // Write-only from outside; each assignment recomputes MultiEnabled, so the split
                // option needs both this flag and a positive RealMoney.
                _initMultiEnabled = value;

                MultiEnabled = RealMoney > 0 && InitMultiEnabled;
            }
        }

        /// <summary>
        /// 多种支付方式按钮是否可用
        /// </summary>
        public bool MultiEnabled
        {
            // The value is derived from RealMoney and InitMultiEnabled rather than from
            // _multiEnabled; the setter's role is to raise the change event for bindings.
            get { return RealMoney > 0 && InitMultiEnabled; }
            set
            {
                _multiEnabled = value;
                OnPropertyChanged("MultiEnabled");
            }
        }

        /// <summary>
        /// 支付方式（唯一支付方式）
        /// </summary>
        public PayModeEnum PayMode
        {
            get { return _payMode; }
            set
            {
                if (_payMode == value) return;
                _payMode = value;
                OnPropertyChanged("PayMode");
            }
        }

        /// <summary>
        /// 支付方式1
        /// </summary>
        public PayModeEnum PayMode1
        {
            get { return _payMode1; }
            set
            {
                if (_payMode1 == value) return;
                _payMode1 = value;
                OnPropertyChanged("PayMode1");
            }
        }

        /// <summary>
        /// 支付方式2
        /// </summary>
        public PayModeEnum PayMode2
        {
            get { return _payMode2; }
            set
            {
                if (_payMode2 == value) return;
                _payMode2 = value;
                OnPropertyChanged("PayMode2");
            }
        }

        /// <summary>
        /// 是否允许现金支付
        /// </summary>
        public bool AllowXj
        {
            get { return _allowXj; }
            set
            {
                // The allow flags only hold and announce a value; nothing in this class checks
                // them against PayMode, PayMode1 or PayMode2.
                if (_allowXj == value) return;
                _allowXj = value;
                OnPropertyChanged("AllowXj");
            }
        }

        /// <summary>
        /// 是否允许刷卡支付
        /// </summary>
        public bool AllowSz
        {
            get { return _allowSz; }
            set
            {
                if (_allowSz == value) return;
                _allowSz = value;
                OnPropertyChanged("AllowSz");
            }
        }

        /// <summary>
        /// 是否允许余额支付
        /// </summary>
        public bool AllowYe
        {
            get { return _allowYe; }
            set
            {
                if (_allowYe == value) return;
                _allowYe = value;
                OnPropertyChanged("AllowYe");
            }
        }
    }
}
