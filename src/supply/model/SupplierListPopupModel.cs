/*
 * Extends the supplier list model with title, search hint, column header and footer labels for a
 * selection popup. The constructor picks one of two label sets from a role code and assigns them
 * through the property setters, so each assignment raises a change notification. The labels stay
 * publicly settable afterwards.
 */
namespace ValriRa.supply.model {
    public class SupplierListPopupModel:SupplierListModel {
        private string _supplierNameTitle;
        private string _supplierNameSearch;
        private string _supplierCodeHead;
        private string _supplierNameHead;
        private string _accountBalanceHead;
        private string _supplierNameFoot;

        /// <summary>
        /// Only a code equal to SupplierRoleEnum.Hz.Code selects the "货主" labels; any other value,
        /// including an unknown code, falls through to the "供商" set. For example, passing Hz.Code
        /// gives title "选择货主" and balance header "应结货款", while any other code gives "选择供商" and
        /// "应付欠款".
        /// </summary>
        public SupplierListPopupModel(int sjTypeCode) {
            if (SupplierRoleEnum.Hz.Code == sjTypeCode) {
                SupplierNameTitle = "选择货主";
                SupplierNameSearch = "货主名称 编号 拼音 手机号";
                SupplierCodeHead = "货主编号";
                SupplierNameHead = "货主名称";
                AccountBalanceHead = "应结货款";
                SupplierNameFoot = "货主:";
            } else {
                SupplierNameTitle = "选择供商";
                SupplierNameSearch = "供商名称 编号 拼音 手机号";
                SupplierCodeHead = "供商编号";
                SupplierNameHead = "供商名称";
                AccountBalanceHead = "应付欠款";
                SupplierNameFoot = "供商:";
            }
        }

        public string SupplierNameTitle {
            get { return _supplierNameTitle; }
            set {
                _supplierNameTitle = value;
                OnPropertyChanged("SupplierNameTitle");
            }
        }

        public string SupplierNameSearch {
            get { return _supplierNameSearch; }
            set {
                _supplierNameSearch = value;
                OnPropertyChanged("SupplierNameSearch");
            }
        }

        public string SupplierCodeHead {
            get { return _supplierCodeHead; }
            set {
                _supplierCodeHead = value;
                OnPropertyChanged("SupplierCodeHead");
            }
        }

        public string SupplierNameHead {
            get { return _supplierNameHead; }
            set {
                _supplierNameHead = value;
                OnPropertyChanged("SupplierNameHead");
            }
        }

        public string AccountBalanceHead {
            get { return _accountBalanceHead; }
            set {
                _accountBalanceHead = value;
                OnPropertyChanged("AccountBalanceHead");
            }
        }

        /// <summary>
        /// Footer text; both constructor branches end it with a full-width colon.
        /// </summary>
        public string SupplierNameFoot {
            get { return _supplierNameFoot; }
            set {
                _supplierNameFoot = value;
                OnPropertyChanged("SupplierNameFoot");
            }
        }
    }
}
