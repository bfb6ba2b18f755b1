/*
 * Runs a popup for picking products: it loads product types and products through ProductService,
 * lists the types, and shows the enabled products of the selected type, filtered by the search
 * text. Each product is wrapped once and cached by id and by type id, and selection state lives on
 * those wrappers, so it survives switching types or searching. Every change to a wrapper's
 * Selected flag is reported through ProductSelect, and _isAllClicked tracks whether every listed
 * product is selected. ShowDialog must run before DoShow or DoHide, because it creates the shade
 * window they use, and DoClose closes both windows.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ValriRa.app;
using ValriRa.product.model;
using ValriRa.product.service;
using ValriRa.supply.model;

namespace ValriRa.supply.window
{
    public partial class SupplyProductWindow : Window
    {
        /// <summary>
        /// Raised with the wrapper whose Selected flag just changed, for both selecting and
        /// deselecting, so handlers read wrapper.Selected to tell which one it was.
        /// </summary>
        public delegate void ProductSelectEvent(WrapperProductTemplate wrapperProduct);

        public ProductSelectEvent ProductSelect;

        public delegate void SupplyProductWindowCloseEvent(SupplyProductWindow supplyProductWindow);

        /// <summary>
        /// Raised by the close button and by Escape; those handlers do not close the window, and
        /// closing happens only in DoClose.
        /// </summary>
        public SupplyProductWindowCloseEvent SupplyProductWindowClose;

        private ProductType _selectedProductType;

        private readonly ObservableCollection<ProductType> _observedProductTypes = new ObservableCollection<ProductType>();

        /// <summary>
        /// Filled on the first call to RetrieveProductAndRender and kept until DoClose; an empty
        /// map is the signal to load products.
        /// </summary>
        private readonly Dictionary<string, WrapperProductTemplate> _productByIdMap = new Dictionary<string, WrapperProductTemplate>();

        /// <summary>
        /// Holds the same wrapper instances as _productByIdMap, so a selection made in one type or
        /// search view is seen in every other.
        /// </summary>
        private readonly Dictionary<string, List<WrapperProductTemplate>> _productsByTypeIdMap = new Dictionary<string, List<WrapperProductTemplate>>();

        private readonly ObservableCollection<WrapperProductTemplate> _observedProducts = new ObservableCollection<WrapperProductTemplate>();

        /// <summary>
        /// Created in ShowDialog and used by DoShow and DoHide, so those need ShowDialog to have
        /// run first.
        /// </summary>
        private ValriRa.main.window.ShadeWindow _shadeWindow;

        /// <summary>
        /// Whether every listed product is selected; AllSelectCheckBox_Click decides its direction
        /// from this flag, not from the checkbox.
        /// </summary>
        private bool _isAllClicked = false;

        /// <summary>
        /// Null until the user searches; it is passed to ProductTemplate.Like as it is.
        /// </summary>
        private string _searchText;
        
        public SupplyProductWindow(Window owner)
        {
            InitializeComponent();

            Owner = owner;

            // The resource must hold a double or the unboxing cast throws. For example, with a
            // font size of 12, Height = 12 * 34.25 + 1 = 412 and Width = 412 * 3.3 / 2 = 679.8.
            double basicFontSize = (double) Application.Current.Resources["BasicFontSize"];
            Height = basicFontSize * 34.25 + 1;
            Width = Height * 3.3 / 2;
        }

        private void HeaderGrid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            SupplyProductWindowClose?.Invoke(this);
        }

        private void SupplyProductWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
            // Fills the collections before binding them, so the list boxes read filled data when
            // they first render.
            _retrieveProductTypeAndRender();

            ProductTypeListBox.ItemsSource = _observedProductTypes;
            ProductListBox.ItemsSource = _observedProducts;
        }

        private void _retrieveProductTypeAndRender()
        {
            _observedProductTypes.Clear();

            List<ProductType> allProductTypes = ProductService.SelectAllProductTypes();
            // With no types, no products are loaded and _selectedProductType stays null.
            if (allProductTypes == null || allProductTypes.Count <= 0) return;

            foreach (ProductType anyProductType in allProductTypes)
            {
                _observedProductTypes.Add(anyProductType);
            }

            // Marks the first type in the list box and on the model, then shows that type's
            // products.
            ProductTypeListBox.SelectedIndex = 0;
            _selectedProductType = _observedProductTypes[0];
            _selectedProductType.Selected = true;

            RetrieveProductAndRender(_observedProductTypes[0].Id);
        }
        
        /// <summary>
        /// Clears the visible list and refills it from the cache with the enabled products of one
        /// type that match _searchText, then recomputes the select-all state.
        /// </summary>
        private void RetrieveProductAndRender(string productTypeId)
        {
            _observedProducts.Clear();
            // Loads all products on the first call only; later calls reuse the cache, so products
            // added after that are not seen.
            if (_productByIdMap.Count == 0)
            {
                List<ProductTemplate> products = ProductService.SelectAllProducts();
                if (products != null && products.Count != 0)
                {
                    foreach (ProductTemplate anyProduct in products)
                    {
                        WrapperProductTemplate wrapperProduct = new WrapperProductTemplate(anyProduct);
                        // Dictionary.Add throws if two products share an id.
                        _productByIdMap.Add(anyProduct.Id, wrapperProduct);
                        if (!_productsByTypeIdMap.ContainsKey(anyProduct.ProductTypeId))
                        {
                            _productsByTypeIdMap.Add(anyProduct.ProductTypeId, new List<WrapperProductTemplate>());
                        }
                        _productsByTypeIdMap[anyProduct.ProductTypeId].Add(wrapperProduct);
                    }
                }
            }

            if (!_productsByTypeIdMap.ContainsKey(productTypeId))
            {
                // A type with no products clears the select-all state.
                SetAllCheck(false);
            }
            else
            {
                List<WrapperProductTemplate> products = _productsByTypeIdMap[productTypeId];
                bool all = true;
                // Numbers only the products that are shown. For example, with three enabled
                // products where the middle one fails the search, the shown ones get 1 and 2.
                int index = 1;
                foreach (WrapperProductTemplate anyProduct in products)
                {
                    WrapperProductTemplate wrapperProduct = anyProduct;
                    // Products whose EnableFlag is not 1 are skipped and do not affect the
                    // all-selected result.
                    if (wrapperProduct.ProductTemplate.EnableFlag == 1)
                    {
                        if (!wrapperProduct.ProductTemplate.Like(_searchText))
                        {
                            continue;
                        }
                        _observedProducts.Add(wrapperProduct);
                        wrapperProduct.Index = index++;
                        if (!wrapperProduct.Selected)
                        {
                            all = false;
                        }
                    }
                }

                // A type with an empty product list reports false.
                if (products.Count == 0)
                {
                    all = false;
                }
                SetAllCheck(all);
            }
        }

        private void ProductTypeButton_Click(object sender, RoutedEventArgs e)
        {
            var pt = (ProductType)ProductTypeListBox.SelectedItem;
            // Clicking the type that is already current does nothing, so its list and search
            // result are not rebuilt.
            if (_selectedProductType == pt)
                return;

            if (_selectedProductType != null)
                _selectedProductType.Selected = false;

            _selectedProductType = pt;
            _selectedProductType.Selected = true;
            RetrieveProductAndRender(_selectedProductType.Id);
        }

        private void ProductListBox_OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Clicking a row toggles that product. SelectedItem is null when the click does not
            // select an item.
            WrapperProductTemplate wrapperProduct = (WrapperProductTemplate) ProductListBox.SelectedItem;
            if (wrapperProduct == null) return;

            wrapperProduct.Selected = !wrapperProduct.Selected;
            
            if (ProductSelect != null)
            {
                ProductSelect(wrapperProduct);
            }

            // Recomputes select-all over the visible list and stops at the first unselected
            // product.
            bool all = true;
            foreach (WrapperProductTemplate t in _observedProducts)
            {
                if (!t.Selected)
                {
                    all = false;
                    break;
                }
            }
            SetAllCheck(all);
        }

        public void DoShow()
        {
            _shadeWindow.Visibility = Visibility.Visible;
            Visibility = Visibility.Visible;

            bool all = true;
            // Recomputes the select-all state when the window is shown again; an empty list gives
            // false.
            if (_observedProducts.Count == 0)
            {
                all = false;
            }
            else
            {
                foreach (WrapperProductTemplate t in _observedProducts)
                {
                    if (!t.Selected)
                    {
                        all = false;
                        break;
                    }
                }
            }

            SetAllCheck(all);
        }

        public void DoHide()
        {
            _shadeWindow.Visibility = Visibility.Hidden;
            Visibility = Visibility.Hidden;
        }

        public void ShowDialog()
        {
            // The shade is owned by the original owner and shown first, then this window is moved
            // under the shade, so the shade sits between the two windows.
            _shadeWindow = new ValriRa.main.window.ShadeWindow
            {
                Owner = Owner
            };
            _shadeWindow.Show();

            Owner = _shadeWindow;
            // Blocks until this window closes.
            base.ShowDialog();
        }

        public void DoClose()
        {
            // After ShowDialog, Owner is the shade, so Owner.Owner is the original window, and it
            // is activated so it gets focus back.
            var parent = Owner.Owner;
            parent?.Activate();

            // Unbinds the lists, empties the caches and drops subscribers before closing this
            // window and then the shade.
            ProductTypeListBox.ItemsSource = null;
            ProductListBox.ItemsSource = null;

            _observedProductTypes.Clear();
            _observedProducts.Clear();
            _productByIdMap.Clear();
            _productsByTypeIdMap.Clear();

            SupplyProductWindowClose = null;
            ProductSelect = null;
            Close();
            Owner.Close();
        }

        private void SetAllCheck(bool check)
        {
            _isAllClicked = check;
        }

        private void AllSelectCheckBox_Click(object sender, RoutedEventArgs e)
        {
            bool selected;
            // Toggles relative to the tracked state: if all were selected, everything is
            // deselected, otherwise everything is selected.
            if (_isAllClicked)
            {
                selected = false;
                SetAllCheck(false);
            }
            else
            {
                selected = true;
                SetAllCheck(true);
            }

            if (selected)
            {
                // Only products in the current type and search are changed, and ProductSelect
                // fires only for those whose state actually changes.
                foreach (WrapperProductTemplate t in _observedProducts)
                {
                    WrapperProductTemplate wrapperProduct = t;
                    if (wrapperProduct.Selected) continue;

                    wrapperProduct.Selected = true;
                    if (ProductSelect != null)
                    {
                        ProductSelect(wrapperProduct);
                    }
                }
            }
            else
            {
                foreach (WrapperProductTemplate t in _observedProducts)
                {
                    WrapperProductTemplate wrapperProduct = t;
                    if (!wrapperProduct.Selected) continue;

                    wrapperProduct.Selected = false;
                    if (ProductSelect != null)
                    {
                        ProductSelect(wrapperProduct);
                    }
                }
            }
        }

        private void Window_OnKeyDown(object sender, KeyEventArgs e)
        {
            // Reads the current keyboard state instead of e.Key.
            if (Keyboard.IsKeyDown(Key.Escape))
            {
                // Takes the same path as the close button and only raises
                // SupplyProductWindowClose.
                Close_Click(null, null);
            }
        }

        private void ProductCheckBox_Click(object sender, RoutedEventArgs e)
        {
            CheckBox checkBox = (CheckBox) sender;
            // The checkbox's Tag holds the wrapper for its row; the cast throws if it holds
            // anything else.
            WrapperProductTemplate parent = (WrapperProductTemplate) checkBox.Tag;

            if (checkBox.IsChecked == true)
            {
                parent.Selected = true;
                if (ProductSelect != null)
                {
                    ProductSelect(parent);
                }

                // Checking one product may complete the set, so select-all is recomputed;
                // unchecking always clears it.
                bool all = true;
                foreach (WrapperProductTemplate t in _observedProducts)
                {
                    if (!t.Selected)
                    {
                        all = false;
                    }
                }
                SetAllCheck(all);
            }
            else
            {
                parent.Selected = false;
                if (ProductSelect != null)
                {
                    ProductSelect(parent);
                }

                SetAllCheck(false);
            }
        }

        private void SearchTextBox_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Every keystroke filters the list again.
                _searchText = ((TextBox) sender).Text;
                DoSearch();
            }
            catch (Exception exception)
            {
                App.log.Error(exception.Message);
                App.log.Error(exception.StackTrace);
            }
        }

        private async void DoSearch()
        {
            try
            {
                // Errors here are logged, not thrown, including the case where no type is
                // selected.
                RetrieveProductAndRender(_selectedProductType.Id);
            }
            catch (Exception exception)
            {
                App.log.Error(exception.Message);
                App.log.Error(exception.StackTrace);
            }
        }

        private void SearchTextBox_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                _searchText = ((TextBox) sender).Text;
                DoSearch();
            }
        }

        private void SearchButton_Click(object sender, RoutedEventArgs e)
        {
            _searchText = SearchTextBox.Text;
            DoSearch();
        }

        private void RemoveSearchText_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Detaches the handler so that clearing Text does not render a second time; it is
                // attached again after the render.
                SearchTextBox.TextChanged -= SearchTextBox_OnTextChanged;

                _searchText = "";
                SearchTextBox.Text = "";
                RetrieveProductAndRender(_selectedProductType.Id);

                SearchTextBox.TextChanged += SearchTextBox_OnTextChanged;
            }
            catch (Exception exception)
            {
                App.log.Error(exception.Message);
                App.log.Error(exception.StackTrace);
            }
        }
    }
}
