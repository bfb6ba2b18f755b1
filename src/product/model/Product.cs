/*
 * Represents a product mapped to a table through ByTable attributes, combining stored prices,
 * stock and supply-batch details with view state such as selection and display text. Most display
 * setters raise change notifications. Setting SaleMode, WeightPrice or PackagePrice rebuilds
 * SalePriceAsString through ResetSalePriceAsString, which in turn notifies IsPriceSettled.
 * CopyFromProductTemplate and CopyFrom merge another object's values, overwriting only the fields
 * the source actually supplies. Read-only properties turn mode codes 1 and 2 and batch states into
 * flags and labelled text, and Like filters by name or pinyin.
 */
using ValriRa.common.annotation;
using ValriRa.common.model;
using ValriRa.common.utils;
using ValriRa.product.service;
using ValriRa.supply.model;
using ValriRa.tenant.model;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ValriRa.product.model
{
    /// <summary>
    /// The class-level ByTable names the table, each property-level ByTable names its column, and
    /// Id is flagged as the primary key.
    /// </summary>
    [ByTable(Table = "t_product")]
    public class Product : EnableEntityBaseModel
    {
        [ByTable(Column = "id", PrimaryKey = true)]
        public string Id { get; set; }

        [ByTable(Column = "product_template_id")]
        public string ProductTemplateId { get; set; }

        [ByTable(Column = "supplier_id")]
        public string SupplierId { get; set; }

        [ByTable(Column = "product_type_id")]
        public string ProductTypeId { get; set; }

        [ByTable(Column = "supply_batch_id")]
        public string SupplyBatchId { get; set; }

        /// <summary>
        /// Batch code, batch state and the other columns flagged IgnoreAdd and IgnoreUpdate carry
        /// values that come with a loaded product; the flags set them apart from the writable
        /// columns.
        /// </summary>
        [ByTable(Column = "supply_batch_code", IgnoreAdd=true, IgnoreUpdate=true)]
        public string SupplyBatchCode { get; set; }

        [ByTable(Column = "supply_batch_state", IgnoreAdd = true, IgnoreUpdate = true)]
        public int? SupplyBatchState { get; set; }

        /// <summary>
        /// Code 1 means supply by weight and 2 by package, which is how IsSupplyByWeight,
        /// IsSupplyByPackage and Unit read it.
        /// </summary>
        [ByTable(Column ="supply_mode")]
        public int? SupplyMode { get; set; }

        [ByTable(Column = "package_weight")]
        public decimal? PackageWeight { get; set; }

        /// <summary>
        /// SupplyPrice, SupplyWeight and SupplyCount have no ByTable column mapping.
        /// </summary>
        public decimal? SupplyPrice { get; set; }

        public decimal? SupplyWeight { get; set; }

        public decimal? SupplyCount { get; set; }
        /// <summary>
        /// These are the backing fields for PackagePrice and WeightPrice. ResetSalePriceAsString
        /// reads the prices through those properties, not these fields.
        /// </summary>
        private decimal? _packagePrice;
        
        private decimal? _weightPrice;
        /// <summary>
        /// A plain pass-through with no change notification, unlike most display properties here.
        /// </summary>
        [ByTable(Column = "cost_price")]
        public decimal? CostPrice
        {
            get
            {
                return _costPrice;
            }

            set
            {
                _costPrice = value;
            }
        }
        private decimal? _costPrice;
        private int? _saleMode;
        /// <summary>
        /// Code 1 sells by weight and 2 by package. Any other value, including null, clears the
        /// mode label.
        /// </summary>
        [ByTable(Column = "sale_mode")]
        public int? SaleMode
        {
            get
            {
                return _saleMode;
            }
            set
            {
                _saleMode = value;
                // The label is set before the price text is rebuilt, so both reflect the new mode.
                // For example, setting 2 with PackagePrice 12.5 gives the package label and price
                // text built from 12.5.
                if(_saleMode == 1)
                {
                    SaleModeAsString = "称重价";
                }else if (_saleMode == 2)
                {
                    SaleModeAsString = "按件价";
                }
                else
                {
                    SaleModeAsString = "";
                }
                // The price text depends on the mode, so it has to be rebuilt whenever the mode
                // changes.
                ResetSalePriceAsString();
                // IsSaleModeSelected is computed from SaleMode, so listeners are told to re-read
                // it. No notification named SaleMode is raised.
                OnPropertyChanged("IsSaleModeSelected");
            }
        }
        /// <summary>
        /// Starts at zero and backs SelectedCount.
        /// </summary>
        private decimal _selectedCount = 0;
        /// <summary>
        /// Any change rebuilds SalePriceAsString, although that text shows this price only when
        /// SaleMode is 2.
        /// </summary>
        [ByTable(Column = "package_price")]
        public decimal? PackagePrice
        {
            get
            {
                return _packagePrice;
            }
            set
            {
                _packagePrice = value;
                ResetSalePriceAsString();
            }
        }

        /// <summary>
        /// Any change rebuilds SalePriceAsString, although that text shows this price only when
        /// SaleMode is 1.
        /// </summary>
        [ByTable(Column = "weight_price")]
        public decimal? WeightPrice
        {
            get
            {
                return _weightPrice;
            }
            set
            {
                _weightPrice = value;
                ResetSalePriceAsString();
            }
        }
        [ByTable(Column = "inventory_count")]
        public decimal? InventoryCount
        {
            get
            {
                return _inventoryCount;
            }

            set
            {
                // Equal values return early, so assigning the same count raises no notification.
                // Lifted == on decimal? treats two nulls as equal.
                if (_inventoryCount == value) return;
                _inventoryCount = value;
                OnPropertyChanged("InventoryCount");
                // BeforeCount is notified alongside InventoryCount, and the weight setter does the
                // same.
                OnPropertyChanged("BeforeCount");
            }
        }

        private decimal? _inventoryCount;
        [ByTable(Column = "inventory_weight")]
        public decimal? InventoryWeight
        {
            get
            {
                return _inventoryWeight;
            }

            set
            {
                // Same early return as InventoryCount, so null to null or 5 to 5 notifies nothing.
                if (_inventoryWeight == value) return;
                _inventoryWeight = value;
                OnPropertyChanged("InventoryWeight");
                OnPropertyChanged("BeforeCount");
            }
        }
        private decimal? _inventoryWeight;

        /// <summary>
        /// JsonIgnore keeps this selection count out of JSON output.
        /// </summary>
        [JsonIgnore]
        public decimal SelectedCount
        {
            get
            {
                return _selectedCount;
            }
            set
            {
                // An unchanged value skips the notification.
                if (_selectedCount == value) return;
                _selectedCount = value;
                OnPropertyChanged("SelectedCount");
            }
        }
        private decimal _selectedWeight = 0;
        [JsonIgnore]
        public decimal SelectedWeight
        {
            get
            {
                return _selectedWeight;
            }
            set
            {
                // Unlike SelectedCount, there is no equality check, so every assignment notifies,
                // even with an unchanged value.
                _selectedWeight = value;
                OnPropertyChanged("SelectedWeight");
            }
        }
        /// <summary>
        /// The sale totals below and the supply money fields have no column mapping.
        /// </summary>
        public decimal? SaleCount { get; set; }

        public decimal? SaleWeight { get; set; }

        public decimal? SaleMoney { get; set; }

        public decimal? SaleRealMoney { get; set; }

        public decimal? SaleOrderCount { get; set; }

        public byte? DidData { get; set; }
        [ByTable(Column = "product_code", IgnoreAdd = true, IgnoreUpdate = true)]
        public string ProductCode { get; set; }
        /// <summary>
        /// Backs ProductName, which CopyFromProductTemplate, CopyFrom and Like all read or write.
        /// </summary>
        private string _productName;
        [ByTable(Column = "product_name", IgnoreAdd = true, IgnoreUpdate = true)]
        public string ProductName
        {
            get
            {
                return _productName;
            }
            set
            {
                _productName = value;
                OnPropertyChanged("ProductName");
            }
        }

        /// <summary>
        /// Pinyin is matched together with ProductName by Like.
        /// </summary>
        private string _pinyin;
        [ByTable(Column = "pinyin", IgnoreAdd = true, IgnoreUpdate = true)]
        public string Pinyin
        {
            get
            {
                return _pinyin;
            }
            set
            {
                _pinyin = value;
                OnPropertyChanged("Pinyin");
            }
        }

        /// <summary>
        /// Set from a template or another product. CopyFromProductTemplate treats the id "0" as no
        /// package.
        /// </summary>
        [JsonIgnore]
        [ByTable(Column = "product_package_id", IgnoreAdd = true, IgnoreUpdate = true)]
        public string ProductPackageId { get; set; }

        private string _productPackageName;
        [ByTable(Column = "product_package_name", IgnoreAdd = true, IgnoreUpdate = true)]
        public string ProductPackageName
        {
            get
            {
                return _productPackageName;
            }
            set
            {
                _productPackageName = value;
                OnPropertyChanged("ProductPackageName");
            }
        }

        /// <summary>
        /// Cache for Unit. Null means the unit has not been resolved yet.
        /// </summary>
        private string _unit = null;

        [ByTable(Column = "product_spec", IgnoreAdd = true, IgnoreUpdate = true)]
        public string ProductSpec { get; set; }

        [JsonIgnore]
        [ByTable(Column = "produce_address", IgnoreAdd = true, IgnoreUpdate = true)]
        public string ProduceAddress
        {
            get
            {
                return _produceAddress;
            }
            set
            {
                _produceAddress = value;
                OnPropertyChanged("ProduceAddress");
            }
        }

        private string _produceAddress;
        private string _imageName;
        
        [ByTable(Column = "image_name", IgnoreAdd = true, IgnoreUpdate = true)]
        [JsonIgnore]
        public string ImageName
        {
            get
            {
                return _imageName;
            }
            set
            {
                _imageName = value;
                OnPropertyChanged("ImageName");
            }
        }
        public decimal? SupplyMoney { get; set; }
        public decimal? SupplyRealMoney { get; set; }

        [ByTable(Column = "enable_basket")]
        public int? EnableBasket { get; set; }
        [ByTable(Column = "basket_price")]
        public decimal? BasketPrice { get; set; }
        [ByTable(Column = "enable_peel")]
        public int? EnablePeel { get; set; }
        [ByTable(Column = "unit_peel_weight")]
        public decimal? UnitPeelWeight { get; set; }
        [ByTable(Column = "enable_extra")]
        public int? EnableExtra { get; set; }
        [ByTable(Column = "extra_price")]
        public decimal? ExtraPrice { get; set; }

        /// <summary>
        /// Within this class only ResetSalePriceAsString writes this text. An empty value means
        /// there is no price to show.
        /// </summary>
        private string _salePriceAsString;
        [IgnoreCopy]
        public String SalePriceAsString
        {
            get
            {
                return _salePriceAsString;
            }
            set
            {
                _salePriceAsString = value;
                OnPropertyChanged("SalePriceAsString");
                // IsPriceSettled is derived from this text, so it is notified here too.
                OnPropertyChanged("IsPriceSettled");
            }
        }
        /// <summary>
        /// Returns false for a null or 0 SaleMode and true for any other value, including codes
        /// other than 1 and 2.
        /// </summary>
        [IgnoreCopy]
        public bool IsSaleModeSelected
        {
            get
            {
                if(SaleMode.GetValueOrDefault() == 0)
                {
                    return false;
                }
                return true;
            }
        }

        private string _saleModeAsString;
        [JsonIgnore]
        public string SaleModeAsString
        {
            get
            {
                return _saleModeAsString;
            }
            set
            {
                _saleModeAsString = value;
                OnPropertyChanged("SaleModeAsString");
            }
        }

        private string _supplyCarNo;
        [ByTable(Column = "car_no", IgnoreAdd = true, IgnoreUpdate = true)]
        public string SupplyCarNo
        {
            get
            {
                return _supplyCarNo;
            }
            set
            {
                _supplyCarNo = value;
                OnPropertyChanged("SupplyCarNo");
            }
        }

        [ByTable(Column ="car_mode", IgnoreAdd = true, IgnoreUpdate = true)]
        public int? SupplyCarMode { get; set; }

        public long Index { get; set; }

        /// <summary>
        /// Picks the price by SaleMode: 1 uses WeightPrice, 2 uses PackagePrice, and anything else
        /// clears the text. A null or zero price also gives empty text, which makes IsPriceSettled
        /// false. For example, SaleMode 1 with WeightPrice 8 gives "￥" followed by 8 rounded to two
        /// decimals through MathCalculateUtil.
        /// </summary>
        public void ResetSalePriceAsString()
        {
            if(SaleMode == 1)
            {
                if(WeightPrice.GetValueOrDefault() == 0)
                {
                    SalePriceAsString = string.Empty;
                } else SalePriceAsString = "￥" + MathCalculateUtil.RoundAsStringWithDecimalExactly(WeightPrice.GetValueOrDefault(), 2);
            }else if(SaleMode == 2)
            {
                if (PackagePrice.GetValueOrDefault() == 0)
                {
                    SalePriceAsString = string.Empty;
                }
                else SalePriceAsString = "￥" + MathCalculateUtil.RoundAsStringWithDecimalExactly(PackagePrice.GetValueOrDefault(), 2);
            }
            else
            {
                SalePriceAsString = string.Empty;
            }
        }

        /// <summary>
        /// A nullable selection flag kept out of JSON. Every assignment notifies.
        /// </summary>
        private bool? _selected;
        [JsonIgnore]
        public bool? Selected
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
       
        /// <summary>
        /// The setter raises no change notification.
        /// </summary>
        private string _supplierName;
        [ByTable(Column="supplier_name", IgnoreAdd =true, IgnoreUpdate =true)]
        [JsonIgnore]
        public string SupplierName
        {
            get
            {
                return _supplierName;
            }
            set
            {
                _supplierName = value;
            }
        }

        private int? _supplierRole;
        [JsonIgnore]
        [ByTable(Column = "supplier_role", IgnoreAdd = true, IgnoreUpdate = true)]
        public int? SupplierRole
        {
            get
            {
                return _supplierRole;
            }
            set
            {
                _supplierRole = value;
            }
        }

        /// <summary>
        /// True when SupplierRole equals SupplierRoleEnum.Hz.Code. A null role is compared as 0.
        /// </summary>
        public bool IsHz
        {
            get
            {
                if(SupplierRole.GetValueOrDefault() == SupplierRoleEnum.Hz.Code)
                {
                    return true;
                }
                return false;
            }
        }
        /// <summary>
        /// A price counts as settled when SalePriceAsString is non-blank, meaning the current sale
        /// mode has a nonzero price.
        /// </summary>
        public bool IsPriceSettled
        {
            get
            {
                return !string.IsNullOrWhiteSpace(SalePriceAsString);
            }
        }

        /// <summary>
        /// Typed bool? but never null, because comparing a null SupplyMode with 2 yields false.
        /// </summary>
        [IgnoreCopy]
        public bool? IsSupplyByPackage
        {
            get
            {
                return SupplyMode == 2;
            }
        }

        /// <summary>
        /// True only for supply mode 1. A null mode gives false.
        /// </summary>
        [IgnoreCopy]
        public bool? IsSupplyByWeight
        {
            get
            {
                return SupplyMode == 1;
            }
        }
        /// <summary>
        /// True only for sale mode 2. A null mode gives false.
        /// </summary>
        [IgnoreCopy]
        public bool? IsSaleByPackage
        {
            get
            {
                return SaleMode == 2;
            }
        }
        /// <summary>
        /// True only for sale mode 1, the same mode that makes ResetSalePriceAsString use
        /// WeightPrice.
        /// </summary>
        [IgnoreCopy]
        public bool? IsSaleByWeight
        {
            get
            {
                return SaleMode == 1;
            }
        }

        /// <summary>
        /// Merges display fields from a template and keeps existing values when the template field
        /// is blank or null. It assigns only when the value differs, which avoids redundant
        /// notifications. productTemplate must not be null, since its members are read directly.
        /// </summary>
        public void CopyFromProductTemplate(ProductTemplate productTemplate)
        {
            if (!string.IsNullOrWhiteSpace(productTemplate.ProductName) && ProductName != productTemplate.ProductName)
            {
                ProductName = productTemplate.ProductName;
            }

            if (!string.IsNullOrWhiteSpace(productTemplate.Pinyin) && Pinyin != productTemplate.Pinyin)
            {
                Pinyin = productTemplate.Pinyin;
            }

            // The package id "0" clears the package name without a lookup. Any other id is looked
            // up through ProductService.SelectProductPackageById. If no package is found, the id
            // has still changed but the previous name is kept.
            if (!string.IsNullOrWhiteSpace(productTemplate.ProductPackageId) && ProductPackageId != productTemplate.ProductPackageId)
            {
                ProductPackageId = productTemplate.ProductPackageId;
                if (productTemplate.ProductPackageId == "0")
                {
                    ProductPackageName = string.Empty;
                }
                else
                {
                    ProductPackage productPackage = ProductService.SelectProductPackageById(productTemplate.ProductPackageId);
                    if (productPackage != null)
                    {
                        ProductPackageName = productPackage.ProductPackageName;
                    }
                }
            }

            // Address, spec and image accept an empty string from the template, while name, pinyin
            // and package id require non-blank text.
            if(productTemplate.ProduceAddress != null && ProduceAddress != productTemplate.ProduceAddress)
            {
                ProduceAddress = productTemplate.ProduceAddress;
            }

            if (productTemplate.ProductSpec != null && ProductSpec != productTemplate.ProductSpec)
            {
                ProductSpec = productTemplate.ProductSpec;
            }

            if (productTemplate.ImageName != null && ImageName != productTemplate.ImageName)
            {
                ImageName = productTemplate.ImageName;
            }
        }

        /// <summary>
        /// Resolved once and cached. SupplyMode 2 gives the piece label and 1 gives the unit from
        /// TenantConfig.GetProductWeightUnit. Any other mode leaves the cache null, so it is
        /// recomputed on every read. Once the cache is set, a later change to SupplyMode does not
        /// alter it.
        /// </summary>
        public string Unit
        {
            get
            {
                if(_unit != null)
                {
                    return _unit;
                }
                if(SupplyMode == 2)
                {
                    _unit = "件";
                }else if(SupplyMode == 1)
                {
                    _unit = TenantConfig.GetProductWeightUnit();
                }
                return _unit;
            }
        }

        /// <summary>
        /// Copies each listed field from newProduct when it is non-null and leaves the rest
        /// untouched. Id, supplier, supply-batch, sale-total and selection fields are not copied.
        /// Assignments go through the setters, so price and mode changes rebuild SalePriceAsString
        /// and the notifying setters fire.
        /// </summary>
        public void CopyFrom(Product newProduct)
        {
            if (newProduct.ProductName != null)
            {
                ProductName = newProduct.ProductName;
            }
            if (newProduct.ImageName != null)
            {
                ImageName = newProduct.ImageName;
            }
            if (newProduct.ProduceAddress != null)
            {
                ProduceAddress = newProduct.ProduceAddress;
            }
            if (newProduct.InventoryCount != null)
            {
                InventoryCount = newProduct.InventoryCount;
            }
            if (newProduct.InventoryWeight != null)
            {
                InventoryWeight = newProduct.InventoryWeight;
            }
            if (newProduct.ProductTypeId != null)
            {
                ProductTypeId = newProduct.ProductTypeId;
            }

            if (newProduct.ProductPackageId != null)
            {
                ProductPackageId = newProduct.ProductPackageId;
            }
            if (newProduct.EnableFlag != null)
            {
                EnableFlag = newProduct.EnableFlag;
            }
            if (newProduct.PackagePrice != null)
            {
                PackagePrice = newProduct.PackagePrice;
            }
            if (newProduct.WeightPrice != null)
            {
                WeightPrice = newProduct.WeightPrice;
            }

            if (newProduct.ProductSpec != null)
            {
                ProductSpec = newProduct.ProductSpec;
            }
            // SaleMode is assigned through its setter, so the mode label and price text are
            // rebuilt from whatever prices are current after the copies above.
            if (newProduct.SaleMode != null)
            {
                SaleMode = newProduct.SaleMode;
            }

            if (newProduct.EnableBasket != null)
            {
                EnableBasket = newProduct.EnableBasket;
            }
            if (newProduct.EnablePeel != null)
            {
                EnablePeel = newProduct.EnablePeel;
            }

            if (newProduct.UnitPeelWeight != null)
            {
                UnitPeelWeight = newProduct.UnitPeelWeight;
            }

            if (newProduct.BasketPrice != null)
            {
                BasketPrice = newProduct.BasketPrice;
            }

            if (newProduct.EnableExtra != null)
            {
                EnableExtra = newProduct.EnableExtra;
            }

            if (newProduct.ExtraPrice != null)
            {
                ExtraPrice = newProduct.ExtraPrice;
            }
            if (newProduct.PackageWeight != null)
            {
                PackageWeight = newProduct.PackageWeight;
            }
            if (newProduct.EnableFlag != null)
            {
                EnableFlag = newProduct.EnableFlag;
            }
            if (newProduct.CostPrice != null)
            {
                CostPrice = newProduct.CostPrice;
            }
        }

        /// <summary>
        /// An Index of -1 gives empty text. Otherwise the number is followed by a dot, so Index 3
        /// gives "3.".
        /// </summary>
        public string IndexAsString
        {
            get
            {
                return Index == -1 ? "" : Index + ".";
            }
        }

        /// <summary>
        /// A blank batch code gives empty text. Otherwise the code is returned after a batch label
        /// prefix.
        /// </summary>
        public string SupplyBatchCodeWithTitle
        {
            get
            {
                return string.IsNullOrWhiteSpace(SupplyBatchCode)?"":"批次:"+ SupplyBatchCode;
            }
        }

        /// <summary>
        /// A blank car number gives empty text. Otherwise CarNoOrCustom formats it, which returns
        /// null for car modes other than 1 and 2.
        /// </summary>
        public string SupplyCarNoWithTitle
        {
            get
            {
                return string.IsNullOrWhiteSpace(SupplyCarNo) ? "" : CarNoOrCustom;
            }
        }

        /// <summary>
        /// Mode 1 prefixes the number with the car-number label and mode 2 with the custom label.
        /// Any other mode, including null, returns null.
        /// </summary>
        public string CarNoOrCustom
        {
            get
            {
                if(SupplyCarMode == 1)
                {
                    return "车号:" + SupplyCarNo;
                }else if(SupplyCarMode == 2)
                {
                    return "自定义:" + SupplyCarNo;
                }
                return null;
            }
        }

        /// <summary>
        /// True only when the supply batch state is 3.
        /// </summary>
        public bool IsHs
        {
            get
            {
                return SupplyBatchState == 3;
            }
        }

        /// <summary>
        /// True for batch state 0 or 9. A null state gives false.
        /// </summary>
        public bool IsDel
        {
            get
            {
                return SupplyBatchState != null && (SupplyBatchState == 0 || SupplyBatchState == 9);
            }
        }

        /// <summary>
        /// Read as a column like the other IgnoreAdd and IgnoreUpdate fields.
        /// </summary>
        [ByTable(Column = "hidden_product_count", IgnoreAdd = true, IgnoreUpdate = true)]
        public decimal? HideProductCount { get; set; }

        /// <summary>
        /// Has no column mapping.
        /// </summary>
        public int? MqttOptType { get; set; }

        /// <summary>
        /// A blank key matches every product. Otherwise Like does a case-insensitive substring
        /// match on name or pinyin, skipping null fields. For example, the key "AB" matches the
        /// name "cabbage".
        /// </summary>
        public bool Like(string key)
        {
            if (string.IsNullOrWhiteSpace(key))
                return true;
            if ((ProductName != null && ProductName.ToLower().Contains(key.ToLower())) || (Pinyin != null && Pinyin.ToLower().Contains(key.ToLower())))
                return true;

            return false;
        }
        
    }
}
