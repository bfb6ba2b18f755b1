/*
 * Holds one returned basket row for binding; the money is never stored but worked out from count
 * and price on each read.
 */
using ValriRa.common.model;
using ValriRa.common.utils;

namespace ValriRa.basket.model
{
    /// <summary>
    /// 收银时客户退回（挑回）的一行筐子：个数、单价与金额
    /// </summary>
    public class BasketModel : NotifyPropertyChangedModel
    {
        private int _basketCount;
        private decimal _basketPrice;

        public int BasketCount
        {
            get { return _basketCount; }
            set
            {
                // Each setter also raises BasketMoney because that value is computed, so a bound
                // money cell refreshes when count or price changes.
                _basketCount = value;
                OnPropertyChanged("BasketCount");
                OnPropertyChanged("BasketMoney");
            }
        }

        public decimal BasketPrice
        {
            get { return _basketPrice; }
            set
            {
                _basketPrice = value;
                OnPropertyChanged("BasketPrice");
                OnPropertyChanged("BasketMoney");
            }
        }

        /// <summary>
        /// 个数×单价，保留2位
        /// </summary>
        public decimal BasketMoney
        {
            // For example count 3 at price 2.50 gives 7.50.
            get { return MathCalculateUtil.Round(_basketCount * _basketPrice, 2); }
        }
    }
}
