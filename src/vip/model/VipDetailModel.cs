/*
 * Extends Vip with an edit-mode switch for a detail view: setting ReadOnly also sets the button
 * caption and the text box background. A view bound to all three therefore changes them together.
 */
using System.Windows.Media;

namespace ValriRa.vip.model
{
    public class VipDetailModel:Vip
    {

        /// <summary>
        /// The initial true matches the initial caption and transparent brush below, so change all
        /// three together.
        /// </summary>
        private bool _readOnly = true;
        public bool ReadOnly {
            get => _readOnly;
            set
            {
                _readOnly = value;
                // The caption and brush are set before ReadOnly's own notification, so listeners
                // see consistent values.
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

        private string _editButtonText = "编辑";

        public string EditButtonText
        {
            get => _editButtonText;
            set {
                _editButtonText = value;
                OnPropertyChanged("EditButtonText");
            }
        }

        private Brush _textBoxBg = Brushes.Transparent;
        public Brush TextBoxBg
        {
            get => _textBoxBg;
            set
            {
                _textBoxBg = value;
                OnPropertyChanged("TextBoxBg");
            }
        }

        
    }
}
