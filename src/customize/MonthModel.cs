/*
 * Holds the picker state (year, month and last day of month) and raises a change notice on every
 * set so bindings refresh.
 */
using System;
using ValriRa.common.model;

namespace ValriRa.customize
{
    public class MonthModel : NotifyPropertyChangedModel
    {
        private int _year;

        private int _month;

        private int _endDay;

        public MonthModel()
        {
            // Only the year is set up front; Month and EndDay start at 0 until a month is chosen.
            _year = DateTime.Now.Year;
        }

        public int Year
        {
            get
            {
                return _year;
            }
            set
            {
                _year = value;
                OnPropertyChanged("Year");
            }
        }

        public int Month
        {
            get
            {
                return _month;
            }
            set
            {
                _month = value;
                OnPropertyChanged("Month");
            }
        }

        public int EndDay
        {
            get
            {
                return _endDay;
            }
            set
            {
                _endDay = value;
                OnPropertyChanged("EndDay");
            }
        }
    }
}
