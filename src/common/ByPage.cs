/*
 * Holds paging state for binding; TotalPage is worked out from Count and PageSize, so both of
 * their setters also raise TotalPage.
 */
using System;
using System.Windows;
using ValriRa.common.model;

namespace ValriRa.common
{
    /// <summary>
    /// Paging state bound by the pagers: PageIndex is 0-based, Count is the server's row total.
    /// </summary>
    public class ByPage : NotifyPropertyChangedModel
    {
        private int _pageIndex;
        /// <summary>
        /// Defaults to 10 rows per page until a pager sets it.
        /// </summary>
        private int _pageSize = 10;
        private long _count;
        private Visibility _show = Visibility.Visible;

        public int PageIndex
        {
            get { return _pageIndex; }
            set
            {
                _pageIndex = value;
                // Only PageIndex is raised here, because TotalPage does not depend on it.
                OnPropertyChanged();
            }
        }

        public int PageSize
        {
            get { return _pageSize; }
            set
            {
                _pageSize = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(TotalPage));
            }
        }

        public long Count
        {
            get { return _count; }
            set
            {
                _count = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(TotalPage));
            }
        }

        public int TotalPage
        {
            // Ceiling division: Count 25 with PageSize 10 gives 3 pages and Count 0 gives 0; a
            // zero or negative PageSize gives 0 instead of dividing by zero.
            get { return PageSize <= 0 ? 0 : (int)Math.Ceiling((double)Count / PageSize); }
        }

        public Visibility Show
        {
            get { return _show; }
            set
            {
                _show = value;
                OnPropertyChanged();
            }
        }
    }
}
