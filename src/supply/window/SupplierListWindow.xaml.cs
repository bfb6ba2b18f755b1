/*
 * Browses the suppliers of one role, 供商 or 货主, chosen by two radio buttons. Role_OnChecked sets
 * the column headings and reloads that role's suppliers through SupplierService. Render then
 * filters them by the keyword box, updates the count and balance total, and selects the first
 * match. Selection fills the detail panel from a separate SupplierDetailModel, so edits go to that
 * model and not to the listed Supplier. Edit toggles the panel between reading and editing, Save
 * sends the edit with PUT and reloads the list, and Orders opens the selected supplier's
 * documents.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ValriRa.common;
using ValriRa.common.byenum;
using ValriRa.common.utils;
using ValriRa.confirm.window;
using ValriRa.supply.model;
using ValriRa.supply.service;

namespace ValriRa.supply.window
{
    /// <summary>
    /// Consignors (货主) and suppliers (供商) from the local table: search, count and balance
    /// total, one supplier's details (edited through PUT /tenant/suppliers) and its documents.
    /// </summary>
    public partial class SupplierListWindow : Window
    {
        /// <summary>
        /// Starts as Gs to match the radio button checked in the constructor; Save reloads the list
        /// with whatever role this holds.
        /// </summary>
        private SupplierRoleEnum _supplierRoleEnum = SupplierRoleEnum.Gs;
        private SupplierListPopupModel _model;
        private List<Supplier> _suppliers = new List<Supplier>();
        private SupplierDetailModel _detail;
        /// <summary>
        /// Set while a save is in flight, so repeated clicks during the await are ignored.
        /// </summary>
        private volatile bool _isOnSave;

        public SupplierListWindow(Window owner)
        {
            InitializeComponent();
            Owner = owner;
            GsRadioButton.IsChecked = true;
        }

        private void Role_OnChecked(object sender, RoutedEventArgs e)
        {
            _supplierRoleEnum = HzRadioButton.IsChecked == true ? SupplierRoleEnum.Hz : SupplierRoleEnum.Gs;
            // A new model per role carries that role's column headings, and DataContext is swapped
            // so the bound count and total follow it.
            _model = new SupplierListPopupModel(_supplierRoleEnum.Code);
            DataContext = _model;
            CodeColumn.Header = _model.SupplierCodeHead;
            NameColumn.Header = _model.SupplierNameHead;
            BalanceColumn.Header = _model.AccountBalanceHead;
            // A null from SupplierService becomes an empty list, so Render can always filter it.
            _suppliers = SupplierService.SelectAll(_supplierRoleEnum.Code) ?? new List<Supplier>();
            Render();
        }

        private void KeywordTextBox_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // Render writes to _model, which exists only once a role has been checked; text
            // changes before that are skipped.
            if (_model != null) Render();
        }

        private static bool Like(Supplier supplier, string keyword)
        {
            // The keyword arrives already lowercased, so each non-null field is lowercased and
            // searched for it as a substring. A supplier with every field null never matches a
            // non-empty keyword.
            return new[] { supplier.SupplierName, supplier.SupplierCode, supplier.Pinyin, supplier.MobilePhone }
                .Any(s => s != null && s.ToLower().Contains(keyword));
        }

        /// <summary>
        /// The suppliers matching the keyword (name, code, pinyin or mobile), not deleted, with
        /// their count and balance total.
        /// </summary>
        private void Render()
        {
            var keyword = (KeywordTextBox.Text ?? "").Trim().ToLower();
            // Rows with a non-zero DelFlag are hidden, and a null DelFlag counts as 0, so those
            // rows stay. An empty or all-space keyword keeps every remaining row.
            var shown = _suppliers.Where(s => s.DelFlag.GetValueOrDefault() == 0 && (keyword.Length == 0 || Like(s, keyword))).ToList();
            SupplierListView.ItemsSource = shown;
            _model.SupplierCount = shown.Count;
            // Null balances add 0; for example, balances of 100, null and -20 total 80.
            _model.TotalAccountBalance = shown.Sum(s => s.AccountBalance.GetValueOrDefault());
            // Selecting the first row fires SelectionChanged, which fills the detail panel. A null
            // selection is ignored by that handler, so an empty result clears the panel explicitly
            // on the next line.
            SupplierListView.SelectedIndex = shown.Count > 0 ? 0 : -1;
            if (shown.Count == 0) ShowDetail(null);
        }

        private void SupplierListView_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var supplier = SupplierListView.SelectedItem as Supplier;
            if (supplier != null) ShowDetail(supplier);
        }

        private void ShowDetail(Supplier supplier)
        {
            // Null clears the panel. Otherwise a fresh SupplierDetailModel is filled from the
            // supplier, so any unsaved edits in the previous model are dropped.
            _detail = null;
            if (supplier != null)
            {
                _detail = new SupplierDetailModel();
                BeanUtils.CopyProperties(supplier, _detail);
            }
            DetailPanel.DataContext = _detail;
        }

        private void Edit_Click(object sender, RoutedEventArgs e)
        {
            if (_detail == null) return;
            if (!_detail.ReadOnly)
            {
                // Cancel: the details are read again from the list.
                ShowDetail(SupplierListView.SelectedItem as Supplier);
                return;
            }
            // Only entering edit mode needs the Supply permission; cancelling does not.
            if (!PermissionEnum.Check(PermissionEnum.Supply, this, true)) return;
            _detail.ReadOnly = false;
        }

        private async void Save_Click(object sender, RoutedEventArgs e)
        {
            // Saving needs an editable panel and no save already running; the name is the one
            // required field.
            if (_detail == null || _detail.ReadOnly || _isOnSave) return;
            if (string.IsNullOrWhiteSpace(_detail.SupplierName))
            {
                new MessageWindow("请填写名称！", false, false, this, MessageType.Info).ShowDialog();
                return;
            }
            _isOnSave = true;
            try
            {
                // The request carries the Id, the trimmed name and the optional fields below, with
                // blank fields sent as null.
                var postSupplier = new PostSupplier
                {
                    Id = _detail.Id,
                    SupplierName = _detail.SupplierName.Trim(),
                    MobilePhone = StringUtils.GetNullIfNullOrWhiteSpaceAndTrim(_detail.MobilePhone),
                    Telephone = StringUtils.GetNullIfNullOrWhiteSpaceAndTrim(_detail.Telephone),
                    Address = StringUtils.GetNullIfNullOrWhiteSpaceAndTrim(_detail.Address),
                    Tag = StringUtils.GetNullIfNullOrWhiteSpaceAndTrim(_detail.Tag),
                    Description = StringUtils.GetNullIfNullOrWhiteSpaceAndTrim(_detail.Description)
                };
                LoadingWindow.Current.Show(this);
                var result = await Task.Run(() => ByHttpClient.Put<Supplier>("/tenant/suppliers", postSupplier));
                // The loading window is hidden before any message dialog; finally hides it again
                // when an exception skips this line.
                LoadingWindow.Current.Hide();
                if (result.Code != "1")
                {
                    ByHttpClient.HandleErrorMessage(result, this);
                    return;
                }
                // The supplier returned by the server is written to the local database before the
                // list is read again.
                if (result.Data != null)
                    SqliteHelper.Instance.InsertOrUpdate(result.Data);
                // The Id is taken first because Render selects the first row, and that selection
                // replaces _detail through SelectionChanged.
                var id = _detail.Id;
                _suppliers = SupplierService.SelectAll(_supplierRoleEnum.Code) ?? new List<Supplier>();
                Render();
                // Puts the selection back on the saved supplier if it is still listed under the
                // current keyword.
                SupplierListView.SelectedItem = ((List<Supplier>)SupplierListView.ItemsSource).FirstOrDefault(s => s.Id == id);
                new MessageWindow("保存成功！", false, false, this, MessageType.Success).ShowDialog();
            }
            finally
            {
                LoadingWindow.Current.Hide();
                _isOnSave = false;
            }
        }

        private void Orders_Click(object sender, RoutedEventArgs e)
        {
            var supplier = SupplierListView.SelectedItem as Supplier;
            if (supplier == null) return;
            // Open checks the Supply permission itself and picks the window by the supplier's
            // role.
            SupplierOrderWindow.Open(this, supplier);
        }

        private void Help_Click(object sender, RoutedEventArgs e)
        {
            new SupplierListHelpWindow(this).ShowDialog();
        }

        private void Window_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape) Close();
        }
    }
}
