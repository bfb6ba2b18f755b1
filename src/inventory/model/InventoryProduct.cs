/*
 * Extends Product with a stock-taking reading. BeforeCount picks the stored value by SupplyMode,
 * and setting AfterCount caches formatted text only when it differs from that value. ShowIcon and
 * AfterCountAsString depend on that cached text.
 */
using System;
using ValriRa.common.utils;
using ValriRa.product.model;

namespace ValriRa.inventory.model {
    public class InventoryProduct: Product {
        public bool ShowIcon {
            get {
                if (string.IsNullOrWhiteSpace(AfterCountInWidget))
                    return false;
                else
                    return true;
            }
        }

        public decimal? BeforeCount {
            get {
                // Mode 2 compares against InventoryCount and mode 1 against InventoryWeight; any
                // other mode yields 0.
                if (SupplyMode == 2) {
                    return InventoryCount;
                }
                else if (SupplyMode == 1) {
                    return InventoryWeight;
                }
                else return 0;
            }
        }
        private decimal? _afterCount;
        public decimal? AfterCount {
            get {
                return _afterCount;
            }
            set {
                _afterCount = value;
                // Nulls count as 0, so an equal reading such as 5 against 5 clears the text and
                // hides the icon.
                if(_afterCount.GetValueOrDefault() != BeforeCount.GetValueOrDefault()) {
                    AfterCountInWidget = MathCalculateUtil.ToString(_afterCount, "0.####");
                }
                else
                {
                    AfterCountInWidget = "";
                }
                // These are raised after the field and the text are updated, so listeners read the
                // new values.
                OnPropertyChanged("AfterCountAsString");
                OnPropertyChanged("SubValueAsString");
                OnPropertyChanged("ShowIcon");
                OnPropertyChanged("AfterCount");
            }
        }

        public string AfterCountInWidget { get; set; }

        public string AfterCountAsString {
            get {
                return "盘点:" + (string.IsNullOrWhiteSpace(AfterCountInWidget) ? "" : Convert.ToString(AfterCount));
            }
        }
        public string SubValueAsString {
            get {
                return MathCalculateUtil.RoundAsString(AfterCount.GetValueOrDefault() - BeforeCount.GetValueOrDefault(), 1);
            }
        }


    }
}
