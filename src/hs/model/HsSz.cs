/*
 * Holds ids, a type name, an amount and a pay-mode code for one entry, and builds display strings
 * from them: the type name joined to the amount rounded to two decimals, and the pay-mode name
 * looked up from the code. Only the type name setter raises change notifications.
 */
using ValriRa.common.annotation;
using ValriRa.common.byenum;
using ValriRa.common.model;
using ValriRa.common.utils;

namespace ValriRa.hs.model
{
    public class HsSz : NotifyPropertyChangedModel
    {
        public string SzNameWithMoney
        {
            get
            {
                return SzTypeName + ":" + MathCalculateUtil.RoundAsStringWithDecimalExactly(this.Money, 2);
            }
        }
        string _szTypeName;
        private string szTypeId;
        private string szId;
        private decimal money;
        private string payModes;

        public string SzTypeId { get => szTypeId; set => szTypeId = value; }
        public string SzTypeName
        {
            get { return _szTypeName; }
            set
            {
                this._szTypeName = value;
                this.OnPropertyChanged("SzTypeName");
                // The combined label depends on the name, so it is re-announced here; setting
                // Money raises nothing.
                this.OnPropertyChanged("SzNameWithMoney");
            }
        }
        public string SzId { get => szId; set => szId = value; }
        public decimal Money { get => money; set => money = value; }
        public string PayModes { get => payModes; set => payModes = value; }
        [IgnoreCopy]
        public string ZFFS
        {
            get
            {
                var _PayMode = PayModeEnum.FromCode(PayModes);
                // Yields null when the lookup finds no pay mode for the code.
                return _PayMode == null ? null : _PayMode.Name;
            }
        }
    }
}
