/*
 * Drives the account registration form: each field is checked when it loses focus, and the result
 * is written as tip text and a brush into a bound RegisterModel. The tip string also serves as the
 * field's validity state, because a field counts as valid only while its tip equals "OK". The
 * username and the mobile number are sent to the server for an existence check, and the phone
 * captcha request starts a resend countdown. The registration post carries the captcha id that the
 * captcha request returned. The referrer list loads lazily from a URL resolved through config.xml
 * and a platform endpoint.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Xml.Linq;
using ValriRa.app;
using ValriRa.common;
using ValriRa.common.utils;
using ValriRa.confirm.window;
using ValriRa.result;
using ValriRa.Properties;
using ValriRa.system.model;
using ValriRa.tenant.model;

namespace ValriRa.login.window
{
    public partial class RegisterWindow : Window
    {
        /// <summary>
        /// Each constructor call assigns this to the newest window. The code shown here never
        /// resets it.
        /// </summary>
        public static RegisterWindow Current { get; private set; }
        /// <summary>
        /// Bound to MainPanel in the constructor. Every setter raises a change notification, so
        /// assigning a tip or brush updates the form at once.
        /// </summary>
        private readonly RegisterModel _registerModel = new RegisterModel();
        /// <summary>
        /// Stays null until a captcha request succeeds, and is overwritten by each later request.
        /// DoRegister sends it alongside the typed code.
        /// </summary>
        private string _captchaId;
        /// <summary>
        /// Replaced on each successful captcha request and stopped in GoBack. After the countdown
        /// ends, it keeps pointing at the stopped timer.
        /// </summary>
        private DispatcherTimer _timer;

        /// <summary>
        /// Each setter stores its value and then raises PropertyChanged with its own name, supplied
        /// through CallerMemberName. The event is raised even when the new value equals the old
        /// one.
        /// </summary>
        private class RegisterModel : INotifyPropertyChanged
        {
            /// <summary>
            /// Each field starts with a hint tip in DarkGray. Validation replaces it with an error
            /// text in Red or with "OK" in Green. IsTenantInfoOk tests only for the exact text
            /// "OK", so an untouched field counts as invalid.
            /// </summary>
            private string _usernameTip = "以字母开头+数字，6-20个字符";
            private Brush _usernameBrush = Brushes.DarkGray;
            /// <summary>
            /// These source flags say how the user learned of the software. RegisterButton_OnClick
            /// requires at least one to be set, and DoRegister turns them into Rt.
            /// </summary>
            private bool _fromNetwork;
            private bool _fromFriend;
            private bool _fromReferrer;
            private string _passwordTip = "6-20个字符，使用字母数字组成";
            private Brush _passwordBrush = Brushes.DarkGray;
            private string _confirmPasswordTip = "再次输入密码";
            private Brush _confirmPasswordBrush = Brushes.DarkGray;
            private string _mobilePhoneTip = "输入有效手机号码";
            private Brush _mobilePhoneBrush = Brushes.DarkGray;
            private string _validationCodeTip = "填写收到的验证码";
            private Brush _validationCodeBrush = Brushes.DarkGray;
            public event PropertyChangedEventHandler PropertyChanged;

            public bool FromNetwork
            {
                get => _fromNetwork;
                set
                {
                    _fromNetwork = value;
                    OnPropertyChanged();
                }
            }

            public bool FromFriend
            {
                get => _fromFriend;
                set
                {
                    _fromFriend = value;
                    OnPropertyChanged();
                }
            }

            public bool FromReferrer
            {
                get => _fromReferrer;
                set
                {
                    _fromReferrer = value;
                    OnPropertyChanged();
                }
            }

            public string UsernameTip
            {
                get => _usernameTip;
                set
                {
                    _usernameTip = value;
                    OnPropertyChanged();
                }
            }

            public Brush UsernameBrush
            {
                get => _usernameBrush;
                set
                {
                    _usernameBrush = value;
                    OnPropertyChanged();
                }
            }

            public string PasswordTip
            {
                get => _passwordTip;
                set
                {
                    _passwordTip = value;
                    OnPropertyChanged();
                }
            }

            public Brush PasswordBrush
            {
                get => _passwordBrush;
                set
                {
                    _passwordBrush = value;
                    OnPropertyChanged();
                }
            }
            public string ConfirmPasswordTip
            {
                get => _confirmPasswordTip;
                set
                {
                    _confirmPasswordTip = value;
                    OnPropertyChanged();
                }
            }

            public Brush ConfirmPasswordBrush
            {
                get => _confirmPasswordBrush;
                set
                {
                    _confirmPasswordBrush = value;
                    OnPropertyChanged();
                }
            }

            public string MobilePhoneTip
            {
                get => _mobilePhoneTip;
                set
                {
                    _mobilePhoneTip = value;
                    OnPropertyChanged();
                }
            }

            public Brush MobilePhoneBrush
            {
                get => _mobilePhoneBrush;
                set
                {
                    _mobilePhoneBrush = value;
                    OnPropertyChanged();
                }
            }

            public string ValidationCodeTip
            {
                get => _validationCodeTip;
                set
                {
                    _validationCodeTip = value;
                    OnPropertyChanged();
                }
            }

            public Brush ValidationCodeBrush
            {
                get => _validationCodeBrush;
                set
                {
                    _validationCodeBrush = value;
                    OnPropertyChanged();
                }
            }

            [NotifyPropertyChangedInvocator]
            protected virtual void OnPropertyChanged([CallerMemberName]string propertyName = null)
            {
                // The handler is copied to a local first, so a subscriber that detaches between
                // the null check and the call cannot cause a null invocation.
                PropertyChangedEventHandler handler = PropertyChanged;
                handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// The window takes the owner's size and position so that it appears in the owner's place.
        /// GoBack copies the position back the other way.
        /// </summary>
        public RegisterWindow(Window owner)
        {
            InitializeComponent();
            Current = this;
            Owner = owner;
            Width = owner.Width;
            Height = owner.Height;
            Left = owner.Left;
            Top = owner.Top;
            MainPanel.DataContext = _registerModel;
            BitmapImage bitmapImage = new BitmapImage();
            bitmapImage.BeginInit();
            bitmapImage.UriSource = new Uri("pack://application:,,,/Resources/background/1920/login.jpg");
            // The image is decoded at the window's size rather than at full resolution. The int
            // cast truncates, so a width of 1280.6 decodes at 1280 pixels.
            bitmapImage.DecodePixelWidth = (int) Width;
            bitmapImage.DecodePixelHeight = (int) Height;
            bitmapImage.EndInit();
            // 封印（冻结）后，Image可以在多个控件共享
            bitmapImage.Freeze();
            Background = new ImageBrush(bitmapImage);
            // Keyboard focus starts on the first field of the form.
            Username.Focus();
        }

        private void HeaderGrid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Lets the user move the window by dragging the header grid.
            DragMove();
        }

        /// <summary>
        /// Reshows the owner at this window's current position and stops any running countdown. It
        /// then detaches RegisterWindow_OnClosed before closing, so that handler's Environment.Exit
        /// does not run on this path. RegisterOkButton_OnClick calls it with null arguments, and
        /// none of them are read.
        /// </summary>
        private void GoBack(object sender, RoutedEventArgs e)
        {
            Owner.Activate();
            Owner.Top = Top;
            Owner.Left = Left;
            Owner.Show();
            if (_timer != null)
            {
                _timer.Stop();
                _timer = null;
            }
            Closed -= RegisterWindow_OnClosed;
            Close();
        }

        private void Username_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Marking the input as handled discards the typed characters, so only characters that
            // pass the check reach the box. TextBox_OnLostFocus still checks the length and format
            // of the full text.
            e.Handled = !InputCheck.NatureNumberAndLetterCheck(e.Text);
        }


        /// <summary>
        /// Called only after TextBox_OnLostFocus has passed every local check. Result code "1"
        /// marks the name as free (OK, green). Code register.000004 marks it as already taken
        /// (red). Any other code goes to HandleErrorMessage and leaves the tip as it was.
        /// </summary>
        private async void ValidateUsername()
        {
            // The username text is appended to the query string as typed.
            string url = "/platform/tenant/exist-account?username=" + Username.Text;
            Result<object> dataResult = ByHttpClient.Get<object>(url, null, false);
            if (dataResult.Code == "1")
            {
                _registerModel.UsernameTip = "OK";
                _registerModel.UsernameBrush = Brushes.Green;
            }
            else if (dataResult.Code == "register.000004")
            {
                _registerModel.UsernameTip = "用户名已存在";
                _registerModel.UsernameBrush = Brushes.Red;
            }
            else
            {
                ByHttpClient.HandleErrorMessage(dataResult, this, true);
            }
        }

        /// <summary>
        /// Works like ValidateUsername, but for the phone number. Here the taken-number code is
        /// register.000005, and only code "1" makes the phone tip "OK".
        /// </summary>
        private async void ValidateMobilePhone()
        {
            string url = "/platform/tenant/exist-phone?mobilePhone=" + MobilePhone.Text;
            Result<object> dataResult = ByHttpClient.Get<object>(url, null, false);
            if (dataResult.Code == "1")
            {
                _registerModel.MobilePhoneTip = "OK";
                _registerModel.MobilePhoneBrush = Brushes.Green;
            }
            else if (dataResult.Code == "register.000005")
            {
                _registerModel.MobilePhoneTip = "手机号已存在";
                _registerModel.MobilePhoneBrush = Brushes.Red;
            }
            else
            {
                ByHttpClient.HandleErrorMessage(dataResult, this, true);
            }
        }

        /// <summary>
        /// One handler serves three text boxes and tells them apart by reference. For the username,
        /// the checks run in order: empty, shorter than 6, longer than 20, format, and only then
        /// the server check. The first failure sets a red tip and stops.
        /// </summary>
        private void TextBox_OnLostFocus(object sender, RoutedEventArgs e)
        {
            TextBox textBox = (TextBox) sender;
            string username = textBox.Text;
            // The local named username holds the text of whichever box lost focus, including the
            // phone and code boxes.
            if (textBox == Username)
            {
                if (string.IsNullOrEmpty(username))
                {
                    _registerModel.UsernameTip = "账号不能为空";
                    _registerModel.UsernameBrush = Brushes.Red;
                    return;
                }

                // Example: "ab12" has length 4, so it stops here with the too-short tip. The
                // format check and the server call never run.
                if (username.Length < 6)
                {
                    _registerModel.UsernameTip = "不能少于6个字符";
                    _registerModel.UsernameBrush = Brushes.Red;
                    return;
                }

                if (username.Length > 20)
                {
                    _registerModel.UsernameTip = "不能多于20个字符";
                    _registerModel.UsernameBrush = Brushes.Red;
                    return;
                }

                // Only the server call in ValidateUsername can set the username tip to "OK". A
                // name that passes every local check keeps its previous tip until the response
                // arrives.
                if (!InputCheck.UserNameCheck(username))
                {
                    _registerModel.UsernameTip = "账号必须为字母开头+数字组合";
                    _registerModel.UsernameBrush = Brushes.Red;
                    return;
                }

                ValidateUsername();
            }
            else if (textBox == MobilePhone)
            {
                if (string.IsNullOrEmpty(username))
                {
                    _registerModel.MobilePhoneTip = "手机号不能为空";
                    _registerModel.MobilePhoneBrush = Brushes.Red;
                    return;
                }
                // As with the username, a well-formed number becomes "OK" only through
                // ValidateMobilePhone.
                if (!InputCheck.MobilePhoneCheck(username))
                {
                    _registerModel.MobilePhoneTip = "手机号格式不正确";
                    _registerModel.MobilePhoneBrush = Brushes.Red;
                    return;
                }
                ValidateMobilePhone();
            }
            else if (textBox == ValidationCode)
            {
                // The code is checked here for length alone, exactly 6 characters. Whether it
                // matches the sent captcha is decided by the server when DoRegister posts it.
                if (string.IsNullOrEmpty(username))
                {
                    _registerModel.ValidationCodeTip = "验证码不能为空";
                    _registerModel.ValidationCodeBrush = Brushes.Red;
                }
                else if (username.Length != 6)
                {
                    _registerModel.ValidationCodeTip = "请输入正确的验证码";
                    _registerModel.ValidationCodeBrush = Brushes.Red;
                }
                else
                {
                    _registerModel.ValidationCodeTip = "OK";
                    _registerModel.ValidationCodeBrush = Brushes.Green;
                }
            }
        }

        private void MobilePhone_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !InputCheck.NatureNumberCheck(e.Text);
        }

        /// <summary>
        /// Puts the caret after the existing text, so the user can continue editing where the field
        /// ends.
        /// </summary>
        private void SetTextFocus(TextBox textBox)
        {
            textBox.Focus();
            textBox.SelectionStart = textBox.Text.Length;
        }

        /// <summary>
        /// The password-box counterpart used by IsTenantInfoOk. It only sets focus.
        /// </summary>
        private void SetPasswordFocus(PasswordBox passwordBox)
        {
            passwordBox.Focus();
        }

        /// <summary>
        /// For the password box: empty or shorter than 6 is red, anything else is "OK". There is no
        /// upper length or character check here.
        /// </summary>
        private void PasswordBox_OnLostFocus(object sender, RoutedEventArgs e)
        {
            PasswordBox passwordBox = (PasswordBox) sender;
            string password = passwordBox.Password;
            if (passwordBox == Password)
            {
                if (string.IsNullOrEmpty(password))
                {
                    _registerModel.PasswordTip = "密码不能为空";
                    _registerModel.PasswordBrush = Brushes.Red;
                }
                else if (password.Length < 6)
                {
                    _registerModel.PasswordTip = "不能少于6个字符";
                    _registerModel.PasswordBrush = Brushes.Red;
                }
                else
                {
                    _registerModel.PasswordTip = "OK";
                    _registerModel.PasswordBrush = Brushes.Green;
                }

                // The confirmation is re-evaluated only if it already holds text. Example: if the
                // confirmation is "abc123" and the password is changed to "abc124", the
                // confirmation tip turns red even though that box was never touched.
                var confirmPwd = ConfirmPassword.Password;
                if (!string.IsNullOrEmpty(confirmPwd))
                {
                    if (password != confirmPwd)
                    {
                        _registerModel.ConfirmPasswordTip = "密码和确认密码不一致";
                        _registerModel.ConfirmPasswordBrush = Brushes.Red;
                    }
                    else
                    {
                        _registerModel.ConfirmPasswordTip = "OK";
                        _registerModel.ConfirmPasswordBrush = Brushes.Green;
                    }
                }
            }
            else if (passwordBox == ConfirmPassword)
            {
                // For the confirmation box, the checks run in order: empty, shorter than 6, then
                // mismatch with the password box. It is "OK" only when every check passes.
                var pwd = Password.Password;
                if (string.IsNullOrEmpty(password))
                {
                    _registerModel.ConfirmPasswordTip = "确认密码不能为空";
                    _registerModel.ConfirmPasswordBrush = Brushes.Red;
                }
                else if (password.Length < 6)
                {
                    _registerModel.ConfirmPasswordTip = "不能少于6个字符";
                    _registerModel.ConfirmPasswordBrush = Brushes.Red;
                }
                else if (pwd != password)
                {
                    _registerModel.ConfirmPasswordTip = "密码和确认密码不一致";
                    _registerModel.ConfirmPasswordBrush = Brushes.Red;
                }
                else
                {
                    _registerModel.ConfirmPasswordTip = "OK";
                    _registerModel.ConfirmPasswordBrush = Brushes.Green;
                }
            }
        }
        
        /// <summary>
        /// Checks the four account tips in form order and focuses the first one that is not "OK",
        /// then returns false. Because it reads only the tips, it reflects each field as of its
        /// last lost-focus check. The validation code tip is not included here.
        /// </summary>
        private bool IsTenantInfoOk()
        {
            if (_registerModel.UsernameTip != "OK")
            {
                SetTextFocus(Username);
                return false;
            }
            if (_registerModel.PasswordTip != "OK")
            {
                SetPasswordFocus(Password);
                return false;
            }
            if (_registerModel.ConfirmPasswordTip != "OK")
            {
                SetPasswordFocus(ConfirmPassword);
                return false;
            }
            if (_registerModel.MobilePhoneTip != "OK")
            {
                SetTextFocus(MobilePhone);
                return false;
            }
            return true;
        }
        
        /// <summary>
        /// A captcha can be requested only once the username, both passwords and the phone are
        /// valid. The phone must have passed the server check, because its tip is "OK" only after
        /// ValidateMobilePhone.
        /// </summary>
        private void RetrieveValidationCode_OnClick(object sender, RoutedEventArgs e)
        {
            if (!IsTenantInfoOk())
            {
                return;
            }
            RetrieveValidationCode();
        }

        /// <summary>
        /// On code "1", it disables the send button, stores the captcha id, and shows a modal
        /// success message. The countdown starts only after the user dismisses that message. Any
        /// failure goes to HandleErrorMessage, and the button stays enabled.
        /// </summary>
        private async void RetrieveValidationCode()
        {
            var mobilePhone = MobilePhone.Text;
            string url = "/captcha/phone?operateType=REG&mobilePhone=" + mobilePhone;
            Result<string> dataResult = ByHttpClient.Get<string>(url, null, false);
            if (dataResult.Code == "1")
            {
                SendCode.IsEnabled = false;
                _captchaId = dataResult.Data;
                new MessageWindow("验证码发送成功！", false, false, this, MessageType.Success).ShowDialog();
                // The countdown variable is captured by the Tick closure. The label shows 60
                // first, each tick lowers it by one until it shows 0, and the following tick
                // restores the label and re-enables the button. That makes 61 ticks of one second
                // each.
                int i = 60;
                SendCode.Content = "重新发送(" + i + ")";
                // Stops a timer left from an earlier request, so that only one timer updates the
                // button label.
                if (_timer != null)
                {
                    _timer.Stop();
                    _timer = null;
                }
                _timer = new DispatcherTimer();
                _timer.Interval = TimeSpan.FromMilliseconds(1000);
                _timer.Tick += delegate(object sender, EventArgs args)
                {
                    if (i > 0)
                    {
                        i--;
                        SendCode.Content = "重新发送(" + i + ")";
                    }
                    else
                    {
                        SendCode.Content = "获取验证码";
                        SendCode.IsEnabled = true;
                        // Once stopped, the timer raises no more ticks. The button re-enables here
                        // only if the window is still open and the timer was never replaced.
                        _timer.Stop();
                    }
                };
                _timer.Start();
            }
            else
            {
                ByHttpClient.HandleErrorMessage(dataResult, this, true);
            }
        }
        
        /// <summary>
        /// Runs the gates in order: account fields, the code tip, the license checkbox, at least
        /// one source flag, and a chosen referrer when FromReferrer is set. The first failing gate
        /// focuses its field or shows a message, and then returns.
        /// </summary>
        private void RegisterButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (!IsTenantInfoOk())
            {
                return;
            }
            if (_registerModel.ValidationCodeTip != "OK")
            {
                SetTextFocus(ValidationCode);
                return;
            }
            // IsChecked is a nullable bool, so comparing it with true treats both unchecked and
            // the indeterminate null state as not accepted.
            if (LicenseCheckBox.IsChecked != true)
            {
                new MessageWindow("请先阅读并同意软件使用许可协议！", false, false, this, MessageType.Info).ShowDialog();
                return;
            }

            if (!(_registerModel.FromFriend || _registerModel.FromNetwork || _registerModel.FromReferrer))
            {
                new MessageWindow("请选择软件获知方式！", false, false, this, MessageType.Info).ShowDialog();
                return;
            }

            if (_registerModel.FromReferrer && ReferrerComboBox.SelectedItem == null)
            {
                new MessageWindow("请选择推销人！", false, false, this, MessageType.Info).ShowDialog();
                return;
            }
            DoRegister();
        }
        
        /// <summary>
        /// Builds the tenant payload and posts it together with the captcha id and the typed code.
        /// On code "1", the form grid is swapped for the success grid. Any other code goes to
        /// HandleErrorMessage, and the form stays as filled in.
        /// </summary>
        private async void DoRegister()
        {
            // The password is sent as its Md5Utils digest, not as typed. Device is "P@" followed
            // by the "mac" system parameter. Rt gives the referrer precedence, then the network: a
            // referrer gives 1, the network gives 2, and otherwise the value is 3. A referrer
            // value is included only when FromReferrer is set.
            var tenantInfo = new TenantInfo
            {
                Username = Username.Text,
                Password = Md5Utils.Md5Encrypt(Password.Password),
                MobilePhone = MobilePhone.Text,
                Device = "P@" + SystemParam.Get("mac"),
                Rt = (byte) (_registerModel.FromReferrer ? 1 : _registerModel.FromNetwork ? 2 : 3),
                Referrer = _registerModel.FromReferrer ? (string)ReferrerComboBox.SelectedValue : null
            };
            // The code is sent as typed. The length check in TextBox_OnLostFocus is the only local
            // validation it gets.
            var validationCode = ValidationCode.Text;
            Result<int?> dataResult =
                ByHttpClient.Post<int?>(
                    "platform/tenant/register?captchaId=" + _captchaId + "&captcha=" + validationCode, tenantInfo, null,
                    false);
            if (dataResult.Code == "1")
            {
                RegisterGrid.Visibility = Visibility.Collapsed;
                RegisterOkGrid.Visibility = Visibility.Visible;
            }
            else
            {
                ByHttpClient.HandleErrorMessage(dataResult, this, true);
            }
        }
    
    /// <summary>
    /// Returns to the owner window through GoBack, which also keeps the process running.
    /// </summary>
    private void RegisterOkButton_OnClick(object sender, RoutedEventArgs e)
        {
            GoBack(null, null);
        }

        private void LicenseButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Shows the license modally. Accepting it still depends only on LicenseCheckBox.
            new LicenseWindow(this).ShowDialog();
        }

        /// <summary>
        /// The item type of the deserialized referrer list bound to ReferrerComboBox. UserCode is
        /// its only property.
        /// </summary>
        private class ReferrerModel
        {
            public string UserCode { get; set; }
        }

        /// <summary>
        /// The referrer list loads on the first check of the referrer option and is skipped while
        /// the combo box already has items. A failed load leaves it empty, so the next check tries
        /// again. The URL comes from the remote platform entry if there is one, then from
        /// config.xml's referrer_url, and otherwise from a built-in default.
        /// </summary>
        private void Referrer_OnChecked(object sender, RoutedEventArgs e)
        {
            if (ReferrerComboBox.HasItems)
            {
                return;
            }
            var url = "";
            var urlRef = "";
            try
            {
                // Reads config.xml from the application base directory. A missing or malformed
                // file is logged, and the code falls back to the defaults below.
                XDocument xdoc = XDocument.Load(AppDomain.CurrentDomain.BaseDirectory + "config.xml");
                if (xdoc.Root != null)
                {
                    XElement xe = xdoc.Root.Element("url");
                    if (xe != null)
                    {
                        string xu = xe.Value;
                        if (!string.IsNullOrWhiteSpace(xu))
                        {
                            url = xu;
                        }
                    }

                    XElement xeRef = xdoc.Root.Element("referrer_url");
                    if (xeRef != null)
                    {
                        string xuRef = xeRef.Value;
                        if (!string.IsNullOrWhiteSpace(xuRef))
                        {
                            urlRef = xuRef;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                App.log.Error(ex.Message);
                App.log.Error(ex.StackTrace);
            }
            if (string.IsNullOrWhiteSpace(url))
            {
                // A missing or blank "url" element falls back to the built-in portal base address.
                url = "https://portal.example";
            }
            try
            {
                // The platform URL map is fetched without a token. If the request throws, the
                // error is only logged.
                var configResult = ByHttpClient.GetWithoutToken<Dictionary<string, string>>(url + "/api/platform/urls");
                if (configResult.Code == "1")
                {
                    // A successful lookup overrides any referrer_url read from config.xml. If the
                    // map lacks this key, the indexer throws KeyNotFoundException, and the catch
                    // below logs it and keeps the config value.
                    urlRef = configResult.Data["register_referrer_url"];
                }
            }
            catch (Exception ex)
            {
                App.log.Error(ex.Message);
                App.log.Error(ex.StackTrace);
            }
            
            if (string.IsNullOrWhiteSpace(urlRef))
            {
                urlRef = "https://manage.example/api/platform/users/referrers";
            }

            // The referrer list is also fetched without a token. If the result code is not "1",
            // the combo box stays empty.
            var result = ByHttpClient.GetWithoutToken<List<ReferrerModel>>(urlRef);
            if (result.Code == "1")
            {
                ReferrerComboBox.ItemsSource = result.Data;
            }
        }
        
        /// <summary>
        /// Ends the whole process with exit code 0. GoBack detaches this handler first, so going
        /// back to the owner does not exit.
        /// </summary>
        private void RegisterWindow_OnClosed(object sender, EventArgs e)
        {
            Environment.Exit(0);
        }
    }
}
