/*
 * Implements a WPF dialog for quickly recording expense entries into a list that the calling
 * window also holds. The constructor sizes and places the window from the BasicWidth resource,
 * highlights the PayModeXj button and totals the passed-in list into a summary model. On load it
 * binds the controls, fills the expense-type combo box from SzService and subscribes to MQTT
 * messages that can rename entries already listed. Submitting checks the type and amount, builds
 * an HsSz, adds it to the shared list and summary, then resets the form. Adding or removing an
 * entry also updates the owner when that owner is a DoHsXjOrderWindow. ShowDialog puts a
 * ShadeWindow between the owner and this dialog, and DoClose closes both.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Threading.Tasks;
using ValriRa.app;
using ValriRa.common;
using ValriRa.common.byenum;
using ValriRa.common.utils;
using ValriRa.confirm.window;
using ValriRa.customize;
using ValriRa.hs.model;
using ValriRa.main.window;
using ValriRa.sz.model;
using ValriRa.sz.service;

namespace ValriRa.hs.window
{
    /// <summary>
    /// HsSzQuickOptWindow.xaml 的交互逻辑
    /// </summary>
    public partial class HsSzQuickOptWindow
    {
        /// <summary>
        /// All pay-mode buttons share these brushes: the first pair marks the selected button and
        /// the second pair marks the others.
        /// </summary>
        private static readonly SolidColorBrush SelectedBorderBrush = new SolidColorBrush(Color.FromRgb(253, 88, 96));
        private static readonly SolidColorBrush SelectedBackground = new SolidColorBrush(Color.FromRgb(255, 237, 238));
        private static readonly SolidColorBrush UnSelectedBorderBrush = new SolidColorBrush(Color.FromRgb(192, 192, 192));
        private static readonly SolidColorBrush UnSelectedBackground = new SolidColorBrush(Color.FromRgb(254, 254, 254));

        /// <summary>
        /// This is the caller's collection, so every add or remove here changes the caller's list
        /// directly.
        /// </summary>
        private readonly ObservableCollection<HsSz> _observedSzList;
        private readonly ObservableCollection<SzType> _observedSzTypeList = new ObservableCollection<SzType>();
        private readonly HsSzQuickSummaryModel _observedSummary = new HsSzQuickSummaryModel();

        /// <summary>
        /// Holds the highlighted pay-mode button, whose Uid becomes PayModes of each new entry.
        /// </summary>
        private ByButton _selectPayModeButton;

        /// <summary>
        /// Keeps the original owner, because ShowDialog replaces Owner with the shade window.
        /// </summary>
        private readonly Window _owner;

        private readonly SupplierSzInfo _szOptModel;

        private readonly string _supplyBatchId;

        private ShadeWindow _shadeWindow;
        /// <summary>
        /// Stops RetrieveSzType from starting while a load is already running.
        /// </summary>
        private volatile bool _loadingSzType = false;
        // =================================界面操作=======


        public HsSzQuickOptWindow(Window owner, string supplyBatchId, ObservableCollection<HsSz> observedSzList)
        {
            InitializeComponent();

            Owner = _owner = owner;

            _szOptModel = new SupplierSzInfo();

            _supplyBatchId = supplyBatchId;

            // Example: with BasicWidth 10 on a 1920 by 1080 screen, the window is 1458.4 wide and
            // 399 high, sits 15 from the left and is centred vertically at 340.5.
            var basicWidth = (double)Application.Current.Resources["BasicWidth"];
            Width = SystemParameters.PrimaryScreenWidth * 0.77 - 2 * basicWidth;
            Height = basicWidth * 40 - 1;
            Left = basicWidth * 1.5;
            Top = (SystemParameters.PrimaryScreenHeight - Height) / 2;



            // Starts with PayModeXj highlighted, matching the state that Reset restores.
            _selectPayModeButton = PayModeXj;
            _selectPayModeButton.BorderBrush = SelectedBorderBrush;
            _selectPayModeButton.Background = SelectedBackground;

            SummaryPanel.DataContext = _observedSummary;

            //用于存放 流水界面订单信息
            _observedSzList = observedSzList;

            // A null list leaves the summary at its default values.
            if (observedSzList != null)
            {
                var totalMoney = new decimal(0);
                foreach (var szOrder in observedSzList)
                {
                    // The total is rounded to 2 places after each addition; for example, amounts
                    // 12.50 and 7.25 give a count of 2 and a total of 19.75.
                    totalMoney = MathCalculateUtil.Round(totalMoney + szOrder.Money, 2);
                }

                _observedSummary.Count = observedSzList.Count;
                _observedSummary.TotalMoney = totalMoney;
            }
        }

        private void SzQuickOptWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
            SzOrderListView.ItemsSource = _observedSzList;

            SzPanel.DataContext = _szOptModel;
            SzTypeComboBox.ItemsSource = _observedSzTypeList;

            // The type load runs on the UI thread through Dispatcher.Invoke, because the bound
            // collection may only change there. The task only defers the load until after this
            // handler.
            Task.Run(() =>
            {
                Dispatcher.Invoke(RetrieveSzType);
            });

            // DoClose removes this handler again.
            ByMqttClient.MessageDealer += MqttMsgReceived;

        }


        /// <summary>
        /// Only the key "sztype" is handled, matched case-insensitively. Its payload must be a
        /// List&lt;SzType&gt;, otherwise the cast throws and the error is logged.
        /// </summary>
        private void MqttMsgReceived(string key, object o)
        {
            if (string.IsNullOrWhiteSpace(key) || o == null) return;

            Dispatcher.Invoke(() =>
            {
                try
                {
                    switch (key.ToLower())
                    {
                        case "sztype":
                            // Reloads the combo options, then renames each listed entry whose
                            // SzTypeId matches. Types with blank names are skipped, so existing
                            // labels are never blanked.
                            RetrieveSzType();
                            var szTypes = (List<SzType>)o;
                            foreach (var szType in szTypes)
                            {
                                if (string.IsNullOrWhiteSpace(szType.SzTypeName))
                                {
                                    continue;
                                }

                                foreach (var szOrder in _observedSzList)
                                {
                                    if (szOrder.SzTypeId == szType.Id)
                                    {
                                        szOrder.SzTypeName = szType.SzTypeName;
                                    }
                                }
                            }

                            break;
                    }
                }
                catch (Exception ex)
                {

                    // The exception is logged here so it does not propagate out of
                    // Dispatcher.Invoke into the MQTT caller.
                    App.log.Error("HsSzQuickOptWindow -> MqttMsgReceived");
                    App.log.Error(ex.Message);
                    App.log.Error(ex.StackTrace);
                }
            });
        }

        private void RetrieveSzType()
        {
            try
            {
                // The flag is cleared in finally, so a failing service call cannot leave it stuck
                // at true. Because the list is cleared first, a null or empty result leaves the
                // combo box empty.
                if(_loadingSzType) return;
                _loadingSzType = true;
                _observedSzTypeList.Clear();
                var szTypeList = SzService.SelectSzTypesByType("PCZC");
                if (szTypeList != null && szTypeList.Count > 0)
                {
                    foreach (var szType in szTypeList)
                    {
                        _observedSzTypeList.Add(szType);
                    }
                }
            }
            finally
            {
                _loadingSzType = false;
            }
        }

        private void Header_MouseDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            DoClose();
        }


        private void SubmitButton_OnClick(object sender, RoutedEventArgs e)
        {
            // When PermissionEnum.Check fails, the handler returns without validating or adding
            // anything.
            if (!PermissionEnum.Check(PermissionEnum.DxXj, this, true)) return;

            // Checks run in order: type text, raw amount text, then the parsed amount. The first
            // failure shows an info message, focuses the offending field and stops.
            if (string.IsNullOrWhiteSpace(SzTypeComboBox.Text))
            {
                var messageWindow = new MessageWindow("请选择支出名称！", false, false, this, MessageType.Info);
                messageWindow.ShowDialog(false, true, 0d);
                SzTypeComboBox.Focus();
            }
            else if (string.IsNullOrWhiteSpace(_szOptModel.PayMoneyAsStringForInput))
            {
                var messageWindow = new MessageWindow("请填写支出金额！", false, false, this, MessageType.Info);
                messageWindow.ShowDialog(false, true, 0d);
                SzJe.Focus();
            }
            else
            {
                // A null PayMoney is treated as 0, so it is rejected along with negative amounts.
                var payMoney = _szOptModel.PayMoney ?? 0;
                if (payMoney <= 0)
                {
                    var messageWindow = new MessageWindow("金额不能为0！", false, false, this, MessageType.Info);
                    messageWindow.ShowDialog(false, true, 0d);
                    SzJe.Focus();
                }
                else
                {
                    DoSz();
                }
            }
        }

        private void DoSz()
        {
            // The type id comes from the combo's SelectedValue and the name from its Text. The pay
            // mode is the Uid of the highlighted button.
            var szOrder = new HsSz
            {
                SzTypeId = (string)SzTypeComboBox.SelectedValue,
                SzTypeName = SzTypeComboBox.Text,
                Money = _szOptModel.PayMoney ?? 0,
                PayModes = _selectPayModeButton.Uid
            };

            // AddSzOrder ends with Reset, so the form is cleared before the same HsSz instance is
            // passed to the owner.
            AddSzOrder(szOrder);

            //主界面刷新
            if (_owner is DoHsXjOrderWindow) ((DoHsXjOrderWindow)_owner).AddSz(szOrder);

        }


        /// <summary>
        /// Each remove button's Tag carries the HsSz row it belongs to.
        /// </summary>
        private void RemoveSz_Click(object sender, RoutedEventArgs e)
        {
            var button = (ByButton)sender;
            var szOrder = (HsSz)button.Tag;

            // Example: with a count of 2 and a total of 19.75, removing a 7.25 entry leaves 1 and
            // 12.50.
            _observedSummary.Count = _observedSummary.Count - 1;
            _observedSummary.TotalMoney = MathCalculateUtil.Round(_observedSummary.TotalMoney - szOrder.Money, 2);

            _observedSzList.Remove(szOrder);


            //主界面刷新
            if (_owner is DoHsXjOrderWindow) ((DoHsXjOrderWindow)_owner).RemoveSz(szOrder);

        }




        private void AddSzOrder(HsSz sz)
        {
            // A null entry changes neither the summary nor the list.
            if (sz == null) return;

            _observedSummary.Count = _observedSummary.Count + 1;
            _observedSzList?.Add(sz);
            _observedSummary.TotalMoney = MathCalculateUtil.Round(_observedSummary.TotalMoney + sz.Money, 2);

            Reset();
        }

        /// <summary>
        /// 清理界面残留
        /// </summary>
        private void Reset()
        {
            // Clears the amount and description, moves the highlight back to PayModeXj and clears
            // the combo selection.
            _szOptModel.PayMoneyAsStringForInput = "";
            _szOptModel.Description = "";
            if (_selectPayModeButton != null)
            {
                _selectPayModeButton.BorderBrush = UnSelectedBorderBrush;
                _selectPayModeButton.Background = UnSelectedBackground;
            }
            _selectPayModeButton = PayModeXj;

            _selectPayModeButton.BorderBrush = SelectedBorderBrush;
            _selectPayModeButton.Background = SelectedBackground;

            SzTypeComboBox.SelectedItem = null;
        }


        //=============================实现逻辑==========

        private void TextBox_OnKeyDown(object sender, KeyEventArgs e)
        {
        }

        //屏蔽Gtid按键
        private void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
        }

        private void CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // CanExecute is marked handled but left at its default of false, so the bound command
            // stays disabled.
            e.Handled = true;
        }

        private void PayMode_Button_Click(object sender, RoutedEventArgs e)
        {
            var button = (ByButton)sender;

            // Clicking the button that is already highlighted changes nothing.
            if (_selectPayModeButton == button) return;

            button.BorderBrush = SelectedBorderBrush;
            button.Background = SelectedBackground;

            _selectPayModeButton.BorderBrush = UnSelectedBorderBrush;
            _selectPayModeButton.Background = UnSelectedBackground;

            _selectPayModeButton = button;
        }

        /// <summary>
        /// Because this hides Window.ShowDialog, the shade appears only when the call goes through
        /// this type. The shade is shown over the original owner and then becomes this dialog's
        /// owner, so the dialog sits above it.
        /// </summary>
        public new void ShowDialog()
        {
            _shadeWindow = new ShadeWindow()
            {
                Owner = Owner
            };

            _shadeWindow.Show();
            Owner = _shadeWindow;
            base.ShowDialog();
        }

        // 关闭本窗口
        private void DoClose()
        {
            // Unsubscribes first, so a late MQTT message cannot touch controls that are being
            // unbound.
            ByMqttClient.MessageDealer -= MqttMsgReceived;

            // Detaches the bindings so the shared list and summary are no longer attached to this
            // closing window's controls.
            SummaryPanel.DataContext = null;
            SzPanel.DataContext = null;
            SzTypeComboBox.ItemsSource = null;
            SzOrderListView.ItemsSource = null;

            // 主窗口显示到前端
            Owner.Owner.Activate();

            // Owner here is the shade window set by ShowDialog, so Owner.Owner is the original
            // owner, which is activated before both windows close.
            Close();
            Owner.Close();
        }
    }
}
