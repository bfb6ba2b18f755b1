using System;
using System.Collections.ObjectModel;
using ValriRa.common;
using ValriRa.common.model;

namespace ValriRa.hs.model
{
    /// <summary>
    /// 代销核算窗口的数据：商品、费用与合计。核算货款 = 销售金额 − 代销费 − 费用
    /// </summary>
    public class HsSummaryModel : NotifyPropertyChangedModel
    {
        private string _supplierName;
        private string _supplyBatchCode;
        private string _carNo;
        private int _hsTypeCode;
        private bool _hsTypeEnabled;
        private decimal _totalSaleMoney;
        private decimal _totalDxMoney;
        private decimal _totalZcMoney;
        private string _totalDxMoneyAsString;

        /// <summary>
        /// The collections are created once and never replaced, so bindings can keep them.
        /// </summary>
        public ObservableCollection<HsProduct> ObservedHsProducts { get; } = new ObservableCollection<HsProduct>();

        public ObservableCollection<HsSz> ObservedSupplierSzs { get; } = new ObservableCollection<HsSz>();

        public string SupplierName
        {
            get { return _supplierName; }
            set
            {
                _supplierName = value;
                OnPropertyChanged("SupplierName");
            }
        }

        public string SupplyBatchCode
        {
            get { return _supplyBatchCode; }
            set
            {
                _supplyBatchCode = value;
                OnPropertyChanged("SupplyBatchCode");
            }
        }

        public string CarNo
        {
            get { return _carNo; }
            set
            {
                _carNo = value;
                OnPropertyChanged("CarNo");
            }
        }

        /// <summary>
        /// 1车号 2自定义
        /// </summary>
        public int CarMode { get; set; }

        /// <summary>
        /// 代销费方式（HsTypeEnum）
        /// </summary>
        public int HsTypeCode
        {
            get { return _hsTypeCode; }
            set
            {
                _hsTypeCode = value;
                OnPropertyChanged("HsTypeCode");
                // ShowProductForFillDx depends on the code, so its change is raised with it.
                OnPropertyChanged("ShowProductForFillDx");
            }
        }

        public bool HsTypeEnabled
        {
            get { return _hsTypeEnabled; }
            set
            {
                _hsTypeEnabled = value;
                OnPropertyChanged("HsTypeEnabled");
            }
        }

        /// <summary>
        /// 按商品填代销费时显示商品列表
        /// </summary>
        public bool ShowProductForFillDx
        {
            // This is true only for code 2 (HsTypeEnum.Batch).
            get { return _hsTypeCode == (int)HsTypeEnum.Batch; }
        }

        public decimal TotalSaleMoney
        {
            get { return _totalSaleMoney; }
            set
            {
                _totalSaleMoney = value;
                OnPropertyChanged("TotalSaleMoney");
                // BalanceMoney is derived, so each of the three money setters raises it.
                OnPropertyChanged("BalanceMoney");
            }
        }

        public decimal TotalDxMoney
        {
            get { return _totalDxMoney; }
            set
            {
                _totalDxMoney = value;
                OnPropertyChanged("TotalDxMoney");
                OnPropertyChanged("BalanceMoney");
            }
        }

        /// <summary>
        /// 整批填写的代销费文本，解析为TotalDxMoney（空白为0）
        /// </summary>
        public string TotalDxMoneyAsString
        {
            get { return _totalDxMoneyAsString; }
            set
            {
                // This compares the raw input, so repeating the same text returns early without
                // cleaning or events.
                if (_totalDxMoneyAsString == value)
                    return;
                // The cleaned text is what gets stored and shown.
                value = InputCheck.MakeDecimalValue(value);
                _totalDxMoneyAsString = value;
                OnPropertyChanged("TotalDxMoneyAsString");
                // Convert.ToDecimal throws on text it cannot read, so this relies on
                // MakeDecimalValue returning number text or blank.
                TotalDxMoney = String.IsNullOrWhiteSpace(value) ? 0 : Convert.ToDecimal(value);
            }
        }

        public decimal TotalZcMoney
        {
            get { return _totalZcMoney; }
            set
            {
                _totalZcMoney = value;
                OnPropertyChanged("TotalZcMoney");
                OnPropertyChanged("BalanceMoney");
            }
        }

        public decimal BalanceMoney
        {
            // For example, a sale of 1000 minus 80 of 代销费 and 45.5 of costs gives 874.5. The
            // result can be negative.
            get { return TotalSaleMoney - TotalDxMoney - TotalZcMoney; }
        }
    }
}
