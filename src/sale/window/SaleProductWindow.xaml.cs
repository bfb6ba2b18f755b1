/*
 * Collects the count, weight, price and optional extra, peel and basket figures for one cart
 * product in a modal dialog, checks them, and writes them back onto that CartProduct. The
 * constructor sizes the window from the shared BasicFontSize resource, binds the main panel to a
 * SaleProductWindowModel and relabels the basket texts for SaleFunc 2. Callers must open it
 * through this class's own ShowDialog, which puts a ShadeWindow between the dialog and its owner;
 * DoClose depends on that layering when it closes the shade and reactivates the window beneath.
 * Confirm_OnClick validates, may ask about low stock, copies the model onto the cart product,
 * invokes the confirm callback and then closes. Checkbox and text-change handlers attached in
 * Window_OnLoaded keep the bottom panel height and the inventory limit in step while the user
 * types.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ValriRa.common.byenum;
using ValriRa.common.utils;
using ValriRa.confirm.window;
using ValriRa.main.window;
using ValriRa.product.window;
using ValriRa.sale.model;
using ValriRa.vip.model;

namespace ValriRa.sale.window
{
    public partial class SaleProductWindow : Window
    {
        /// <summary>
        /// Receives the same CartProduct instance passed to the constructor, after Confirm_OnClick
        /// has overwritten its price, count, weight and extra, peel and basket fields.
        /// </summary>
        public delegate void ConfirmClickEvent(CartProduct cartProduct);

        /// <summary>
        /// Raised by DoClose on every exit path (confirm, cancel, Escape and the price-settings
        /// button), after both this window and the shade have been closed.
        /// </summary>
        public delegate void CloseClickEvent();

        private readonly ConfirmClickEvent _confirmClick;
        private readonly CloseClickEvent _closeClick;
        private readonly SaleProductWindowModel _saleProductWindowModel;
        private readonly CartProduct _cartProduct;
        /// <summary>
        /// The BasicFontSize resource, used as the unit for every size on this window: width 45
        /// units, base height 22 units, and 4 units for each row of the bottom panel.
        /// </summary>
        private readonly double _basicFontWidth;
        private readonly double _baseHeight;
        /// <summary>
        /// Number of optional sections (extra, peel, basket) currently enabled, from 0 to 3; it
        /// drives the bottom panel height and is kept in step by the checkbox handlers.
        /// </summary>
        private int _bottomCount;
        private readonly bool _allowResetPrice;
        private readonly SaleTenantConfig _saleTenantConfig;
        /// <summary>
        /// Set only by ShowDialog; after that it is also the window's Owner, which is what DoClose
        /// closes.
        /// </summary>
        private ShadeWindow _shadeWindow;

        public SaleProductWindow(Window owner, Vip vip, CartProduct cartProduct, SaleTenantConfig saleTenantConfig, bool allowResetPrice, ConfirmClickEvent confirmClickEvent, CloseClickEvent closeClickEvent)
        {
            // Only these three arguments are checked; vip may be null and is then shown as a
            // temporary customer, and closeClickEvent may be null because DoClose tests it before
            // calling.
            if (confirmClickEvent == null || owner == null || cartProduct == null)
            {
                throw new Exception("缺少必要的参数！");
            }

            InitializeComponent();
            Owner = owner;
            // With a font size of 14, Width = 630 and the base height = 308.
            _basicFontWidth = (double)Application.Current.Resources["BasicFontSize"];
            Width = _basicFontWidth * 45;
            Height = _baseHeight = _basicFontWidth * 22;
            // Centres the window horizontally within the left 78% of the primary screen; on a 1920
            // px wide screen with Width 630 that gives (1497.6 - 630) / 2 = 433.8.
            Left = (SystemParameters.PrimaryScreenWidth * 0.78 - Width) / 2;
            Top = (SystemParameters.PrimaryScreenHeight - Height) / 2;

            _confirmClick = confirmClickEvent;
            _closeClick = closeClickEvent;
            _cartProduct = cartProduct;
            _allowResetPrice = allowResetPrice;
            _saleTenantConfig = saleTenantConfig;

            // A missing SupplierRole falls back to the default value of its type through
            // GetValueOrDefault.
            _saleProductWindowModel = new SaleProductWindowModel(cartProduct, cartProduct.Product.SupplierRole.GetValueOrDefault(), saleTenantConfig);
            MainPanel.DataContext = _saleProductWindowModel;
            VipNameTextBlock.Text = "客户:" + (vip == null ? "临时客户" : vip.VipName);

            // For products sold by package, the price label and box move to grid row 3 of their
            // layout.
            if (cartProduct.Product.IsSaleByPackage.GetValueOrDefault())
            {
                PriceTitle.SetValue(Grid.RowProperty, 3);
                ProductPriceTextBox.SetValue(Grid.RowProperty, 3);
            }

            // Each optional section takes half the window width less a 40 px margin; at Width 630
            // that is (630 - 40) / 2 = 295.
            ExtraGrid.Width = BasketGrid.Width = PeelGrid.Width = (Width - 40) / 2;

            if (_saleProductWindowModel.BasketFlag) _bottomCount++;
            if (_saleProductWindowModel.ExtraFlag) _bottomCount++;
            if (_saleProductWindowModel.PeelFlag) _bottomCount++;
            // One or two enabled sections fit in one row and three need two; with font size 14 and
            // all three enabled the panel is 14 × 2 × 4 = 112, so Height becomes 308 + 112 = 420.
            BottomPanel.Height = _basicFontWidth * (_bottomCount == 3 ? 2 : _bottomCount > 0 ? 1 : 0) * 4;
            Height = _baseHeight + BottomPanel.Height;

            // SaleFunc 2 relabels the basket and deposit texts for returning baskets; every other
            // mode instead takes the extra-item label from the current SaleWindow.
            if (cartProduct.SaleFunc == 2)
            {
                BasketCheckBox.Content = "退筐";
                SyTyMoneyTitle.Text = "退押:";
                SyTyMoneyTitle2.Text = "退筐";
                SyTyMoneyTitle3.Text = "填写退筐个数";
                SyTyMoneyTitle4.Text = "填写退筐单价";
            }
            else
            {
                string extraName = SaleWindow.Current.GetExtraName();
                ExtraCheckBox.Content = extraName;
                ExtraTextBlock.Text = extraName + ":";
                ExtraCountTitle.Text = extraName + "个数";
                ExtraPriceTitle.Text = extraName + "单价";
            }
        }

        /// <summary>
        /// Checks the fields in a fixed order: count (package products), weight (weight products),
        /// price, then extra, peel and basket when enabled. The first failure shows an info
        /// message, focuses the offending box and returns without changing the cart product.
        /// </summary>
        private void Confirm_OnClick(object sender, RoutedEventArgs e)
        {
            if (_cartProduct.Product.IsSupplyByPackage.GetValueOrDefault())
            {
                if (string.IsNullOrWhiteSpace(_saleProductWindowModel.ProductCountAsString))
                {
                    new MessageWindow("请填写件数！", false, false, this, MessageType.Info).ShowDialog(false, true, 0d);
                    ProductCountTextBox.Focus();
                    return;
                }
                if (_saleProductWindowModel.ProductCount <= 0)
                {
                    new MessageWindow("件数不能为0！", false, false, this, MessageType.Info).ShowDialog(false, true, 0d);
                    ProductCountTextBox.Focus();
                    return;
                }
            }

            if (_cartProduct.Product.IsSaleByWeight.GetValueOrDefault())
            {
                if (string.IsNullOrWhiteSpace(_saleProductWindowModel.ProductWeightAsString))
                {
                    new MessageWindow("请填写过称重量！", false, false, this, MessageType.Info).ShowDialog(false, true, 0d);
                    ProductWeightTextBox.Focus();
                    return;
                }
                if (_saleProductWindowModel.ProductWeight <= 0)
                {
                    new MessageWindow("过称重量不能为0！", false, false, this, MessageType.Info).ShowDialog(false, true, 0d);
                    ProductWeightTextBox.Focus();
                    return;
                }
            }

            if (string.IsNullOrWhiteSpace(_saleProductWindowModel.ProductPriceAsString))
            {
                new MessageWindow("请填写价格！", false, false, this, MessageType.Info).ShowDialog(false, true, 0d);
                ProductPriceTextBox.Focus();
                return;
            }
            if (_saleProductWindowModel.ProductPrice <= 0)
            {
                new MessageWindow("价格不能为0！", false, false, this, MessageType.Info).ShowDialog(false, true, 0d);
                ProductPriceTextBox.Focus();
                return;
            }

            // For the optional sections only an exact zero is rejected, while the product count,
            // weight and price above reject any value up to and including zero.
            if (_saleProductWindowModel.ExtraFlag)
            {
                if (string.IsNullOrWhiteSpace(_saleProductWindowModel.ExtraCountAsString))
                {
                    new MessageWindow("请填写" + ExtraCheckBox.Content + "个数！", false, false, this, MessageType.Info).ShowDialog(false, true, 0d);
                    ExtraCountTextBox.Focus();
                    return;
                }
                if (_saleProductWindowModel.ExtraCount == 0)
                {
                    new MessageWindow(ExtraCheckBox.Content + "个数不能为0！", false, false, this, MessageType.Info).ShowDialog(false, true, 0d);
                    ExtraCountTextBox.Focus();
                    return;
                }
                if (string.IsNullOrWhiteSpace(_saleProductWindowModel.ExtraPriceAsString))
                {
                    new MessageWindow("请填写" + ExtraCheckBox.Content + "单价！", false, false, this, MessageType.Info).ShowDialog(false, true, 0d);
                    ExtraPriceTextBox.Focus();
                    return;
                }
                if (_saleProductWindowModel.ExtraPrice == 0)
                {
                    new MessageWindow(ExtraCheckBox.Content + "单价不能为0！", false, false, this, MessageType.Info).ShowDialog(false, true, 0d);
                    ExtraPriceTextBox.Focus();
                    return;
                }
            }

            if (_saleProductWindowModel.PeelFlag)
            {
                if (string.IsNullOrWhiteSpace(_saleProductWindowModel.PeelCountAsString))
                {
                    new MessageWindow("请填写去皮个数！", false, false, this, MessageType.Info).ShowDialog(false, true, 0d);
                    PeelCountTextBox.Focus();
                    return;
                }
                if (_saleProductWindowModel.PeelCount == 0)
                {
                    new MessageWindow("去皮个数不能为0！", false, false, this, MessageType.Info).ShowDialog(false, true, 0d);
                    PeelCountTextBox.Focus();
                    return;
                }
                if (string.IsNullOrWhiteSpace(_saleProductWindowModel.UnitPeelWeightAsString))
                {
                    new MessageWindow("请填写单个皮重！", false, false, this, MessageType.Info).ShowDialog(false, true, 0d);
                    UnitPeelWeightTextBox.Focus();
                    return;
                }
                if (_saleProductWindowModel.UnitPeelWeight == 0)
                {
                    new MessageWindow("单个皮重不能为0！", false, false, this, MessageType.Info).ShowDialog(false, true, 0d);
                    UnitPeelWeightTextBox.Focus();
                    return;
                }
            }

            // The basket check covers the count and whether a unit price was entered, but does not
            // reject a unit price of zero.
            if (_saleProductWindowModel.BasketFlag)
            {
                if (string.IsNullOrWhiteSpace(_saleProductWindowModel.BasketCountAsString))
                {
                    new MessageWindow("请填写押筐个数！", false, false, this, MessageType.Info).ShowDialog(false, true, 0d);
                    BasketCountTextBox.Focus();
                    return;
                }
                if (_saleProductWindowModel.BasketCount == 0)
                {
                    new MessageWindow("押筐个数不能为0！", false, false, this, MessageType.Info).ShowDialog(false, true, 0d);
                    BasketCountTextBox.Focus();
                    return;
                }
                if (string.IsNullOrWhiteSpace(_saleProductWindowModel.UnitBasketPriceAsString))
                {
                    new MessageWindow("请填写押筐单价！", false, false, this, MessageType.Info).ShowDialog(false, true, 0d);
                    UnitBasketPriceTextBox.Focus();
                    return;
                }
            }

            // Net weight must stay positive: a gross weight of 10 with a peel weight of 10 is
            // rejected here, because Weight below is written as gross minus peel.
            if (_saleProductWindowModel.PeelFlag && _saleProductWindowModel.PeelWeight >= _saleProductWindowModel.ProductWeight)
            {
                new MessageWindow("商品过称重量必须大于皮重！", false, false, this, MessageType.Info).ShowDialog(false, true, 0d);
                ProductWeightTextBox.Focus();
                return;
            }

            // When NegativePrompt is on, a sale (SaleFunc 1) that exceeds book stock asks for
            // confirmation once per cart product; IsNegativeConfirmed then skips the question on
            // later edits of the same item.
            if (_saleTenantConfig.NegativePrompt)
            {
                if (_cartProduct.Product.IsSupplyByPackage.GetValueOrDefault())
                {
                    if (_cartProduct.SaleFunc == 1 && !_cartProduct.IsNegativeConfirmed && _saleProductWindowModel.ProductCount > _cartProduct.Product.InventoryCount.GetValueOrDefault())
                    {
                        bool isConfirmed = false;
                        // ShowDialog blocks until the choice window closes, so isConfirmed has
                        // been set by the ConfirmButtonClick lambda, if at all, before it is read.
                        MessageWindow messageWindow = new MessageWindow("账面库存不足 是否继续？", true, false, this, MessageType.Choice);
                        messageWindow.ConfirmButtonClick += () => isConfirmed = true;
                        messageWindow.ShowDialog(false, true, 0d);
                        if (!isConfirmed)
                        {
                            ProductCountTextBox.SelectionStart = ProductCountTextBox.Text.Length;
                            ProductCountTextBox.Focus();
                            return;
                        }
                        _cartProduct.IsNegativeConfirmed = true;
                    }
                }
                else if (_cartProduct.SaleFunc == 1 && !_cartProduct.IsNegativeConfirmed && !string.IsNullOrWhiteSpace(_saleProductWindowModel.ProductWeightAsString)
                         && _saleProductWindowModel.ProductWeight > _cartProduct.Product.InventoryWeight.GetValueOrDefault())
                {
                    bool isConfirmed = false;
                    MessageWindow messageWindow = new MessageWindow("账面库存不足 是否继续？", true, false, this, MessageType.Choice);
                    messageWindow.ConfirmButtonClick += () => isConfirmed = true;
                    messageWindow.ShowDialog(false, true, 0d);
                    if (!isConfirmed)
                    {
                        ProductWeightTextBox.SelectionStart = ProductWeightTextBox.Text.Length;
                        ProductWeightTextBox.Focus();
                        return;
                    }
                    _cartProduct.IsNegativeConfirmed = true;
                }
            }

            _cartProduct.Price = _saleProductWindowModel.ProductPrice;
            _cartProduct.Count = _saleProductWindowModel.ProductCount;
            // Stores net weight, e.g. gross 50 with peel weight 3 gives 47.
            _cartProduct.Weight = _saleProductWindowModel.ProductWeight - _saleProductWindowModel.PeelWeight;
            _cartProduct.EnableBasket = _saleProductWindowModel.BasketFlag;
            // Counts and money totals are zeroed for disabled sections, while the unit prices and
            // unit peel weight are copied whatever the flag.
            _cartProduct.BasketCount = _cartProduct.EnableBasket ? _saleProductWindowModel.BasketCount : 0;
            _cartProduct.BasketPrice = _saleProductWindowModel.BasketPrice;
            _cartProduct.BasketMoney = _cartProduct.EnableBasket ? _saleProductWindowModel.BasketMoney : 0m;
            _cartProduct.EnableExtra = _saleProductWindowModel.ExtraFlag;
            _cartProduct.ExtraCount = _saleProductWindowModel.ExtraFlag ? _saleProductWindowModel.ExtraCount : 0;
            _cartProduct.ExtraPrice = _saleProductWindowModel.ExtraPrice;
            _cartProduct.ExtraMoney = _saleProductWindowModel.ExtraFlag ? _saleProductWindowModel.ExtraMoney : 0m;
            _cartProduct.EnablePeel = _saleProductWindowModel.PeelFlag;
            _cartProduct.PeelCount = _cartProduct.EnablePeel ? _saleProductWindowModel.PeelCount : 0;
            _cartProduct.UnitPeelWeight = _saleProductWindowModel.UnitPeelWeight;
            _cartProduct.PeelWeight = _cartProduct.EnablePeel ? _saleProductWindowModel.PeelWeight : 0m;

            if (_cartProduct.Product.IsSupplyByPackage.GetValueOrDefault())
            {
                // For a return (SaleFunc 2) the selected quantity is stored negated, e.g. 5
                // becomes -5.
                _cartProduct.Product.SelectedCount = _cartProduct.SaleFunc == 2 ? -_saleProductWindowModel.ProductCount : _saleProductWindowModel.ProductCount;
            }
            else if (_cartProduct.Product.IsSupplyByWeight.GetValueOrDefault())
            {
                _cartProduct.Product.SelectedWeight = _cartProduct.SaleFunc == 2 ? -_saleProductWindowModel.ProductWeight : _saleProductWindowModel.ProductWeight;
            }

            if (_confirmClick != null)
            {
                _confirmClick(_cartProduct);
            }
            DoClose();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            DoClose();
        }

        /// <summary>
        /// Relies on ShowDialog having made the shade window the Owner, so Owner.Owner is the
        /// window that opened the dialog. That window is activated before the closes so focus goes
        /// back to it, then the dialog and the shade are closed and the close callback runs last.
        /// </summary>
        private void DoClose()
        {
            Window ownerOfOwner = Owner.Owner;
            if (ownerOfOwner != null)
            {
                ownerOfOwner.Activate();
            }
            Close();
            Owner.Close();
            if (_closeClick != null)
            {
                _closeClick();
            }
        }

        /// <summary>
        /// Hides Window.ShowDialog with new, so a call made through a plain Window reference
        /// bypasses the shade and leaves Owner as the opener, which DoClose would then close.
        /// </summary>
        public new void ShowDialog()
        {
            // The shade is owned by the opener and then becomes this window's owner, placing it
            // between the two while the dialog is modal.
            _shadeWindow = new ShadeWindow { Owner = Owner };
            _shadeWindow.Show();
            Owner = _shadeWindow;
            base.ShowDialog();
        }

        private void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
        }

        /// <summary>
        /// Leaves CanExecute at its default of false and marks the query handled, so the commands
        /// bound to this handler report themselves unavailable and the query routes no further.
        /// </summary>
        private void CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.Handled = true;
        }

        private void HeaderGrid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        /// <summary>
        /// Reads the live key state rather than e.Key. Key presses that text boxes or the confirm
        /// button mark as handled do not reach this handler, so Enter is not acted on twice.
        /// </summary>
        private void Window_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (Keyboard.IsKeyDown(Key.Return))
            {
                Confirm_OnClick(null, null);
            }
            else if (Keyboard.IsKeyDown(Key.Escape))
            {
                DoClose();
            }
        }

        /// <summary>
        /// The checkbox handlers are attached only here, after the constructor has counted the
        /// sections that start enabled, so _bottomCount moves from that starting value. The live
        /// stock limit is added only when negative stock is not allowed and the mode is a sale
        /// (SaleFunc 1).
        /// </summary>
        private void Window_OnLoaded(object sender, RoutedEventArgs e)
        {
            ProductCountTextBox.Focus();
            PeelCheckBox.Checked += EnableFunc_OnChecked;
            PeelCheckBox.Unchecked += EnableFunc_OnUnChecked;
            BasketCheckBox.Checked += EnableFunc_OnChecked;
            BasketCheckBox.Unchecked += EnableFunc_OnUnChecked;
            ExtraCheckBox.Checked += EnableFunc_OnChecked;
            ExtraCheckBox.Unchecked += EnableFunc_OnUnChecked;

            if (!_saleTenantConfig.AllowNegative && _cartProduct.SaleFunc == 1)
            {
                if (_cartProduct.Product.IsSupplyByPackage.GetValueOrDefault())
                {
                    ProductCountTextBox.TextChanged += ProductCountTextBox_OnTextChanged;
                }
                else
                {
                    ProductWeightTextBox.TextChanged += ProductWeightTextBox_OnTextChanged;
                }
            }
        }

        /// <summary>
        /// Enter moves focus along count, weight and price: weight is skipped when hidden, and when
        /// the price box is disabled Enter on weight confirms directly. Enter in any other box
        /// using this handler is still marked handled without acting.
        /// </summary>
        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (!Keyboard.IsKeyDown(Key.Return))
            {
                return;
            }

            if (Equals(sender, ProductCountTextBox))
            {
                if (ProductWeightTextBox.IsVisible)
                {
                    ProductWeightTextBox.Focus();
                }
                else
                {
                    ProductPriceTextBox.Focus();
                }
            }
            else if (Equals(sender, ProductWeightTextBox))
            {
                if (ProductPriceTextBox.IsEnabled)
                {
                    ProductPriceTextBox.Focus();
                }
                else
                {
                    Confirm_OnClick(null, null);
                }
            }
            else if (Equals(sender, ProductPriceTextBox))
            {
                Confirm_OnClick(null, null);
            }
            e.Handled = true;
        }

        /// <summary>
        /// Allowed only in sale mode, when the opener permits a price reset and the user has the
        /// ProductPriceEdit permission; each refusal shows a message or returns without closing.
        /// </summary>
        private void SalePriceSetting_OnClick(object sender, RoutedEventArgs e)
        {
            if (_cartProduct.SaleFunc != 1)
            {
                new MessageWindow("请至销售模式操作！", false, false, this, MessageType.Info).ShowDialog(false, true, 0d);
                return;
            }
            if (!_allowResetPrice)
            {
                new MessageWindow("请先完成当前销售操作！", false, false, this, MessageType.Info).ShowDialog(false, true, 0d);
                return;
            }
            if (!PermissionEnum.Check(PermissionEnum.ProductPriceEdit, this, true))
            {
                return;
            }

            // Built before DoClose, taking Owner.Owner while the shade is still this window's
            // owner; it is shown modally only after this dialog, the shade and the close callback
            // have finished.
            SalePriceSettingWindow salePriceSettingWindow = new SalePriceSettingWindow(Owner.Owner, _cartProduct.Product, false);
            DoClose();
            salePriceSettingWindow.ShowDialog();
        }

        /// <summary>
        /// Unlike Window_OnKeyDown this tests e.Key, and it marks Enter handled so the window-level
        /// handler does not confirm again.
        /// </summary>
        private void Confirm_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Return)
            {
                return;
            }
            Confirm_OnClick(null, null);
            e.Handled = true;
        }

        private void ProductCountTextBox_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            CheckInventory();
        }

        private void ProductWeightTextBox_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            CheckInventory();
        }

        /// <summary>
        /// Returns true for anything but sale mode. When the count (package supply) or weight
        /// (weight supply) exceeds book stock, it shows a message and resets the box to the stock
        /// on hand. For example, with 12 in stock, typing 15 leaves the count at 12. The bool
        /// result is not used by the two TextChanged callers.
        /// </summary>
        private bool CheckInventory()
        {
            if (_cartProduct.SaleFunc != 1)
            {
                return true;
            }

            if (!_saleTenantConfig.AllowNegative && _saleProductWindowModel.ProductCount > 0 && _cartProduct.Product.IsSupplyByPackage.GetValueOrDefault()
                && _saleProductWindowModel.ProductCount > _cartProduct.Product.InventoryCount.GetValueOrDefault())
            {
                // The handler is removed while the text is reset, because writing through the
                // bound model property changes the box's text and would run this check again; it
                // is re-added once the reset is done.
                ProductCountTextBox.TextChanged -= ProductCountTextBox_OnTextChanged;
                new MessageWindow("账面库存已不足！", false, false, this, MessageType.Info).ShowDialog(false, true, 0d);
                _saleProductWindowModel.ProductCountAsString = MathCalculateUtil.ToString(_cartProduct.Product.InventoryCount.GetValueOrDefault(), "0.####");
                ProductCountTextBox.Focus();
                ProductCountTextBox.SelectionStart = ProductCountTextBox.Text.Length;
                ProductCountTextBox.TextChanged += ProductCountTextBox_OnTextChanged;
                return false;
            }

            if (!_saleTenantConfig.AllowNegative && _saleProductWindowModel.ProductWeight > 0 && _cartProduct.Product.IsSupplyByWeight.GetValueOrDefault()
                && _saleProductWindowModel.ProductWeight > _cartProduct.Product.InventoryWeight.GetValueOrDefault())
            {
                ProductWeightTextBox.TextChanged -= ProductWeightTextBox_OnTextChanged;
                new MessageWindow("账面库存已不足！", false, false, this, MessageType.Info).ShowDialog(false, true, 0d);
                // Negative book weight resets the box to 0 rather than to a negative figure.
                if (_cartProduct.Product.InventoryWeight.GetValueOrDefault() < 0)
                {
                    _saleProductWindowModel.ProductWeightAsString = "0";
                }
                else
                {
                    _saleProductWindowModel.ProductWeightAsString = MathCalculateUtil.ToString(_cartProduct.Product.InventoryWeight.GetValueOrDefault(), "0.####");
                }
                ProductWeightTextBox.Focus();
                ProductWeightTextBox.SelectionStart = ProductWeightTextBox.Text.Length;
                ProductWeightTextBox.TextChanged += ProductWeightTextBox_OnTextChanged;
                return false;
            }

            return true;
        }

        /// <summary>
        /// The checkbox Tag selects the section: "1" extra, "2" peel, "3" basket. Enabling one
        /// pre-fills its count from the product count when a count has been entered, and leaves it
        /// blank otherwise.
        /// </summary>
        private void EnableFunc_OnChecked(object sender, RoutedEventArgs e)
        {
            CheckBox checkBox = sender as CheckBox;
            if (checkBox == null)
            {
                return;
            }

            string tag = checkBox.Tag.ToString();
            if (tag == "1")
            {
                _saleProductWindowModel.ExtraFlag = true;
                if (string.IsNullOrWhiteSpace(_saleProductWindowModel.ProductCountAsString))
                {
                    if (string.IsNullOrWhiteSpace(_saleProductWindowModel.ExtraCountAsString))
                    {
                        _saleProductWindowModel.ExtraCountAsString = "";
                    }
                }
                else
                {
                    // Convert.ToInt32 rounds a fractional count to the nearest whole number, ties
                    // to even, so 2.5 gives 2 and 3.5 gives 4.
                    int productCount = Convert.ToInt32(_saleProductWindowModel.ProductCount);
                    if (_saleProductWindowModel.ExtraCount != productCount)
                    {
                        _saleProductWindowModel.ExtraCountAsString = Convert.ToString(productCount);
                    }
                }
            }
            else if (tag == "2")
            {
                _saleProductWindowModel.PeelFlag = true;
                if (string.IsNullOrWhiteSpace(_saleProductWindowModel.ProductCountAsString))
                {
                    if (string.IsNullOrWhiteSpace(_saleProductWindowModel.PeelCountAsString))
                    {
                        _saleProductWindowModel.PeelCountAsString = "";
                    }
                }
                else
                {
                    int productCount = Convert.ToInt32(_saleProductWindowModel.ProductCount);
                    if (_saleProductWindowModel.PeelCount != productCount)
                    {
                        _saleProductWindowModel.PeelCountAsString = Convert.ToString(productCount);
                    }
                }
            }
            else if (tag == "3")
            {
                _saleProductWindowModel.BasketFlag = true;
                if (string.IsNullOrWhiteSpace(_saleProductWindowModel.ProductCountAsString))
                {
                    if (string.IsNullOrWhiteSpace(_saleProductWindowModel.BasketCountAsString))
                    {
                        _saleProductWindowModel.BasketCountAsString = "";
                    }
                }
                else
                {
                    int productCount = Convert.ToInt32(_saleProductWindowModel.ProductCount);
                    if (_saleProductWindowModel.BasketCount != productCount)
                    {
                        _saleProductWindowModel.BasketCountAsString = Convert.ToString(productCount);
                    }
                }
            }

            // Uses the same height rule as the constructor: going from 1 to 2 sections keeps one
            // row, and going from 2 to 3 adds a second.
            _bottomCount++;
            BottomPanel.Height = _basicFontWidth * (_bottomCount == 3 ? 2 : _bottomCount > 0 ? 1 : 0) * 4;
            Height = _baseHeight + BottomPanel.Height;
        }

        /// <summary>
        /// Unchecking clears the flag and shrinks the panel by the same rule. Only the peel section
        /// also resets its count text to "0"; extra and basket keep what was typed, and
        /// Confirm_OnClick zeroes those counts when their flags are off.
        /// </summary>
        private void EnableFunc_OnUnChecked(object sender, RoutedEventArgs e)
        {
            CheckBox checkBox = sender as CheckBox;
            if (checkBox == null)
            {
                return;
            }

            string tag = checkBox.Tag.ToString();
            if (tag == "1")
            {
                _saleProductWindowModel.ExtraFlag = false;
            }
            else if (tag == "2")
            {
                _saleProductWindowModel.PeelFlag = false;
                _saleProductWindowModel.PeelCountAsString = "0";
            }
            else if (tag == "3")
            {
                _saleProductWindowModel.BasketFlag = false;
            }

            _bottomCount--;
            BottomPanel.Height = _basicFontWidth * (_bottomCount == 3 ? 2 : _bottomCount > 0 ? 1 : 0) * 4;
            Height = _baseHeight + BottomPanel.Height;
        }

        /// <summary>
        /// Leaves a zero weight as it is and otherwise hands the change to the model's
        /// ProductWeightMulti2.
        /// </summary>
        private void Double_OnClick(object sender, RoutedEventArgs e)
        {
            if (_saleProductWindowModel.ProductWeight != 0)
            {
                _saleProductWindowModel.ProductWeightMulti2();
            }
        }
    }
}
