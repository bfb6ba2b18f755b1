/*
 * Shows a mock-up of a horizontally laid-out receipt for the print settings, replacing with '***'
 * every figure that the settings turn off. The constructor sizes and centres the window from the
 * BasicWidth resource, fills the summary model and the fixed product text blocks, and then binds
 * the settings model. ShowDialog opens a ShadeWindow under the original owner and moves this
 * window onto it. DoClose relies on that owner chain whether it is triggered by a shade click,
 * Escape or the close button.
 */
using System.Windows;
using System.Windows.Input;
using ValriRa.main.window;
using ValriRa.settings.model;

namespace ValriRa.settings.window
{
    /// <summary>
    /// PrintPreviewHorizontal.xaml 的交互逻辑
    /// </summary>
    public partial class PrintPreviewHorizontal
    {
        /// <summary>
        /// Set in ShowDialog, after which it is also this window's Owner.
        /// </summary>
        private ShadeWindow _shadeWindow;

        private readonly PrintSummaryModel _printSummaryModel = new PrintSummaryModel();

        public PrintPreviewHorizontal(Window owner, PrintSettingsModel printSettingsModel)
        {
            this.Owner = owner;
            InitializeComponent();

            // Width is 30 BasicWidth units and height is screen height minus 5 units, capped at
            // twice the width; with BasicWidth 20 on a 1080-pixel screen the result is 600 wide
            // and 1080 − 100 = 980 high, under the 1200 cap.
            double basicWidth = (double)Application.Current.Resources["BasicWidth"];
            this.Width = basicWidth * 30;
            this.Height = SystemParameters.PrimaryScreenHeight - basicWidth * 5;
            if (this.Height > this.Width * 2)
            {
                this.Height = this.Width * 2;
            }

            Top = (SystemParameters.PrimaryScreenHeight - Height) / 2;
            Left = (SystemParameters.PrimaryScreenWidth - Width) / 2;

            // Content takes 60% of the window width and each half-width resource is half of that,
            // for example 180 for a 600-wide window.
            ContentStackPanel.Width = Width * 0.6;

            Resources["PrintFontSizeLarge"] = basicWidth * 1.3;
            Resources["PrintWmCodeWidth"] = Resources["PrintPageHalfWidth"] = Width * 0.6 * 0.5;

            InitProductList(printSettingsModel);

            PrintSummaryGrid.DataContext = _printSummaryModel;
            this.DataContext = printSettingsModel;
        }

        private void InitProductList(PrintSettingsModel printSettingsModel)
        {
            // Sample totals match the test sale on the print page: count and weight follow
            // PrintSaleCount, while all three money figures follow PrintSaleMoney.
            _printSummaryModel.ProductCount = printSettingsModel.PrintSaleCount ? "5" : "***";
            _printSummaryModel.ProductWeight = printSettingsModel.PrintSaleCount ? "20" : "***";
            _printSummaryModel.RealMoney = printSettingsModel.PrintSaleMoney ? "270.00" : "***";
            _printSummaryModel.ReceivedMoney = printSettingsModel.PrintSaleMoney ? "270.00" : "***";
            _printSummaryModel.ReturnedMoney = printSettingsModel.PrintSaleMoney ? "0.00" : "***";

            if (printSettingsModel.PrintSaleCount)
            {
                Product1Count.Text = "2/20";
                Product2Count.Text = "3件";
            }
            else
            {
                Product1Count.Text = "***";
                Product2Count.Text = "***";
            }

            if (printSettingsModel.PrintSalePrice)
            {
                Product1Price.Text = "6.00";
                Product2Price.Text = "50.00";
            }
            else
            {
                Product1Price.Text = "***";
                Product2Price.Text = "***";
            }

            if (printSettingsModel.PrintSaleMoney)
            {
                Product1Money.Text = "120.00";
                Product2Money.Text = "150.00";
            }
            else
            {
                Product1Money.Text = "***";
                Product2Money.Text = "***";
            }
        }

        /// <summary>
        /// 以模态窗口的方式打开
        /// </summary>
        public new void ShowDialog()
        {
            // The 'new' modifier hides Window.ShowDialog, so the shade only appears when the call
            // is made through a PrintPreviewHorizontal-typed reference.
            _shadeWindow = new ShadeWindow
            {
                Owner = this.Owner
            };
            _shadeWindow.MouseLeftButtonUp += ((sender, args) =>
            {
                DoClose();
            });
            _shadeWindow.Show();

            // After this, the original owner is reachable only as Owner.Owner, which DoClose
            // depends on.
            this.Owner = _shadeWindow;

            base.ShowDialog();
        }

        private void DoClose()
        {
            // Needs ShowDialog to have run first so that Owner is the shade; the original owner is
            // activated before this dialog and then the shade are closed.
            Owner.Owner.Activate();
            Close();
            Owner.Close();
        }

        private void Window_OnKeyDown(object sender, KeyEventArgs e)
        {
            // Reads the live keyboard state for Escape instead of e.Key.
            if (Keyboard.IsKeyDown(Key.Escape))
            {
                DoClose();
            }
        }

        private void UIElement_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove only works while the left mouse button is down; otherwise WPF throws.
            DragMove();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            // Closes through the same path as Escape and a shade click.
            DoClose();
        }
    }
}
