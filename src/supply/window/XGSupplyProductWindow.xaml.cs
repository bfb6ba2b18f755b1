/*
 * A WPF window lets the user tick which products belong to a supply, grouped by product type. On
 * load it lists all product types, selects the first, and builds an in-memory cache of enabled
 * products once: per id in _productByIdMap and per type id in _productsByTypeIdMap. Later type
 * clicks and searches only filter that cache into _observedProducts. Every tick change is reported
 * through the _productSelect delegate, and closing is handed to the _supplyProductWindowClose
 * delegate. ShowDialog puts a shade window between the window and its original owner, and DoShow,
 * DoHide and DoClose rely on that shade existing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using ValriRa.app;
using ValriRa.confirm.window;
using ValriRa.main.window;
using ValriRa.product.model;
using ValriRa.product.service;
using ValriRa.supply.model;
using System.Collections.ObjectModel;

namespace ValriRa.supply.window
{
    /// <summary>
    /// XGSupplyProductWindow.xaml 的交互逻辑
    /// </summary>
    public partial class XGSupplyProductWindow : Window
    {
        private readonly ObservableCollection<ProductType> _observedProductTypes = new ObservableCollection<ProductType>();

        /// <summary>
        /// Each product type id maps to its wrapped products, in the order the store returned them;
        /// filled only on the first render.
        /// </summary>
        private readonly Dictionary<string, List<WrapperProductTemplate>> _productsByTypeIdMap =
            new Dictionary<string, List<WrapperProductTemplate>>();

        private readonly Dictionary<string, WrapperProductTemplate> _productByIdMap = new Dictionary<string, WrapperProductTemplate>();

        private readonly ObservableCollection<WrapperProductTemplate> _observedProducts = new ObservableCollection<WrapperProductTemplate>();
        private readonly List<WrapperProductTemplate> _wrapperProductList = new List<WrapperProductTemplate>();

        private XGProductSelectEvent _productSelect;
        private XGSupplyProductWindowCloseEvent _supplyProductWindowClose;
        private ProductType _selectedProductType;
        /// <summary>
        /// Products already in the supply, keyed by product id; those wrappers are reused so their
        /// existing tick state and order counts carry over.
        /// </summary>
        private readonly Dictionary<string, WrapperProductTemplate> _initWrapperProductTemplateMap;
        private string _searchText;
        private ShadeWindow _shadeWindow;

        public XGSupplyProductWindow(Window owner,
            Dictionary<string, WrapperProductTemplate> initWrapperProductTemplateMap,
            XGProductSelectEvent productSelect,
            XGSupplyProductWindowCloseEvent supplyProductWindowClose)
        {
            // Both callbacks are required because clicks and closing call them directly; owner and
            // the initial map are not checked here.
            if (productSelect == null || supplyProductWindowClose == null)
            {
                throw new Exception("缺少必要的参数！");
            }
            InitializeComponent();
            Owner = owner;
            _initWrapperProductTemplateMap = initWrapperProductTemplateMap;
            this._productSelect += productSelect;
            this._supplyProductWindowClose += supplyProductWindowClose;
            // The resource must be stored as a double or the unboxing cast throws. Example: a size
            // of 14 gives Height 14 × 32.3 = 452.2 and Width 452.2 × 3.3 / 2 ≈ 746.1.
            var basicFontSize = (double)Application.Current.Resources["BasicFontSize"];
            Height = basicFontSize * 32.3;
            Width = Height * 3.3 / 2;
        }


        private void HeaderGrid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            // The window does not close itself; the handler receives this window and decides
            // whether to hide or close it.
            _supplyProductWindowClose(this);
        }

        private async void DoSearch()
        {
            try
            {
                // The current type is re-filtered with the new _searchText. If no product types
                // exist, _selectedProductType is null, and the resulting exception is caught and
                // logged below.
                RetrieveProductTemplateAndRender(_selectedProductType.Id);

            }
            catch (Exception err)
            {
                App.log.Error(err.Message);
                App.log.Error(err.StackTrace);
            }


        }

        private void SearchTextBox_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // The text is read from the sender only on Return, so typing alone does not
                // filter.
                this._searchText = ((TextBox)sender).Text;
                DoSearch();

            }
        }

        private void SearchButton_Click(object sender, RoutedEventArgs e)
        {
            this._searchText = this.SearchTextBox.Text;
            DoSearch();
        }

        private void SupplyProductWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
            _retrieveProductTypeAndRender();
            ProductTypeListBox.ItemsSource = _observedProductTypes;
            ProductListBox.ItemsSource = _observedProducts;
        }

        private void _retrieveProductTypeAndRender()
        {
            _observedProductTypes.Clear();
            List<ProductType> productTypeList = ProductService.SelectAllProductTypes();
            if (productTypeList != null && productTypeList.Count > 0)
            {
                foreach (ProductType productType in productTypeList)
                {
                    _observedProductTypes.Add(productType);
                }
                // With no types, nothing is selected and the product list stays empty.
                ProductTypeListBox.SelectedIndex = 0;
                this._selectedProductType = this._observedProductTypes[0];
                this._selectedProductType.Selected = true;
                this.RetrieveProductTemplateAndRender(this._observedProductTypes[0].Id);
            }
        }

        private void RetrieveProductTemplateAndRender(string productTypeId)
        {
            _observedProducts.Clear();
            // The store is read only while the cache is empty, so later calls reuse it and only
            // re-filter.
            if (this._productByIdMap.Count == 0)
            {
                List<ProductTemplate> productTemplateList = ProductService.SelectAllProducts();
                if (productTemplateList == null || productTemplateList.Count <= 0) return;
                // The index is 1-based and counts only products that pass both filters, across all
                // types. For example, if the store returns A, a disabled B, and C, then A gets 1
                // and C gets 2.
                int index = 1;
                foreach (ProductTemplate productTemplate in productTemplateList)
                {
                    if (productTemplate.EnableFlag != 1) continue;

                    if (!productTemplate.Like(_searchText)) continue;

                    WrapperProductTemplate wrapperProductTemplate;
                    // An existing supply item keeps its wrapper but takes the current code, name,
                    // package, address, spec and enable flag from the store. It is marked ticked
                    // and gets the new index.
                    if (_initWrapperProductTemplateMap.ContainsKey(productTemplate.Id))
                    {
                        wrapperProductTemplate = _initWrapperProductTemplateMap[productTemplate.Id];
                        //更新在商品资料管理中修改的属性值
                        wrapperProductTemplate.ProductTemplate.ProductCode = productTemplate.ProductCode;
                        wrapperProductTemplate.ProductTemplate.ProductName = productTemplate.ProductName;
                        wrapperProductTemplate.ProductTemplate.ProductPackageName = productTemplate.ProductPackageName;
                        wrapperProductTemplate.ProductTemplate.ProduceAddress = productTemplate.ProduceAddress;
                        wrapperProductTemplate.ProductTemplate.ProductSpec = productTemplate.ProductSpec;

                        wrapperProductTemplate.Index = index;
                        wrapperProductTemplate.Selected = true;
                        wrapperProductTemplate.ProductTemplate.EnableFlag = productTemplate.EnableFlag;
                    }
                    else
                    {
                        wrapperProductTemplate = new WrapperProductTemplate(productTemplate) { Index = index };
                    }

                    // Dictionary.Add throws on a duplicate product id, so the store must return
                    // unique ids.
                    _productByIdMap.Add(productTemplate.Id, wrapperProductTemplate);

                    if (!_productsByTypeIdMap.ContainsKey(productTemplate.ProductTypeId))
                    {
                        _productsByTypeIdMap.Add(productTemplate.ProductTypeId, new List<WrapperProductTemplate>());
                    }
                    _productsByTypeIdMap[productTemplate.ProductTypeId].Add(wrapperProductTemplate);
                    index++;
                }
            }



            // A type with no cached products leaves the list empty, because it was cleared at the
            // start.
            if (!_productsByTypeIdMap.ContainsKey(productTypeId)) return;
            List<WrapperProductTemplate> productList = _productsByTypeIdMap[productTypeId];
            foreach (WrapperProductTemplate wrapperProductTemplate in productList)
            {
                // Filtering is repeated here because the cache is built only once, while the
                // search text changes with each search.
                if (wrapperProductTemplate.ProductTemplate.EnableFlag != 1) continue;
                if (!wrapperProductTemplate.ProductTemplate.Like(this._searchText)) continue;
                _observedProducts.Add(wrapperProductTemplate);
            }
        }

        private void ProductListBox_OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            WrapperProductTemplate selectedWrapperProductTemplate = (WrapperProductTemplate)ProductListBox.SelectedItem;
            if (selectedWrapperProductTemplate == null) return;

            // The listing-mode check comes first, so a product without one can be neither ticked
            // nor unticked by clicking its row.
            if (!IsSupplyModeValid(selectedWrapperProductTemplate.SupplyMode))
            {
                new MessageWindow("商品资料-勾选上架方式", false, false, this, MessageType.Info).ShowDialog(false, true);
                return;
            }

            if (selectedWrapperProductTemplate.Selected && selectedWrapperProductTemplate.SaleOrderCount > 0)
            {
                new MessageWindow($"商品[{selectedWrapperProductTemplate.ProductTemplate.ProductName}]已产生数据  不能删除！",
                    false, false, this, MessageType.Info).ShowDialog(false, true);
                return;
            }

            // Clicking a row toggles its tick and then notifies the owner with the changed
            // wrapper.
            selectedWrapperProductTemplate.Selected = !selectedWrapperProductTemplate.Selected;

            this._productSelect?.Invoke(selectedWrapperProductTemplate);
        }

        private bool IsSupplyModeValid(int supplyMode)
        {
            // Only listing modes 1 and 2 count as set; any other value, including 0, blocks
            // ticking.
            return supplyMode == 2 || supplyMode == 1;
        }

        public void DoShow()
        {
            // _shadeWindow is assigned only in ShowDialog, so this and DoHide must be called after
            // it.
            this._shadeWindow.Visibility = Visibility.Visible;
            this.Visibility = Visibility.Visible;
        }

        public void DoHide()
        {
            this._shadeWindow.Visibility = Visibility.Hidden;
            this.Visibility = Visibility.Hidden;
            // After ShowDialog the owner is the shade window, so Owner.Owner is the window that
            // opened this one.
            this.Owner.Owner?.Activate();
        }

        /// <summary>
        /// Because this hides Window.ShowDialog with new, the shade is only created when the call
        /// goes through an XGSupplyProductWindow reference.
        /// </summary>
        public new void ShowDialog()
        {
            this._shadeWindow = new ShadeWindow { Owner = Owner };
            this._shadeWindow.Show();
            this.Owner = this._shadeWindow;
            // The shade is owned by the original owner and this window by the shade, so the shade
            // sits between them. The call blocks until this window closes.
            base.ShowDialog();
        }

        public void DoClose()
        {
            this.Owner.Owner?.Activate();
            // Every handler is removed before the fields are nulled, and the lists are emptied so
            // the closed window keeps no product references.
            foreach (XGSupplyProductWindowCloseEvent handler in this._supplyProductWindowClose.GetInvocationList())
            {
                this._supplyProductWindowClose -= handler;
            }
            foreach (XGProductSelectEvent handler in this._productSelect.GetInvocationList())
            {
                this._productSelect -= handler;
            }
            this._productSelect = null;
            this._supplyProductWindowClose = null;
            this.ProductListBox.ItemsSource = null;
            this._observedProducts.Clear();
            this._wrapperProductList.Clear();
            this.Close();
            // Owner is the shade window here, so closing it removes the overlay after this window
            // is gone.
            this.Owner.Close();
        }

        /// <summary>
        /// Called with the wrapper whose tick state has just changed; the wrapper's Selected value
        /// tells the receiver whether it was added or removed.
        /// </summary>
        public delegate void XGProductSelectEvent(WrapperProductTemplate wrapperProductTemplate);

        /// <summary>
        /// Called with the window when the user asks to close via the close button or Escape.
        /// </summary>
        public delegate void XGSupplyProductWindowCloseEvent(XGSupplyProductWindow supplyProductWindow);

        private void AllSelectCheckBox_Click(object sender, RoutedEventArgs e)
        {
            // If the list is empty, allSelected stays true and the un-tick branch does nothing.
            // Items without a valid listing mode can't be ticked, so they don't count.
            bool allSelected = true;
            foreach (WrapperProductTemplate wrapperProductTemplate in this._observedProducts)
            {
                if (!wrapperProductTemplate.Selected && IsSupplyModeValid(wrapperProductTemplate.SupplyMode))
                {
                    allSelected = false;
                    break;
                }
            }

            // If any shown item with a valid listing mode is un-ticked, all such items get ticked.
            // Otherwise all are un-ticked except those with sale orders. Each change is reported
            // through _productSelect.
            if (!allSelected)
            {
                // Items with sale orders are already ticked or tickable, so only the listing mode
                // limits this pass.
                foreach (WrapperProductTemplate wrapperProductTemplate in this._observedProducts)
                {
                    if (wrapperProductTemplate.Selected) continue;
                    if (!IsSupplyModeValid(wrapperProductTemplate.SupplyMode)) continue;
                    wrapperProductTemplate.Selected = true;
                    this._productSelect?.Invoke(wrapperProductTemplate);
                }
            }
            else
            {
                // Each blocked name is added after a "，" separator, and Substring(1) drops the
                // first one. For example, blocked A and B give "，A，B", which is shown as "A，B".
                string productNames = "";
                foreach (WrapperProductTemplate wrapperProductTemplate in this._observedProducts)
                {
                    if (!wrapperProductTemplate.Selected) continue;
                    if (wrapperProductTemplate.SaleOrderCount > 0)
                    {
                        productNames += "，" + wrapperProductTemplate.ProductTemplate.ProductName;
                    }
                    else
                    {
                        wrapperProductTemplate.Selected = false;
                        this._productSelect?.Invoke(wrapperProductTemplate);
                    }
                }
                if (!string.IsNullOrWhiteSpace(productNames))
                {
                    new MessageWindow($"商品[{productNames.Substring(1)}]已产生数据  不能删除！",
                        false, false, this, MessageType.Info).ShowDialog(false, true);
                }
            }
        }

        private void Window_OnKeyDown(object sender, KeyEventArgs e)
        {
            // This checks the live keyboard state, not e.Key, so any key pressed while Escape is
            // held also triggers closing.
            if (Keyboard.IsKeyDown(Key.Escape))
            {
                Close_Click(null, null);
            }
        }

        private void ProductCheckBox_Click(object sender, RoutedEventArgs e)
        {
            CheckBox checkBox = (CheckBox)sender;
            // The row's Tag carries the wrapper that the checkbox represents.
            WrapperProductTemplate wrapperProductTemplate = (WrapperProductTemplate)checkBox.Tag;

            // WPF has already flipped IsChecked before Click, so each rejection below sets it back
            // to match the wrapper.
            if (checkBox.IsChecked == true)
            {
                if (!IsSupplyModeValid(wrapperProductTemplate.SupplyMode))
                {
                    new MessageWindow("商品资料-勾选上架方式", false, false, this, MessageType.Info).ShowDialog(false, true);
                    checkBox.IsChecked = false;
                    return;
                }

                wrapperProductTemplate.Selected = true;
                _productSelect?.Invoke(wrapperProductTemplate);
            }
            else
            {
                // Unlike the row click, unticking here does not check the listing mode; only sale
                // orders block it.
                if (wrapperProductTemplate.SaleOrderCount > 0)
                {
                    new MessageWindow($"商品[{wrapperProductTemplate.ProductTemplate.ProductName}]已产生数据  不能删除！",
                        false, false, this, MessageType.Info).ShowDialog(false, true);
                    checkBox.IsChecked = true;
                    return;
                }

                wrapperProductTemplate.Selected = false;
                _productSelect?.Invoke(wrapperProductTemplate);
            }
        }
        private void ProductTypeButton_Click(object sender, RoutedEventArgs e)
        {
            var productType = (ProductType)ProductTypeListBox.SelectedItem;
            // Clicking the current type again does nothing, which avoids a redundant re-filter.
            if (_selectedProductType == productType) return;
            if (_selectedProductType != null)
                _selectedProductType.Selected = false;
            _selectedProductType = productType;
            _selectedProductType.Selected = true;
            // This goes through the cached path, so switching types never reloads from the store.
            this.RetrieveProductTemplateAndRender(_selectedProductType.Id);
        }
    }
}
