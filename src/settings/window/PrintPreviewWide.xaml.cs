using System.Windows;
using System.Windows.Input;
using ValriRa.main.window;
using ValriRa.settings.model;

namespace ValriRa.settings.window
{
    /// <summary>
    /// PrintPreviewWide.xaml 的交互逻辑: the sample sale of the print button on a wide (241 mm)
    /// page, laid out as the wide test slip prints it.
    /// </summary>
    public partial class PrintPreviewWide
    {
        private ShadeWindow _shadeWindow;

        /// <summary>
        /// Sizes the window from BasicWidth: width 50 units, height the screen height less 5 units
        /// and at most 0.6 of the width. With unit 20 on a 1080 screen: 1000 by 600. The page
        /// takes 0.9 of the width.
        /// </summary>
        public PrintPreviewWide(Window owner, PrintSettingsModel printSettingsModel)
        {
            this.Owner = owner;
            InitializeComponent();

            double basicWidth = (double)Application.Current.Resources["BasicWidth"];
            Width = basicWidth * 50;
            Height = SystemParameters.PrimaryScreenHeight - basicWidth * 5;
            if (Height > Width * 0.6)
            {
                Height = Width * 0.6;
            }

            Top = (SystemParameters.PrimaryScreenHeight - Height) / 2;
            Left = (SystemParameters.PrimaryScreenWidth - Width) / 2;

            ContentStackPanel.Width = Width * 0.9;

            Resources["PrintFontSizeLarge"] = basicWidth * 1.3;

            InitProductList(printSettingsModel);
        }

        private void InitProductList(PrintSettingsModel printSettingsModel)
        {
            // Values match the sample sale sent by the print button. As on the wide slip, a hidden
            // count or weight shows "***" only where there is a value; empty cells stay empty.
            if (printSettingsModel.PrintSaleCount)
            {
                Product1Count.Text = "2";
                Product1Weight.Text = "20";
                Product2Count.Text = "3";
                SubTotalCount.Text = "5";
                SubTotalWeight.Text = "20";
            }
            else
            {
                Product1Count.Text = "***";
                Product1Weight.Text = "***";
                Product2Count.Text = "***";
                SubTotalCount.Text = "***";
                SubTotalWeight.Text = "***";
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
                SubTotalMoney.Text = "270.00";
            }
            else
            {
                Product1Money.Text = "***";
                Product2Money.Text = "***";
                SubTotalMoney.Text = "***";
            }
        }

        /// <summary>
        /// 以模态窗口的方式打开
        /// </summary>
        public new void ShowDialog()
        {
            _shadeWindow = new ShadeWindow
            {
                Owner = this.Owner
            };
            _shadeWindow.MouseLeftButtonUp += ((sender, args) =>
            {
                DoClose();
            });
            _shadeWindow.Show();

            this.Owner = _shadeWindow;

            base.ShowDialog();
        }

        /// <summary>
        /// Owner is the shade and Owner.Owner the caller, as in PrintPreviewHorizontal.
        /// </summary>
        private void DoClose()
        {
            Owner.Owner.Activate();
            Close();
            Owner.Close();
        }

        private void Window_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (Keyboard.IsKeyDown(Key.Escape))
            {
                DoClose();
            }
        }

        private void UIElement_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            DoClose();
        }
    }
}
