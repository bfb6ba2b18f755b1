/*
 * Wraps an SzType fixed at construction and pairs it with a settable Index that raises a change
 * notification whenever assigned.
 */
using ValriRa.common.model;
using ValriRa.sz.model;

namespace ValriRa.sale.model
{
    public class WrapperSzType : NotifyPropertyChangedModel
    {
        private int _index;

        public SzType SzType => _szType;

        private readonly SzType _szType;

        public WrapperSzType(SzType szType)
        {
            _szType = szType;
        }

        public int Index
        {
            get => _index;
            set
            {
                _index = value;
                OnPropertyChanged(nameof(Index));
            }
        }
    }
}
