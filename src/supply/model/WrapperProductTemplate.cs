/*
 * Wraps a ProductTemplate as a bindable row for supply entry, holding the price, package count and
 * weight the user types as text, plus the decimals parsed from them. Each text setter parses and
 * clamps its input, stores the text, and recomputes SupplyMoney as price times count in package
 * mode or price times weight in weight mode. Changing SupplyMode also recomputes the money.
 * InitWithSupplyItem loads an existing SupplyItem by writing backing fields directly, so it raises
 * no change events and keeps the item's stored money rather than recomputing it.
 */
using System.Collections.Generic;
using System.Windows.Media;
using ValriRa.common;
using ValriRa.common.model;
using ValriRa.common.utils;
using ValriRa.product.model;

namespace ValriRa.supply.model
{
    /// <summary>
    /// A row model whose setters raise PropertyChanged through the base class so bound views
    /// refresh.
    /// </summary>
    public class WrapperProductTemplate : NotifyPropertyChangedModel
    {
        /// <summary>
        /// The brush for the weight input; it starts grey and is switched to Constants.ModifyColor
        /// whenever the row is in weight mode.
        /// </summary>
        public Brush WeightInputForeground
        {
            get { return _weightInputForeground; }
            set
            {
                _weightInputForeground = value;
                OnPropertyChanged("WeightInputForeground");
            }
        }

        #region private state variables

        private bool _selected ;
        private string _supplyWeightAsString;
        public  decimal _supplyMoney;
        private int _index;
        private int _selectedIndex;
        private decimal _saleCount;
        private int _supplyMode;
        private Brush _weightInputForeground = new SolidColorBrush(Color.FromRgb(160, 160, 160));
        private string _packageCountAsString = "";
        private string _productPriceAsString = "";
        #endregion

        /// <summary>
        /// A missing SupplyMode on the template becomes 0, which enables neither mode branch here
        /// or in ResetTotalMoney.
        /// </summary>
        public WrapperProductTemplate(ProductTemplate productTemplate)
            {
            ProductTemplate = productTemplate;
            _supplyMode = productTemplate.SupplyMode.GetValueOrDefault();
            if (_supplyMode == (int)ProductSupplyMode.WEIGHT)
            {
                _weightInputForeground = Constants.ModifyColor;
            }
        }

        /// <summary>
        /// Meant to be called after construction to fill the row from a saved item. Both branches
        /// read SupplyPrice, but only the matching count or weight is copied, so the other quantity
        /// keeps its current value.
        /// </summary>
        public void InitWithSupplyItem(SupplyItem supplyItem)
        {
            _supplyMode = supplyItem.SupplyMode.GetValueOrDefault();
            if (supplyItem.SupplyMode.GetValueOrDefault() == (int)ProductSupplyMode.PACKAGE)
            {
                ProductPrice = supplyItem.SupplyPrice.GetValueOrDefault();
                SupplyCount = supplyItem.SupplyCount.GetValueOrDefault();
                _packageCountAsString = MathCalculateUtil.ToString(SupplyCount, "0.####");
                // The weight text is left blank when the weight is zero, so an empty input shows
                // instead of "0".
                _supplyWeightAsString = (SupplyWeight == 0) ? "" : MathCalculateUtil.ToString(SupplyWeight, "0.####");
            }
            else if (supplyItem.SupplyMode.GetValueOrDefault() == (int) ProductSupplyMode.WEIGHT)
            {
                ProductPrice = supplyItem.SupplyPrice.GetValueOrDefault();
                SupplyWeight = supplyItem.SupplyWeight.GetValueOrDefault();
                _supplyWeightAsString = MathCalculateUtil.ToString(SupplyWeight, "0.####");
                _weightInputForeground = Constants.ModifyColor;
            }
            // The price text always shows exactly two decimals, so 12.5 appears as "12.50".
            _productPriceAsString = MathCalculateUtil.RoundAsStringWithDecimalExactly(ProductPrice, 2);
            // The saved money is taken as stored and not derived from price and quantity; it
            // changes only when a later setter calls ResetTotalMoney.
            _supplyMoney = supplyItem.SupplyMoney.GetValueOrDefault();
        }

        public decimal ProductPrice { get; private set; }
        public decimal SupplyCount { get; private set; }
        public decimal SupplyWeight { get; private set; }

        public string WeightPlaceHolder { get { return "填写重量"; } }

        public int Index
        {
            get { return _index; }
            set
            {
                _index = value;
                OnPropertyChanged("Index");
            }
        }
        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                _selectedIndex = value;
                OnPropertyChanged("SelectedIndex");
            }
        }
        public bool Selected
        {
            get { return _selected; }
            set
            {
                _selected = value;
                OnPropertyChanged("Selected");
            }
        }

        /// <summary>
        /// Changing the mode recomputes SupplyMoney by the mode now chosen.
        /// </summary>
        public int SupplyMode
        {
            get { return _supplyMode; }
            set
            {
                if (_supplyMode == value) return;
                _supplyMode = value;
                ResetTotalMoney();
                OnPropertyChanged("SupplyMode");
            }
        }

        public bool IsPackageMode { get { return (int)ProductSupplyMode.PACKAGE == _supplyMode; } }
        public bool IsWeightMode { get { return (int)ProductSupplyMode.WEIGHT == _supplyMode; } }

        /// <summary>
        /// Rounds to two decimals by mode: price 12.5 and count 3 in package mode give 37.5. If the
        /// mode is neither package nor weight, SupplyMoney is left unchanged.
        /// </summary>
        private void ResetTotalMoney()
        {
            if (SupplyMode == (int) ProductSupplyMode.PACKAGE)
            {
                SupplyMoney = MathCalculateUtil.Round(SupplyCount*ProductPrice, 2);
            }
            else if (SupplyMode == (int) ProductSupplyMode.WEIGHT)
            {
                SupplyMoney = MathCalculateUtil.Round(SupplyWeight*ProductPrice, 2);
            }
        }

        public string SupplyWeightAsString
        {
            get { return _supplyWeightAsString; }
            set
            {
                // Blank input zeroes the weight but keeps the typed text as is.
                if (string.IsNullOrWhiteSpace(value))
                { 
                    SupplyWeight = 0;
                }
                else
                {
                    value = InputCheck.MakeDecimalValue(value);
                    decimal newValue = string.IsNullOrWhiteSpace(value) ? 0 : System.Convert.ToDecimal(value);
                    // Weights above 999999 are capped and the text replaced, so "1500000" becomes
                    // weight 999999 shown as "999999".
                    if (newValue > 999999)
                    {
                        newValue = 999999;
                        value = "999999";
                    } 
                    SupplyWeight = newValue; 
                }
                
                _supplyWeightAsString = value;
                // The weight only affects the money in weight mode; in package mode the total
                // depends on the count.
                if (IsWeightMode)
                {
                    ResetTotalMoney();
                }
                OnPropertyChanged("SupplyWeightAsString");   
                
            }
        }

        public string ProductPriceAsString
        {
            get { return _productPriceAsString; }
            set
            {
                // Blank input gives a price of 0 but the money is still recomputed below.
                if (string.IsNullOrWhiteSpace(value))
                {
                    ProductPrice = 0;
                }
                else
                {
                    value = InputCheck.MakeDecimalValue(value);
                    decimal newValue = 0;
                    if (!string.IsNullOrWhiteSpace(value))
                    {
                        newValue = System.Convert.ToDecimal(value);
                        // Prices over Constants.MaxPrice are clamped and the text replaced by a
                        // fixed string so the input shows the capped value.
                        if (newValue > Constants.MaxPrice)
                        {
                            newValue = Constants.MaxPrice;
                            value = "9999.99";
                        }
                    }
                    ProductPrice = newValue;
                }
                _productPriceAsString = value;
                // Called in every mode because the price is part of both formulas; ResetTotalMoney
                // chooses the quantity.
                ResetTotalMoney();
                OnPropertyChanged("ProductPriceAsString");      
            }
        }

        public string PackageCountAsString
        {
            get { return _packageCountAsString; }
            set
            {
               
                // Blank input sets the count to 0, so a package-mode total recomputed below
                // becomes 0.
                if (string.IsNullOrWhiteSpace(value))
                {
                    SupplyCount = 0;
                }
                else
                {
                    value = InputCheck.MakeDecimalValue(value);
                    decimal newValue = string.IsNullOrWhiteSpace(value) ? 0 : System.Convert.ToDecimal(value); 
                    // Counts above Constants.MaxSupplyCount are clamped and the shown text
                    // replaced with "999999".
                    if (newValue > Constants.MaxSupplyCount)
                    {
                        newValue = Constants.MaxSupplyCount;
                        value = "999999";
                    } 
                    SupplyCount = newValue;
                }
                
                _packageCountAsString = value;    
                ResetTotalMoney();
                OnPropertyChanged("PackageCountAsString");                         
            }
        }

        public decimal SaleCount
        {
            get { return _saleCount; }
            set
            {
                _saleCount = value;
                OnPropertyChanged("SaleCount");
            }
        }
        /// <summary>
        /// Text for the current mode; an unknown mode yields an empty string.
        /// </summary>
        public string SaleModeAsString
        {
            get
            {
                if (IsPackageMode)
                {
                    return "按件上架";
                }
                else if (IsWeightMode)
                {
                    return "称重上架";
                }
                else return "";
            }
        }

        public decimal SaleOrderCount { get; set; }

        /// <summary>
        /// Only ResetTotalMoney sets this through the property, which raises the change event.
        /// </summary>
        public decimal SupplyMoney
        {
            get { return _supplyMoney; }
            private set
            {
                _supplyMoney = value;
                OnPropertyChanged("SupplyMoney");
            }
        }

        public List<SupplyModeModel>    SupplyModeSource
        {
            // Calls SupplyModeModel.SupplyModes on every read to supply the mode choices for
            // binding.
            get { return SupplyModeModel.SupplyModes(); }                
        }          
        
        public ProductTemplate ProductTemplate { get; set; }


    }
}
