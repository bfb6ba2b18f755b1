/*
 * Backs the supply screen as a bindable model: each setter except SupplyBatchId calls
 * OnPropertyChanged so that bound controls refresh. SjTypeCode and CarNoTypeCode skip all work
 * when the value is unchanged; otherwise they save the new value through SystemParam.Set under
 * "sj_type" and "car_no_type". Changing SjTypeCode also rewrites the supplier label, the supplier
 * prompt, IsHzSj and the submit button text together. SupplyModeModel returns the fixed pair of
 * shelving modes, per piece and by weight.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using ValriRa.common.model;
using ValriRa.system.model;

namespace ValriRa.supply.model
{
    /// <summary>
    /// 供应界面数据
    /// </summary>
    public class SupplyInfo : NotifyPropertyChangedModel
    {
        /// <summary>
        /// Starts dark gray and changes only through the SupplierNameForeground setter.
        /// </summary>
        private Brush _supplierNameForeground = Brushes.DarkGray;

        private decimal _totalSupplyMoney = 0;
        private string _confirmButtonName = "商品上架";
        private string _carNo;

        private string _customBatch;

        /// <summary>
        /// Starts at 0, and the constructor never runs the SjTypeCode setter. So
        /// SupplierNameTextBlock, SupplierNameWithCode and SubmitButtonText stay null until
        /// SjTypeCode is set to a value other than 0.
        /// </summary>
        private int _sjTypeCode = 0;

        private int _carNoTypeCode = 0;

        private string _submitButtonText;
        private bool _isHzSj;
        private string _supplyCode;
        private string _supplyBatchCode;

        private string _description;
        private decimal _totalSupplyWeight;
        private string _supplyBatchId;

        public SupplyInfo()
        {

        }

        public int SjTypeCode
        {
            get { return _sjTypeCode; }
            set
            {
                // Returning early on the same value stops the SystemParam write and the label
                // rewrites from repeating. Assigning 0 to a new instance does nothing at all.
                if(_sjTypeCode == value)
                {
                    return;
                }
                _sjTypeCode = value;
                // Saves the code as text, so a value of 1 is stored as "1" under sj_type.
                SystemParam.Set("sj_type", Convert.ToString(SjTypeCode));
                OnPropertyChanged("SjTypeCode");
                // Only 1 selects the cargo-owner texts. Every other value, 2 or anything else,
                // takes the supplier branch.
                if (_sjTypeCode == 1)//货主
                {
                    SupplierNameTextBlock = "货主:";
                    SupplierNameWithCode = "选择货主";
                    // IsHzSj and the button text switch together with the labels, so bindings on
                    // them flip in the same setter call.
                    IsHzSj = true;
                    SubmitButtonText = "确定";
                }
                else//供商
                {
                    SupplierNameTextBlock = "供商:";
                    SupplierNameWithCode = "选择供商";
                    IsHzSj = false;
                    SubmitButtonText = "下一步";
                }
               
            }
        }

        public int CarNoTypeCode
        {
            get { return _carNoTypeCode; }
            set {
                // This has the same early return as SjTypeCode, so a repeated value is neither
                // saved nor announced again.
                if (_carNoTypeCode == value)
                {
                    return;
                }
                _carNoTypeCode = value;
                SystemParam.Set("car_no_type", Convert.ToString(CarNoTypeCode));
                OnPropertyChanged("CarNoTypeCode");
            }
        }

        public string ConfirmButtonName
        {
            get { return _confirmButtonName; }
            // Unlike the two code setters there is no equality check here, so assigning the same
            // text still raises a notification.
            set
            {
                _confirmButtonName = value;
                OnPropertyChanged("ConfirmButtonName");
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

        public string CarNo
        {
            get { return _carNo; }
            set
            {
                _carNo = value;
                OnPropertyChanged("CarNo");
            }
        }

        public string CustomBatch
        {
            get { return _customBatch; }
            set
            {
                _customBatch = value;
                OnPropertyChanged("CustomBatch");
            }
        }


        public decimal TotalSupplyMoney
        {
            get { return _totalSupplyMoney; }
            set
            {
                _totalSupplyMoney = value;
                OnPropertyChanged("TotalSupplyMoney");
            }
        }

        public decimal TotalSupplyWeight
        {
            get { return _totalSupplyWeight; }
            set
            {
                _totalSupplyWeight = value;
                OnPropertyChanged("TotalSupplyWeight");
            }
        }

        public string SupplyCode
        {
            get { return _supplyCode; }
            set
            {
                _supplyCode = value;
                OnPropertyChanged("SupplyCode");
            }
        }

        /// <summary>
        /// The only property in this class that raises no change notification, so a binding to it
        /// does not refresh when it changes.
        /// </summary>
        public string SupplyBatchId { get => _supplyBatchId; set => _supplyBatchId = value; }
        public string SupplyBatchCode
        {
            get { return _supplyBatchCode; }
            set
            {
                _supplyBatchCode = value;
                OnPropertyChanged("SupplyBatchCode");
            }
        }

        private decimal _totalSupplyCount;

        public decimal TotalSupplyCount
        {
            get { return _totalSupplyCount; }
            set
            {
                _totalSupplyCount = value;
                OnPropertyChanged("TotalSupplyCount");
            }
        }
        private string _supplierNameWithCode;

        public string SupplierNameWithCode
        {
            get { return _supplierNameWithCode; }
            set
            {
                _supplierNameWithCode = value;
                OnPropertyChanged("SupplierNameWithCode");
            }
        }
        private string _supplierNameTextBlock;
        public string SupplierNameTextBlock
        {
            get { return _supplierNameTextBlock; }
            set
            {
                _supplierNameTextBlock = value;
                OnPropertyChanged("SupplierNameTextBlock");
            }
        }
        /// <summary>
        /// Besides direct assignment, the SjTypeCode setter sets this to true for code 1 and false
        /// otherwise.
        /// </summary>
        public bool IsHzSj
        {
            get { return _isHzSj; }
            set
            {
                _isHzSj = value;
                OnPropertyChanged("IsHzSj");
            }
        }
        public string SubmitButtonText
        {
            get { return _submitButtonText; }
            set
            {
                _submitButtonText = value;
                OnPropertyChanged("SubmitButtonText");
            }
        }
        public Brush SupplierNameForeground
        {
            get { return _supplierNameForeground; }
            set
            {
                _supplierNameForeground = value;
                OnPropertyChanged("SupplierNameForeground");
            }
        }
    }
    /// <summary>
    /// Pairs a numeric shelving mode with its display text.
    /// </summary>
    public class SupplyModeModel
    {
        private int _Mode;

        public int Mode
        {
            get { return _Mode; }
            set { _Mode = value; }
        }
        private string _Text;

        public string Text
        {
            get { return _Text; }
            set { _Text = value; }
        }

        /// <summary>
        /// Builds a new list on each call, with per-piece mode 2 first and weighing mode 1 second.
        /// A caller can change the returned list without affecting later calls.
        /// </summary>
        public static List<SupplyModeModel> SupplyModes()
        {
            return new List<SupplyModeModel>() {
                new SupplyModeModel(){Mode=2,Text="按件上架" },
                new SupplyModeModel(){Mode=1,Text="称重上架"},
            };
        }
    }
}
