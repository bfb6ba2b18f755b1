/*
 * Holds account and company contact details as bindable strings for a settings view. Every setter
 * stores the value and then raises PropertyChanged with the property's own name, which
 * CallerMemberName fills in, so bound controls refresh. SoftwareVersion is a fixed value and
 * raises nothing.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using ValriRa.common.model;
using ValriRa.Properties;

namespace ValriRa.settings.model
{
    public class SettingsModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing field for Ip. Unlike the other fields it has no underscore prefix, but it
        /// follows the same store-then-notify pattern.
        /// </summary>
        private string ip;

        public string Ip
        {
            get => ip;
            set
            {
                // The setter does no equality check, so assigning the same string again still
                // raises PropertyChanged.
                ip = value;
                OnPropertyChanged();
            }
        }

        private string _username;
        public string Username
        {
            get => _username;
            set
            {
                _username = value;
                OnPropertyChanged();
            }
        }

        private string _companyName;

        public string CompanyName
        {
            get => _companyName;
            set
            {
                _companyName = value;
                OnPropertyChanged();
            }
        }

        private string _companyTelphone;

        public string CompanyTelphone
        {
            get => _companyTelphone;
            set
            {
                _companyTelphone = value;
                OnPropertyChanged();
            }
        }

        private string _companyQq;

        public string CompanyQq
        {
            get => _companyQq;
            set
            {
                _companyQq = value;
                OnPropertyChanged();
            }
        }

        private string _companyWechat;

        public string CompanyWechat
        {
            get => _companyWechat;
            set
            {
                _companyWechat = value;
                OnPropertyChanged();
            }
        }

        private string _companyEmail;

        public string CompanyEmail
        {
            get => _companyEmail;
            set
            {
                _companyEmail = value;
                OnPropertyChanged();
            }
        }

        private string _companyAddress;

        public string CompanyAddress
        {
            get => _companyAddress;
            set
            {
                _companyAddress = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Has no backing field and returns a constant, so it never changes and needs no change
        /// notification.
        /// </summary>
        public string SoftwareVersion => "1.0.0";

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // The null-conditional call skips raising when no handler is attached. propertyName is
            // the calling setter's name; for example, assigning CompanyEmail raises with
            // "CompanyEmail".
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
