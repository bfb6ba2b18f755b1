/*
 * Lets the user pick one HYZC expense type for the sale being edited. The list is filled when the
 * window loads. A mouse-up on a row closes the window and then passes the chosen wrapper to the
 * page set through InitSaleOrderPage. Escape and the close button close the window without a pick.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using ValriRa.sale.model;
using ValriRa.sale.page;
using ValriRa.sz.service;

namespace ValriRa.sale.window
{
    /// <summary>
    /// 选择客户支出类型 (HYZC) for a sale being edited; the picked type goes to SaleOrderPage.DealSzType.
    /// </summary>
    public partial class VipSzTypeWindow : Window
    {
        private readonly ObservableCollection<WrapperSzType> _observedSzTypes = new ObservableCollection<WrapperSzType>();

        /// <summary>
        /// If InitSaleOrderPage is never called, this stays null and a pick only closes the window.
        /// </summary>
        private SaleOrderPage _saleOrderPage;

        public VipSzTypeWindow(Window owner)
        {
            InitializeComponent();
            Owner = owner;
            SzTypeListView.ItemsSource = _observedSzTypes;
        }

        public void InitSaleOrderPage(SaleOrderPage saleOrderPage)
        {
            _saleOrderPage = saleOrderPage;
        }

        private void Window_OnLoaded(object sender, RoutedEventArgs e)
        {
            // Numbering starts at 1 in the order the service returns the types, so the first row
            // shown is 1.
            var i = 1;
            foreach (var szType in SzService.SelectSzTypesByType("HYZC"))
            {
                _observedSzTypes.Add(new WrapperSzType(szType) { Index = i++ });
            }
            // The empty-list text shows only when the query returned no types.
            EmptyTextBlock.Visibility = _observedSzTypes.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
        }

        private void SzTypeListView_OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            var wrapperSzType = SzTypeListView.SelectedItem as WrapperSzType;
            // A mouse-up with no row selected does nothing, and the window stays open.
            if (wrapperSzType == null) return;
            // The window closes before DealSzType runs, so the page handles the pick with this
            // window already gone.
            Close();
            _saleOrderPage?.DealSzType(wrapperSzType);
        }

        private void Header_MouseDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape) Close();
        }
    }
}
