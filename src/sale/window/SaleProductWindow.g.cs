namespace ValriRa.sale.window {
    
    
    /// <summary>
    /// SaleProductWindow
    /// </summary>
    public partial class SaleProductWindow : System.Windows.Window, System.Windows.Markup.IComponentConnector {
        
        
        #line 72 "..\..\..\..\..\ZglcZyb\sale\window\SaleProductWindow.xaml"
        internal ValriRa.sale.window.SaleProductWindow Self;
        
        #line default
        #line hidden
        
        
        #line 74 "..\..\..\..\..\ZglcZyb\sale\window\SaleProductWindow.xaml"
        internal System.Windows.Controls.Grid MainPanel;
        
        #line default
        #line hidden
        
        
        #line 86 "..\..\..\..\..\ZglcZyb\sale\window\SaleProductWindow.xaml"
        internal System.Windows.Controls.TextBlock VipNameTextBlock;
        
        #line default
        #line hidden
        
        
        #line 88 "..\..\..\..\..\ZglcZyb\sale\window\SaleProductWindow.xaml"
        internal ValriRa.customize.ByCheckBox ExtraCheckBox;
        
        #line default
        #line hidden
        
        
        #line 90 "..\..\..\..\..\ZglcZyb\sale\window\SaleProductWindow.xaml"
        internal ValriRa.customize.ByCheckBox PeelCheckBox;
        
        #line default
        #line hidden
        
        
        #line 92 "..\..\..\..\..\ZglcZyb\sale\window\SaleProductWindow.xaml"
        internal ValriRa.customize.ByCheckBox BasketCheckBox;
        
        #line default
        #line hidden
        
        
        #line 94 "..\..\..\..\..\ZglcZyb\sale\window\SaleProductWindow.xaml"
        internal ValriRa.customize.ByButton SettingsButton;
        
        #line default
        #line hidden
        
        
        #line 112 "..\..\..\..\..\ZglcZyb\sale\window\SaleProductWindow.xaml"
        internal ValriRa.customize.ByTextBox ProductCountTextBox;
        
        #line default
        #line hidden
        
        
        #line 121 "..\..\..\..\..\ZglcZyb\sale\window\SaleProductWindow.xaml"
        internal ValriRa.customize.ByTextBox ProductWeightTextBox;
        
        #line default
        #line hidden
        
        
        #line 138 "..\..\..\..\..\ZglcZyb\sale\window\SaleProductWindow.xaml"
        internal System.Windows.Controls.TextBlock PriceTitle;
        
        #line default
        #line hidden
        
        
        #line 148 "..\..\..\..\..\ZglcZyb\sale\window\SaleProductWindow.xaml"
        internal ValriRa.customize.ByTextBox ProductPriceTextBox;
        
        #line default
        #line hidden
        
        
        #line 165 "..\..\..\..\..\ZglcZyb\sale\window\SaleProductWindow.xaml"
        internal System.Windows.Controls.TextBlock ExtraTextBlock;
        
        #line default
        #line hidden
        
        
        #line 176 "..\..\..\..\..\ZglcZyb\sale\window\SaleProductWindow.xaml"
        internal System.Windows.Controls.TextBlock SyTyMoneyTitle;
        
        #line default
        #line hidden
        
        
        #line 183 "..\..\..\..\..\ZglcZyb\sale\window\SaleProductWindow.xaml"
        internal System.Windows.Controls.Border BottomPanel;
        
        #line default
        #line hidden
        
        
        #line 195 "..\..\..\..\..\ZglcZyb\sale\window\SaleProductWindow.xaml"
        internal System.Windows.Controls.Grid ExtraGrid;
        
        #line default
        #line hidden
        
        
        #line 223 "..\..\..\..\..\ZglcZyb\sale\window\SaleProductWindow.xaml"
        internal ValriRa.customize.ByTextBox ExtraCountTextBox;
        
        #line default
        #line hidden
        
        
        #line 232 "..\..\..\..\..\ZglcZyb\sale\window\SaleProductWindow.xaml"
        internal ValriRa.customize.ByTextBox ExtraPriceTextBox;
        
        #line default
        #line hidden
        
        
        #line 270 "..\..\..\..\..\ZglcZyb\sale\window\SaleProductWindow.xaml"
        internal System.Windows.Controls.TextBlock ExtraCountTitle;
        
        #line default
        #line hidden
        
        
        #line 280 "..\..\..\..\..\ZglcZyb\sale\window\SaleProductWindow.xaml"
        internal System.Windows.Controls.TextBlock ExtraPriceTitle;
        
        #line default
        #line hidden
        
        
        #line 300 "..\..\..\..\..\ZglcZyb\sale\window\SaleProductWindow.xaml"
        internal System.Windows.Controls.Grid PeelGrid;
        
        #line default
        #line hidden
        
        
        #line 311 "..\..\..\..\..\ZglcZyb\sale\window\SaleProductWindow.xaml"
        internal ValriRa.customize.ByTextBox PeelCountTextBox;
        
        #line default
        #line hidden
        
        
        #line 320 "..\..\..\..\..\ZglcZyb\sale\window\SaleProductWindow.xaml"
        internal ValriRa.customize.ByTextBox UnitPeelWeightTextBox;
        
        #line default
        #line hidden
        
        
        #line 337 "..\..\..\..\..\ZglcZyb\sale\window\SaleProductWindow.xaml"
        internal System.Windows.Controls.Grid BasketGrid;
        
        #line default
        #line hidden
        
        
        #line 345 "..\..\..\..\..\ZglcZyb\sale\window\SaleProductWindow.xaml"
        internal System.Windows.Controls.TextBlock SyTyMoneyTitle2;
        
        #line default
        #line hidden
        
        
        #line 354 "..\..\..\..\..\ZglcZyb\sale\window\SaleProductWindow.xaml"
        internal ValriRa.customize.ByTextBox BasketCountTextBox;
        
        #line default
        #line hidden
        
        
        #line 363 "..\..\..\..\..\ZglcZyb\sale\window\SaleProductWindow.xaml"
        internal ValriRa.customize.ByTextBox UnitBasketPriceTextBox;
        
        #line default
        #line hidden
        
        
        #line 371 "..\..\..\..\..\ZglcZyb\sale\window\SaleProductWindow.xaml"
        internal System.Windows.Controls.TextBlock SyTyMoneyTitle3;
        
        #line default
        #line hidden
        
        
        #line 388 "..\..\..\..\..\ZglcZyb\sale\window\SaleProductWindow.xaml"
        internal System.Windows.Controls.TextBlock SyTyMoneyTitle4;
        
        #line default
        #line hidden
        
        private bool _contentLoaded;
        
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/ValriRa;component/sale/window/saleproductwindow.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\..\..\ZglcZyb\sale\window\SaleProductWindow.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        internal System.Delegate _CreateDelegate(System.Type delegateType, string handler) {
            return System.Delegate.CreateDelegate(delegateType, this, handler);
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            this.Self = ((ValriRa.sale.window.SaleProductWindow)(target));
            
            #line 53 "..\..\..\..\..\ZglcZyb\sale\window\SaleProductWindow.xaml"
            this.Self.Loaded += new System.Windows.RoutedEventHandler(this.Window_OnLoaded);
            
            #line default
            #line hidden
            
            #line 54 "..\..\..\..\..\ZglcZyb\sale\window\SaleProductWindow.xaml"
            this.Self.KeyDown += new System.Windows.Input.KeyEventHandler(this.Window_OnKeyDown);
            
            #line default
            #line hidden
            return;
            case 2:
            this.MainPanel = ((System.Windows.Controls.Grid)(target));
            return;
            case 3:
            
            #line 76 "..\..\..\..\..\ZglcZyb\sale\window\SaleProductWindow.xaml"
            ((System.Windows.Controls.Grid)(target)).MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(this.HeaderGrid_MouseDown);
            
            #line default
            #line hidden
            return;
            case 4:
            this.VipNameTextBlock = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 5:
            this.ExtraCheckBox = ((ValriRa.customize.ByCheckBox)(target));
            return;
            case 6:
            this.PeelCheckBox = ((ValriRa.customize.ByCheckBox)(target));
            return;
            case 7:
            this.BasketCheckBox = ((ValriRa.customize.ByCheckBox)(target));
            return;
            case 8:
            this.SettingsButton = ((ValriRa.customize.ByButton)(target));
            return;
            case 9:
            this.ProductCountTextBox = ((ValriRa.customize.ByTextBox)(target));
            return;
            case 10:
            
            #line 115 "..\..\..\..\..\ZglcZyb\sale\window\SaleProductWindow.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed);
            
            #line default
            #line hidden
            
            #line 116 "..\..\..\..\..\ZglcZyb\sale\window\SaleProductWindow.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute);
            
            #line default
            #line hidden
            return;
            case 11:
            this.ProductWeightTextBox = ((ValriRa.customize.ByTextBox)(target));
            return;
            case 12:
            
            #line 124 "..\..\..\..\..\ZglcZyb\sale\window\SaleProductWindow.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed);
            
            #line default
            #line hidden
            
            #line 125 "..\..\..\..\..\ZglcZyb\sale\window\SaleProductWindow.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute);
            
            #line default
            #line hidden
            return;
            case 13:
            this.PriceTitle = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 14:
            this.ProductPriceTextBox = ((ValriRa.customize.ByTextBox)(target));
            return;
            case 15:
            
            #line 151 "..\..\..\..\..\ZglcZyb\sale\window\SaleProductWindow.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed);
            
            #line default
            #line hidden
            
            #line 152 "..\..\..\..\..\ZglcZyb\sale\window\SaleProductWindow.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute);
            
            #line default
            #line hidden
            return;
            case 16:
            this.ExtraTextBlock = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 17:
            this.SyTyMoneyTitle = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 18:
            this.BottomPanel = ((System.Windows.Controls.Border)(target));
            return;
            case 19:
            this.ExtraGrid = ((System.Windows.Controls.Grid)(target));
            return;
            case 20:
            this.ExtraCountTextBox = ((ValriRa.customize.ByTextBox)(target));
            return;
            case 21:
            
            #line 226 "..\..\..\..\..\ZglcZyb\sale\window\SaleProductWindow.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed);
            
            #line default
            #line hidden
            
            #line 227 "..\..\..\..\..\ZglcZyb\sale\window\SaleProductWindow.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute);
            
            #line default
            #line hidden
            return;
            case 22:
            this.ExtraPriceTextBox = ((ValriRa.customize.ByTextBox)(target));
            return;
            case 23:
            
            #line 235 "..\..\..\..\..\ZglcZyb\sale\window\SaleProductWindow.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed);
            
            #line default
            #line hidden
            
            #line 236 "..\..\..\..\..\ZglcZyb\sale\window\SaleProductWindow.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute);
            
            #line default
            #line hidden
            return;
            case 24:
            this.ExtraCountTitle = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 25:
            this.ExtraPriceTitle = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 26:
            this.PeelGrid = ((System.Windows.Controls.Grid)(target));
            return;
            case 27:
            this.PeelCountTextBox = ((ValriRa.customize.ByTextBox)(target));
            return;
            case 28:
            
            #line 313 "..\..\..\..\..\ZglcZyb\sale\window\SaleProductWindow.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed);
            
            #line default
            #line hidden
            
            #line 314 "..\..\..\..\..\ZglcZyb\sale\window\SaleProductWindow.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute);
            
            #line default
            #line hidden
            return;
            case 29:
            this.UnitPeelWeightTextBox = ((ValriRa.customize.ByTextBox)(target));
            return;
            case 30:
            
            #line 322 "..\..\..\..\..\ZglcZyb\sale\window\SaleProductWindow.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed);
            
            #line default
            #line hidden
            
            #line 323 "..\..\..\..\..\ZglcZyb\sale\window\SaleProductWindow.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute);
            
            #line default
            #line hidden
            return;
            case 31:
            this.BasketGrid = ((System.Windows.Controls.Grid)(target));
            return;
            case 32:
            this.SyTyMoneyTitle2 = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 33:
            this.BasketCountTextBox = ((ValriRa.customize.ByTextBox)(target));
            return;
            case 34:
            
            #line 356 "..\..\..\..\..\ZglcZyb\sale\window\SaleProductWindow.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed);
            
            #line default
            #line hidden
            
            #line 357 "..\..\..\..\..\ZglcZyb\sale\window\SaleProductWindow.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute);
            
            #line default
            #line hidden
            return;
            case 35:
            this.UnitBasketPriceTextBox = ((ValriRa.customize.ByTextBox)(target));
            return;
            case 36:
            
            #line 365 "..\..\..\..\..\ZglcZyb\sale\window\SaleProductWindow.xaml"
            ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CommandBinding_Executed);
            
            #line default
            #line hidden
            
            #line 366 "..\..\..\..\..\ZglcZyb\sale\window\SaleProductWindow.xaml"
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CommandBinding_CanExecute);
            
            #line default
            #line hidden
            return;
            case 37:
            this.SyTyMoneyTitle3 = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 38:
            this.SyTyMoneyTitle4 = ((System.Windows.Controls.TextBlock)(target));
            return;
            }
            this._contentLoaded = true;
        }
    }
}
