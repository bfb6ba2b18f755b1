/*
 * Supplier detail state for a view that switches between viewing and editing: the ReadOnly flag
 * drives the edit button label and the text box background, and each setter notifies bound
 * controls through the inherited OnPropertyChanged.
 */
using System.Windows.Media;

namespace ValriRa.supply.model {
    public class SupplierDetailModel:Supplier {
        public string EditButtonText {
            get { return _editButtonText; }
            set {
                _editButtonText = value;
                OnPropertyChanged("EditButtonText");
            }
        }

        /// <summary>
        /// Setting false enters edit mode with label "取消" and a white background; setting true
        /// restores "编辑" and a transparent background. The two derived properties raise their
        /// notifications before ReadOnly raises its own.
        /// </summary>
        public bool ReadOnly {
            get { return _readOnly; }
            set {
                _readOnly = value;
                if (!value)
                {
                    EditButtonText = "取消";
                    TextBoxBg = Brushes.White;
                }
                else
                {
                    EditButtonText = "编辑";
                    TextBoxBg = Brushes.Transparent;
                    
                }
                OnPropertyChanged("ReadOnly");
            }
        }

        public Brush TextBoxBg {
            get { return _textBoxBg; }
            set {
                _textBoxBg = value;
                OnPropertyChanged("TextBoxBg");
            }
        }

        /// <summary>
        /// These initial values match the ReadOnly true branch, so a new instance starts consistent
        /// without the setter running.
        /// </summary>
        private bool _readOnly = true;
        private string _editButtonText = "编辑";
        private Brush _textBoxBg = Brushes.Transparent;
    }
}
