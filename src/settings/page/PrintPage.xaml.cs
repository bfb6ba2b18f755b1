/*
 * Backs the print settings page. It lists the local print queues, leaving out any whose full name
 * mentions XPS, Fax, OneNote or PDF, and loads the saved rows of t_print_config into one
 * PrintSettingsModel. Both are then bound to the page's combo boxes and grid. The print-times and
 * print-mode button groups act as radio groups by hand: the chosen button gets the red-border
 * style with a 2.0 border, the others the gray style with 1.0, and the choice is written into the
 * shared model. That same model instance is handed to the preview windows, and the test-print
 * button sends a fixed sample sale to PrintUtils only when a printer name is stored.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Printing;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using ValriRa.common;
using ValriRa.confirm.window;
using ValriRa.customize;
using ValriRa.print.model;
using ValriRa.print.utils;
using ValriRa.sale.model;
using ValriRa.settings.model;
using ValriRa.settings.window;

namespace ValriRa.settings.page
{
    /// <summary>
    /// PrintPage.xaml 的交互逻辑
    /// </summary>
    public partial class PrintPage
    {
        /// <summary>
        /// Owner for the message box and for every preview dialog opened from this page.
        /// </summary>
        private readonly SettingsWindow _settingsWindow;

        /// <summary>
        /// Holds one entry per accepted local print queue, with the queue name as both Id and Name;
        /// it is filled once in PageLoad and used as the printer combo box source.
        /// </summary>
        private readonly ObservableCollection<PrintConfigModel> _printConfigModels = new ObservableCollection<PrintConfigModel>();

        /// <summary>
        /// Single settings instance shared by the grid binding, the button handlers and the preview
        /// windows, so edits made on this page are what the previews show.
        /// </summary>
        private readonly PrintSettingsModel _printSettingsModel = new PrintSettingsModel();

        public PrintPage(SettingsWindow settingsWindow)
        {
            _settingsWindow = settingsWindow;
            InitializeComponent();

            // PageLoad touches controls, so it is run through Dispatcher.Invoke on the UI thread;
            // starting it from Task.Run means it executes once the UI thread is free, not inside
            // the constructor.
            Task.Run(() => { Dispatcher.Invoke(PageLoad); });
        }

        private void PageLoad()
        {
            // Only queues of type Local are requested; printer connections are not enumerated.
            LocalPrintServer localPrintServer = new LocalPrintServer();
            PrintQueueCollection printQueueCollection = localPrintServer.GetPrintQueues(new[] { EnumeratedPrintQueueTypes.Local });
            foreach (PrintQueue printQueue in printQueueCollection)
            {
                // Skips virtual printers: 'XPS' and 'Fax' are matched case-sensitively on
                // FullName, 'onenote' and 'pdf' after lowercasing, so a queue named 'Microsoft
                // Print to PDF' is dropped.
                if (printQueue.FullName.Contains("XPS") || printQueue.FullName.Contains("Fax")
                                                        || printQueue.FullName.ToLower().Contains("onenote") ||
                                                        printQueue.FullName.ToLower().Contains("pdf"))
                {
                    continue;
                }

                // The combo box items carry the short queue Name, not FullName, as their Id.
                string printQueueName = printQueue.Name;

                _printConfigModels.Add(new PrintConfigModel
                {
                    Id = printQueueName,
                    Name = printQueueName
                });
            }

            // Every saved config row is read and applied to the model before the grid is bound, so
            // the bound controls show the saved values from the start.
            List<PrintConfig> printConfigList = SqliteHelper.Instance.Query<PrintConfig>("select * from t_print_config");
            _printSettingsModel.SetDefaultFromPrintConfigList(printConfigList);

            PrinterComboBox.ItemsSource = _printConfigModels;
            PrintSizeComboBox.ItemsSource = PrintConfig.PrintSizeSource;
            PrintFontSizeComboBox.ItemsSource = PrintConfig.PrintFontSizeSource;
            PrintWideSizeComboBox.ItemsSource = PrintConfig.PrintWideSizeSource;

            PrinterGrid.DataContext = _printSettingsModel;

            // Restores the highlight for the saved print count: '2' and '3' get their own button,
            // while anything else, including null or '1', falls back to PrintTimes1.
            if (_printSettingsModel.PrintTimes == "2")
            {
                PrintTimes2.Style = (Style)Application.Current.Resources["ButtonRedBorderStyle"];
                PrintTimes2.BorderThickness = new Thickness(2.0);
            }
            else if (_printSettingsModel.PrintTimes == "3")
            {
                PrintTimes3.Style = (Style)Application.Current.Resources["ButtonRedBorderStyle"];
                PrintTimes3.BorderThickness = new Thickness(2.0);
            }
            else
            {
                PrintTimes1.Style = (Style)Application.Current.Resources["ButtonRedBorderStyle"];
                PrintTimes1.BorderThickness = new Thickness(2.0);
            }

            // Horizontal is highlighted only when PrintHorizontal is true; any other state
            // highlights the vertical button.
            if (_printSettingsModel.PrintHorizontal)
            {
                PrintModeHorizontal.Style = (Style)Application.Current.Resources["ButtonRedBorderStyle"];
                PrintModeHorizontal.BorderThickness = new Thickness(2.0);
            }
            else
            {
                PrintModeVertical.Style = (Style)Application.Current.Resources["ButtonRedBorderStyle"];
                PrintModeVertical.BorderThickness = new Thickness(2.0);
            }
        }

        private void SetPrintSize(string value)
        {
            if (string.IsNullOrWhiteSpace(value) || value == "3")
            {
            }
            else if (value == "2")
            {
            }
        }


        private void PrintSizeComboBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A null PrintSize is treated as '3' before it is passed on.
            String printSizeValue = _printSettingsModel.PrintSize ?? "3";
            SetPrintSize(printSizeValue);
        }

        private void PrintFontSizeComboBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void PrintButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Refuses the test print with an info dialog owned by the settings window until a
            // non-blank value is stored under 'printer_name'; whitespace counts as none.
            if (string.IsNullOrWhiteSpace(PrintConfig.Get("printer_name")))
            {
                new MessageWindow("请先选择打印机！", false, false, _settingsWindow, MessageType.Info).ShowDialog();
                return;
            }

            // Fixed sample sale used to exercise the print layout. Its lines are consistent with
            // the header: 20 × 6.00 = 120.00 and 3 × 50.00 = 150.00, which sum to SaleMoney 270.0,
            // and the counts 2 + 3 give ProductCount 5.
            Sale saleData = new Sale
            {
                DocumentType = "XS",
                SaleCode = "XS-20190301090828020001",
                CreatedTime = DateTime.Parse("2019-03-01 09:08:28"),
                Description = "上午11点送货到老地方",
                VipCode = "1001",
                VipName = "示例商行",
                SaleMoney = 270.0M,
                RealMoney = 270.0M,
                ReceivedMoney = 270.0M,
                ProductCount = 5,
                ProductWeight = 20,
                PayModes = "XJ",
                VipMobilePhone = "158*****555",
                EmployeeCode = "0000",
                EmployeeName = "超级管理员",
                SupplierName = "张三",
                SupplierCode = "1001",
                MlMoney = 0.0M,
                ProductList = new List<SaleProduct>
                {
                    new SaleProduct
                    {
                        SaleMode = 1,
                        ProductCode = "1001",
                        ProductName = "苹果",
                        ProductPackageName = "纸箱",
                        ProductSpec = "1*90",
                        ProductCount = 2,
                        ProductWeight = 20,
                        ProductPrice = 6.00M,
                        SaleMoney = 120.00M,
                        RealMoney = 120.00M,
                    },
                    new SaleProduct
                    {
                        SaleMode = 2,
                        ProductCode = "1002",
                        ProductName = "柚子",
                        ProductPackageName = "网袋",
                        ProductSpec = "1*160",
                        ProductCount = 3,
                        ProductPrice = 50.00M,
                        SaleMoney = 150.00M,
                        RealMoney = 150.00M,
                    }
                }
            };

            PrintUtils.PrintSaleTest(saleData, 0);
        }

        private void ToggleButton_OnChecked(object sender, RoutedEventArgs e) { }

        private void ToggleButton_OnUnchecked(object sender, RoutedEventArgs e) { }

        private void ToggleButtonXp_OnChecked(object sender, RoutedEventArgs e) { }

        private void ToggleButtonWide_OnChecked(object sender, RoutedEventArgs e) { }

        /// <summary>
        /// Treats the three PrintTimes buttons as a radio group by comparing the sender by
        /// reference. Any sender that is neither PrintTimes2 nor PrintTimes3 is taken as
        /// PrintTimes1. The sender must be a ByButton or the cast throws. Clicking the button that
        /// is already selected changes nothing, because of the guard on the current value.
        /// </summary>
        private void PrintTimes_OnClick(object sender, RoutedEventArgs e)
        {
            ByButton radioButton = (ByButton)sender;
            if (PrintTimes2 == radioButton)
            {
                if (_printSettingsModel.PrintTimes != "2")
                {
                    _printSettingsModel.PrintTimes = "2";
                    PrintTimes2.Style = (Style)Application.Current.Resources["ButtonRedBorderStyle"];
                    PrintTimes2.BorderThickness = new Thickness(2.0);
                    PrintTimes1.Style = (Style)Application.Current.Resources["ButtonGrayBorderStyle"];
                    PrintTimes1.BorderThickness = new Thickness(1.0);
                    PrintTimes3.Style = (Style)Application.Current.Resources["ButtonGrayBorderStyle"];
                    PrintTimes3.BorderThickness = new Thickness(1.0);
                }
            }
            else if (PrintTimes3 == radioButton)
            {
                if (_printSettingsModel.PrintTimes != "3")
                {
                    _printSettingsModel.PrintTimes = "3";
                    PrintTimes3.Style = (Style)Application.Current.Resources["ButtonRedBorderStyle"];
                    PrintTimes3.BorderThickness = new Thickness(2.0);
                    PrintTimes1.Style = (Style)Application.Current.Resources["ButtonGrayBorderStyle"];
                    PrintTimes1.BorderThickness = new Thickness(1.0);
                    PrintTimes2.Style = (Style)Application.Current.Resources["ButtonGrayBorderStyle"];
                    PrintTimes2.BorderThickness = new Thickness(1.0);
                }
            }
            else
            {
                if (_printSettingsModel.PrintTimes != "1")
                {
                    _printSettingsModel.PrintTimes = "1";
                    PrintTimes1.Style = (Style)Application.Current.Resources["ButtonRedBorderStyle"];
                    PrintTimes1.BorderThickness = new Thickness(2.0);
                    PrintTimes2.Style = (Style)Application.Current.Resources["ButtonGrayBorderStyle"];
                    PrintTimes2.BorderThickness = new Thickness(1.0);
                    PrintTimes3.Style = (Style)Application.Current.Resources["ButtonGrayBorderStyle"];
                    PrintTimes3.BorderThickness = new Thickness(1.0);
                }
            }
        }

        /// <summary>
        /// Same radio pattern for orientation: any ByButton sender other than PrintModeHorizontal
        /// is handled as the vertical button, and re-clicking the current choice is a no-op.
        /// </summary>
        private void PrintModeVH_OnClick(object sender, RoutedEventArgs e)
        {
            ByButton radioButton = (ByButton)sender;
            if (radioButton == PrintModeHorizontal)
            {
                if (!_printSettingsModel.PrintHorizontal)
                {
                    _printSettingsModel.PrintHorizontal = true;
                    PrintModeHorizontal.Style = (Style)Application.Current.Resources["ButtonRedBorderStyle"];
                    PrintModeHorizontal.BorderThickness = new Thickness(2.0);
                    PrintModeVertical.Style = (Style)Application.Current.Resources["ButtonGrayBorderStyle"];
                    PrintModeVertical.BorderThickness = new Thickness(1.0);
                }
            }
            else
            {
                if (!_printSettingsModel.PrintVertical)
                {
                    _printSettingsModel.PrintVertical = true;
                    PrintModeVertical.Style = (Style)Application.Current.Resources["ButtonRedBorderStyle"];
                    PrintModeVertical.BorderThickness = new Thickness(2.0);
                    PrintModeHorizontal.Style = (Style)Application.Current.Resources["ButtonGrayBorderStyle"];
                    PrintModeHorizontal.BorderThickness = new Thickness(1.0);
                }
            }
        }

        /// <summary>
        /// Chooses the preview from the shared model. When PrintNormal is set, orientation picks
        /// the horizontal or vertical window; otherwise the wide preview opens regardless of
        /// orientation. Each window receives this same model instance, so it reflects the current
        /// choices on this page.
        /// </summary>
        private void PrintPreview_OnClick(object sender, RoutedEventArgs e)
        {
            if (_printSettingsModel.PrintNormal)
            {
                if (_printSettingsModel.PrintHorizontal)
                {
                    new PrintPreviewHorizontal(_settingsWindow, _printSettingsModel).ShowDialog();
                }
                else
                {
                    new PrintPreviewVertical(_settingsWindow, _printSettingsModel).ShowDialog();
                }
            }
            else
            {
                new PrintPreviewWide(_settingsWindow, _printSettingsModel).ShowDialog();
            }
        }

        private void PrintPage_OnLoaded(object sender, RoutedEventArgs e)
        {
            // Runs on Loaded because ActualHeight is 0 before layout; for example, a 40-pixel
            // reference row gives a 96-pixel control row.
            PrintControlRowHeight.Height = PrintRowHeight.ActualHeight * 2.4;
        }
    }
}
