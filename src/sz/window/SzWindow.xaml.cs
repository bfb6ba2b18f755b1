/*
 * Records one expense or income order and shows a paged list of existing orders. Loaded binds the
 * list and pager, fills the pay modes, and loads the types for the checked kind and the first
 * page. Submit_Click checks the type and amount, posts the order off the UI thread, prints it when
 * enabled, clears the inputs and reloads page 0. Two volatile flags keep page loads and submits
 * from overlapping.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ValriRa.app;
using ValriRa.common;
using ValriRa.common.byenum;
using ValriRa.common.utils;
using ValriRa.confirm.window;
using ValriRa.hs.window;
using ValriRa.print.model;
using ValriRa.print.utils;
using ValriRa.sz.model;
using ValriRa.sz.service;

namespace ValriRa.sz.window
{
    /// <summary>
    /// 收支：记一笔支出ZC或收入SR，并分页列出收支单（双击查看、打印、作废）
    /// </summary>
    public partial class SzWindow : Window
    {
        /// <summary>
        /// Filled by RetrievePage with the current page of orders.
        /// </summary>
        private readonly ObservableCollection<SzOrder> _observedSzOrders = new ObservableCollection<SzOrder>();
        /// <summary>
        /// Bound to the pager panel; PageIndex is zero-based and TotalPage bounds the next-page
        /// button.
        /// </summary>
        private readonly SzPageInfo _szPageInfo = new SzPageInfo();
        /// <summary>
        /// True while a page request is running; a second load request during it is dropped, not
        /// queued.
        /// </summary>
        private volatile bool _loading = false;
        /// <summary>
        /// Set during a post so a repeated click while awaiting returns early.
        /// </summary>
        private volatile bool _isOnSubmit = false;

        public SzWindow(Window owner)
        {
            InitializeComponent();
            Owner = owner;
            // Sized to 80% of the primary screen in each direction.
            Width = SystemParameters.PrimaryScreenWidth * 0.8;
            Height = SystemParameters.PrimaryScreenHeight * 0.8;
        }

        private void SzWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
            SzOrderListView.ItemsSource = _observedSzOrders;
            PagePanel.DataContext = _szPageInfo;
            // Four pay modes are offered here, and the first is preselected.
            PayModeComboBox.ItemsSource = new List<PayModeEnum> { PayModeEnum.XJ, PayModeEnum.WZF, PayModeEnum.ZFB, PayModeEnum.YLK };
            PayModeComboBox.SelectedIndex = 0;
            RetrieveSzTypes();
            RetrieveSzOrders();
        }

        private string SelectedDocumentType
        {
            get { return SrRadioButton.IsChecked == true ? DocumentTypeEnum.SR.Code : DocumentTypeEnum.ZC.Code; }
        }

        private void SzKind_OnChecked(object sender, RoutedEventArgs e)
        {
            // Checked can fire before the window is loaded; the Loaded handler then fetches the
            // types itself.
            if (IsLoaded) RetrieveSzTypes();
        }

        private void RetrieveSzTypes()
        {
            SzTypeComboBox.ItemsSource = SzService.SelectSzTypesByType(SelectedDocumentType);
            // Clears the choice so a type of the other kind cannot be submitted.
            SzTypeComboBox.SelectedIndex = -1;
        }

        private void MoneyTextBox_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            string value = InputCheck.MakeDecimalValue(MoneyTextBox.Text);
            // Stops when the text is already normalised, which also ends the loop caused by
            // setting Text below.
            if (value == MoneyTextBox.Text) return;
            MoneyTextBox.Text = value;
            // After rewriting the text the caret moves to its end, or to 0 when the normalised
            // value is null.
            MoneyTextBox.SelectionStart = value == null ? 0 : value.Length;
        }

        public void RemoveAndReload(SzOrder szOrder)
        {
            // Removes the order from the page at once, then fetches the page again from the
            // server.
            _observedSzOrders.Remove(szOrder);
            RetrieveSzOrders();
        }

        private async void RetrieveSzOrders()
        {
            if (_loading) return;
            _loading = true;
            try
            {
                // Only orders with state=1 are requested, newest first.
                await XjOrderListWindow.RetrievePage("/tenant/sz-orders?state=1&sortType=desc", _szPageInfo, _observedSzOrders, this);
            }
            finally
            {
                _loading = false;
            }
        }

        private async void Submit_Click(object sender, RoutedEventArgs e)
        {
            if (!PermissionEnum.Check(PermissionEnum.Sz, this, true)) return;
            if (SzTypeComboBox.SelectedValue == null)
            {
                new MessageWindow("请选择收支名称！", false, false, this).ShowDialog(false, true, 0);
                return;
            }
            // The text was normalised by MoneyTextBox_OnTextChanged; blank gives 0, which the next
            // check rejects along with any negative amount.
            decimal money = string.IsNullOrWhiteSpace(MoneyTextBox.Text) ? 0 : Convert.ToDecimal(MoneyTextBox.Text);
            if (money <= 0)
            {
                new MessageWindow("金额不能为0！", false, false, this).ShowDialog(false, true, 0);
                MoneyTextBox.Focus();
                return;
            }
            // The guard comes after validation, so invalid input still gets its message while a
            // post runs.
            if (_isOnSubmit) return;
            _isOnSubmit = true;
            try
            {
                var postSz = new PostSz
                {
                    SzTypeId = (string)SzTypeComboBox.SelectedValue,
                    DocumentType = SelectedDocumentType,
                    PayModes = ((PayModeEnum)PayModeComboBox.SelectedItem).Code,
                    PayMoney = money,
                    Description = StringUtils.GetNullIfNullOrWhiteSpaceAndTrim(DescriptionTextBox.Text)
                };
                LoadingWindow.Current.Show(this);
                var result = await Task.Run(() => ByHttpClient.Post<SzOrder>("/tenant/sz-orders", postSz));
                LoadingWindow.Current.Hide();
                if (result.Code != "1")
                {
                    ByHttpClient.HandleErrorMessage(result, this);
                    return;
                }
                try
                {
                    // Printing needs printing enabled, the print_sz item on and data in the
                    // response; failures are only logged.
                    if (PrintUtils.HasEnablePrint() && PrintConfig.IsPrintItem("print_sz") && result.Data != null)
                        PrintUtils.PrintSz(result.Data, true);
                }
                catch (Exception ex)
                {
                    App.log.Error(ex.Message);
                    App.log.Error(ex.StackTrace);
                }
                MoneyTextBox.Text = "";
                DescriptionTextBox.Text = "";
                // Back to the first page, where the newest order appears since the list is sorted
                // descending.
                _szPageInfo.PageIndex = 0;
                RetrieveSzOrders();
            }
            finally
            {
                LoadingWindow.Current.Hide();
                _isOnSubmit = false;
            }
        }

        private void SzOrderListView_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var szOrder = SzOrderListView.SelectedItem as SzOrder;
            // A double click with nothing selected does nothing.
            if (szOrder == null) return;
            new SzOrderWindow(szOrder, this).ShowDialog();
        }

        private void PrevPage_Click(object sender, RoutedEventArgs e)
        {
            if (_szPageInfo.PageIndex <= 0) return;
            _szPageInfo.PageIndex--;
            RetrieveSzOrders();
        }

        private void NextPage_Click(object sender, RoutedEventArgs e)
        {
            // With TotalPage 3 the last index is 2, so at index 2 the next page is not requested.
            if (_szPageInfo.PageIndex + 1 >= _szPageInfo.TotalPage) return;
            _szPageInfo.PageIndex++;
            RetrieveSzOrders();
        }

        private void Header_MouseDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void Window_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape) Close();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
