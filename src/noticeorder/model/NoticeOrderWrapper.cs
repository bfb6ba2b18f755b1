/*
 * View model used as the data context of the notice order window. The window copies one order's
 * header fields into it, and WPF bindings pick up each change through PropertyChanged. Every
 * property with an explicit setter raises the event under its own name, supplied by
 * CallerMemberName.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using ValriRa.Properties;

namespace ValriRa.noticeorder.model
{
   public  class NoticeOrderWrapper : INotifyPropertyChanged
   {
      private long _orderCount;
        private string _createdTimeAsString;
        private string _vipInfo;
        private string _orderCode;
        private string _description;

        public string Address
        {
            get
            {
                return _address;
            }

            set
            {
                _address = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Auto-property without notification, so a value set after bindings have read it isn't
        /// pushed to the UI.
        /// </summary>
        public string SupplierInfo { get; set; }

        public string OrderCode
      {
         get { return _orderCode; }
         set
         {
            _orderCode = value;
            OnPropertyChanged();
         }
        }

      public string CreatedTimeAsString
      {
         get { return _createdTimeAsString; }
         set
         {
            _createdTimeAsString = value;
            OnPropertyChanged();
         }
      }

      public long OrderCount
      {
         get { return _orderCount; }
         set
         {
            _orderCount = value;
            OnPropertyChanged();
         }
        }
        private string _address;

      public string VipInfo
      {
         get { return _vipInfo; }
         set
         {
            _vipInfo = value;
            OnPropertyChanged();
         }
      }
      public string Description
        {
         get { return _description; }
         set
         {
            _description = value;
            OnPropertyChanged();
         }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // The null-conditional call skips raising the event when nothing has subscribed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

      /// <summary>
      /// Like SupplierInfo, this raises no change notification.
      /// </summary>
      public string StateAsString { get; set; }
   }
}
