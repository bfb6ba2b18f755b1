/*
 * Shows a mock-up of a vertically laid-out receipt for the print settings, with '***' in place of
 * every figure that the settings turn off. The constructor sizes and centres the window from
 * BasicWidth, builds two sample product lines into an observable collection bound to
 * ProductListBoxAsXp, and fills the summary model. ShowDialog puts a ShadeWindow between the
 * original owner and this window. DoClose walks back through that chain to reactivate the original
 * owner and close both windows.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using ValriRa.main.window;
using ValriRa.settings.model;
using ValriRa.tenant.model;

namespace ValriRa.settings.window
{
    /// <summary>
    /// PrintPreviewVertical.xaml 的交互逻辑
    /// </summary>
    public partial class PrintPreviewVertical
    {
        /// <summary>
        /// Created in ShowDialog, after which it is also this window's Owner.
        /// </summary>
        private ShadeWindow _shadeWindow;

        /// <summary>
        /// Holds the two fixed sample lines rebuilt by InitProductList.
        /// </summary>
        private readonly ObservableCollection<SettingsPrintProduct> _observablePrintProduct = new ObservableCollection<SettingsPrintProduct>();

        private readonly PrintSummaryModel _printSummaryModel = new PrintSummaryModel();

        public PrintPreviewVertical(Window owner, PrintSettingsModel printSettingsModel)
        {
            this.Owner = owner;
            InitializeComponent();

            // Uses the same sizing rules as the horizontal preview; for example, BasicWidth 16 on
            // a 900-pixel screen gives 480 wide and 900 − 80 = 820 high, under the 960 cap.
            double basicWidth = (double)Application.Current.Resources["BasicWidth"];

            Width = basicWidth * 30;
            Height = SystemParameters.PrimaryScreenHeight - basicWidth * 5;
            if (Height > Width * 2)
            {
                Height = Width * 2;
            }

            Top = (SystemParameters.PrimaryScreenHeight - Height) / 2;
            Left = (SystemParameters.PrimaryScreenWidth - Width) / 2;

            ContentStackPanel.Width = Width * 0.6;

            Resources["PrintFontSizeLarge"] = basicWidth * 1.3;
            // Both keys get the same value, which is half of the content width.
            Resources["PrintWmCodeWidth"] = Resources["PrintPageHalfWidth"] = Width * 0.6 * 0.5;

            InitProductList(printSettingsModel);

            ProductListBoxAsXp.ItemsSource = _observablePrintProduct;
            PrintSummaryGrid.DataContext = _printSummaryModel;
            this.DataContext = printSettingsModel;
        }

        private void InitProductList(PrintSettingsModel printSettingsModel)
        {
            // Cleared first so that a repeated call does not duplicate the sample lines.
            _observablePrintProduct.Clear();

            // Count and weight follow PrintSaleCount, while all money totals follow
            // PrintSaleMoney.
            _printSummaryModel.ProductCount = printSettingsModel.PrintSaleCount ? "5" : "***";
            _printSummaryModel.ProductWeight = printSettingsModel.PrintSaleCount ? "20" : "***";
            _printSummaryModel.RealMoney = printSettingsModel.PrintSaleMoney ? "270.00" : "***";
            _printSummaryModel.ReceivedMoney = printSettingsModel.PrintSaleMoney ? "270.00" : "***";
            _printSummaryModel.ReturnedMoney = printSettingsModel.PrintSaleMoney ? "0.00" : "***";

            // The weight part uses the tenant's configured unit. Only this first line sets
            // ShowHalfBorder; the second keeps its default.
            _observablePrintProduct.Add(new SettingsPrintProduct
            {
                ProductName = "苹果",
                ProductPrice = printSettingsModel.PrintSalePrice ? "6.00" : "***",
                RealMoney = printSettingsModel.PrintSaleMoney ? "120.00" : "***",
                ProductCountWithWeight = printSettingsModel.PrintSaleCount ? $"2件/20{TenantConfig.GetProductWeightUnit()}" : "***",
                ShowHalfBorder = true
            });

            // The second sample line shows a count only and no weight.
            _observablePrintProduct.Add(new SettingsPrintProduct
            {
                ProductName = "柚子",
                ProductPrice = printSettingsModel.PrintSalePrice ? "50.00" : "***",
                RealMoney = printSettingsModel.PrintSaleMoney ? "150.00" : "***",
                ProductCountWithWeight = printSettingsModel.PrintSaleCount ? "3件" : "***",
            });
        }

        /// <summary>
        /// 以模态窗口的方式打开
        /// </summary>
        public new void ShowDialog()
        {
            // The 'new' modifier hides Window.ShowDialog, so this path only runs through a
            // PrintPreviewVertical-typed reference.
            _shadeWindow = new ShadeWindow
            {
                Owner = this.Owner
            };
            _shadeWindow.MouseLeftButtonUp += ((sender, args) =>
            {
                DoClose();
            });
            _shadeWindow.Show();

            // From here, the original owner is Owner.Owner.
            this.Owner = _shadeWindow;

            base.ShowDialog();
        }

        private void DoClose()
        {
            // Depends on ShowDialog having inserted the shade; the original owner is activated
            // before this dialog and the shade are closed.
            Owner.Owner.Activate();
            Close();
            Owner.Close();
        }

        private void Window_OnKeyDown(object sender, KeyEventArgs e)
        {
            // Checks the live Escape key state rather than e.Key.
            if (Keyboard.IsKeyDown(Key.Escape))
            {
                DoClose();
            }
        }

        private void UIElement_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Works only while the left button is pressed.
            DragMove();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            DoClose();
        }
    }
}
