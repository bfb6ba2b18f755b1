/*
 * Runs a year-and-month picker. Previous and next buttons change the model's year, and month radio
 * buttons set the month and then raise the bubbling MonthClick routed event carrying the shared
 * MonthModel. Before raising it, the control works out the month's last day, taking leap years
 * into account, so handlers get year, month and end day together. The grid is bound to the same
 * model instance, so changes also reach the UI.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace ValriRa.customize
{
    /// <summary>
    /// MonthControl.xaml 的交互逻辑
    /// </summary>
    public partial class MonthControl
    {

        //注册路由事件
        private static readonly RoutedEvent MonthClickEvent = EventManager.RegisterRoutedEvent("MonthClick",
            RoutingStrategy.Bubble, typeof(MonthEventHandler), typeof(MonthControl));

        private readonly MonthModel _monthModel;

        public MonthControl()
        {
            InitializeComponent();
            _monthModel = new MonthModel();
            MainGrid.DataContext = _monthModel;
        }

        private void MonthUserControl_OnLoaded(object sender, RoutedEventArgs e)
        {
            
        }

        /// <summary>
        /// A RadioButton's Uid must hold a month number 1 to 12, which Convert.ToInt32 parses; a
        /// non-numeric Uid throws. Clicks from other senders keep the previous month.
        /// </summary>
        private void MonthButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (sender is RadioButton)
            {
                _monthModel.Month = Convert.ToInt32(((RadioButton)sender).Uid);
            }
            // The end day must be worked out before raising the event, so handlers see a matching
            // EndDay.
            ResetDateTime();
            RaiseEvent(new MonthEventArgs(MonthClickEvent, this) { MonthModel = _monthModel });
        }

        public event MonthEventHandler MonthClick
        {
            add { AddHandler(MonthClickEvent, value); }
            remove { RemoveHandler(MonthClickEvent, value); }
        }

        /// <summary>
        /// Changing the year updates the model but does not recompute EndDay or raise MonthClick,
        /// so a February EndDay can be stale until the next month click.
        /// </summary>
        private void PreviousButton_OnClick(object sender, RoutedEventArgs e)
        {
            _monthModel.Year -= 1;
        }

        private void NextButton_OnClick(object sender, RoutedEventArgs e)
        {
            _monthModel.Year += 1;
        }

        private void ResetDateTime()
        {
            // Any month not listed, including 0 or out-of-range values, ends on day 31.
            int endDay = 31;
            switch (_monthModel.Month)
            {
                case 2:
                    // Gregorian rule: 2000 divides by 400 and gives 29, 1900 divides by 100 but
                    // not 400 and gives 28, and 2024 divides by 4 and gives 29.
                    if (_monthModel.Year%400 == 0 || (_monthModel.Year%4 == 0 && _monthModel.Year%100 != 0))
                    {
                        endDay = 29;
                    }
                    else
                    {
                        endDay = 28;
                    }

                    break;
                case 4:
                    endDay = 30;
                    break;
                case 6:
                    endDay = 30;
                    break;
                case 9:
                    endDay = 30;
                    break;
                case 11:
                    endDay = 30;
                    break;
            }
            _monthModel.EndDay = endDay;
        }
    }
}
