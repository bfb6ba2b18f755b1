/*
 * Holds a set of nullable money totals for a view, one property per figure, with null standing for
 * a value that has not been filled in. Each setter stores the value and raises a change notice
 * under the property's name, even when the value has not changed, so bound controls refresh on
 * every assignment.
 */
using ValriRa.common.model;

namespace ValriRa.employee.model
{
    /// <summary>
    /// 打饼试营模型类
    /// </summary>
    public class DbsyModel : NotifyPropertyChangedModel
    {

        /// <summary>
        /// Every notice string in this class must match its property name exactly, or bindings will
        /// not update.
        /// </summary>
        private decimal? _zmje;
        /// <summary>
        /// 总金额
        /// </summary>
        public decimal? Zmje
        {
            get { return _zmje; }
            set
            {
                _zmje = value;
                OnPropertyChanged("Zmje");
            }
        }
        private decimal? _dbss;
        /// <summary>
        /// 打饼实收
        /// </summary>
        public decimal? Dbss
        {
            get { return _dbss; }
            set {
                _dbss = value;
                OnPropertyChanged("Dbss");
            }
        }

        private decimal? _sz;
        /// <summary>
        /// 赊账
        /// </summary>
        public decimal? Sz
        {
            get { return _sz; }
            set
            {
                _sz = value;
                OnPropertyChanged("Sz");
            }
        }

        private decimal? _dbjs;
        /// <summary>
        /// 打饼记数
        /// </summary>
        public decimal? Dbjs
        {
            get { return _dbjs; }
            set
            {
                _dbjs = value;
                OnPropertyChanged("Dbjs");
            }
        }

        private decimal? _dpsz;
        /// <summary>
        /// 垫片赊账
        /// </summary>
        public decimal? Dpsz
        {
            get { return _dpsz; }
            set
            {
                _dpsz = value;
                OnPropertyChanged("Dpsz");
            }
        }

        /// <summary>
        /// The cash, two payment-channel and card totals follow the same plain store-and-notify
        /// pattern as the fields above.
        /// </summary>
        private decimal? _xj;
        /// <summary>
        /// 现金
        /// </summary>
        public decimal? Xj
        {
            get { return _xj; }
            set
            {
                _xj = value;
                OnPropertyChanged("Xj");
            }
        }

        private decimal? _wzf;
        /// <summary>
        /// 微支付
        /// </summary>
        public decimal? Wzf
        {
            get { return _wzf; }
            set
            {
                _wzf = value;
                OnPropertyChanged("Wzf");
            }
        }

        private decimal? _zfb;
        /// <summary>
        /// 支付宝
        /// </summary>
        public decimal? Zfb
        {
            get { return _zfb; }
            set
            {
                _zfb = value;
                OnPropertyChanged("Zfb");
            }
        }

        private decimal? _ylk;
        /// <summary>
        /// 银联卡
        /// </summary>
        public decimal? Ylk
        {
            get { return _ylk; }
            set
            {
                _ylk = value;
                OnPropertyChanged("Ylk");
            }
        }

        private decimal? _zrzsz;
        /// <summary>
        /// 转入赊账
        /// </summary>
        public decimal? Zrzsz
        {
            get { return _zrzsz; }
            set
            {
                _zrzsz = value;
                OnPropertyChanged("Zrzsz");
            }
        }

        /// <summary>
        /// Like every field here, it can be null, so readers must handle a missing value before
        /// doing arithmetic.
        /// </summary>
        private decimal? _zsz;
        /// <summary>
        /// 转实赊账
        /// </summary>
        public decimal? Zsz
        {
            get { return _zsz; }
            set
            {
                _zsz = value;
                OnPropertyChanged("Zsz");
            }
        }

    }

}
