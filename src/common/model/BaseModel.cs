/*
 * Common base for persisted models: it maps audit fields to table columns through ByTable
 * attributes and raises INotifyPropertyChanged for Description only. The other properties are
 * auto-properties and send no notification.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using ValriRa.common.annotation;
using ValriRa.Properties;

namespace ValriRa.common.model
{
    public class BaseModel : INotifyPropertyChanged
    {
        private String _description;

        [ByTable(Column = "description")]
        public String Description
        {
            get { return _description; }
            set
            {
                _description = value;
                // Blank text is stored as null; otherwise the text is trimmed and each CRLF pair
                // becomes a space, so "  a\r\nb " becomes "a b", while a lone \n stays.
                if (!String.IsNullOrWhiteSpace(_description))
                {
                    _description = _description.Trim();
                    _description = _description.Replace("\r\n", " ");
                }
                else
                {
                    _description = null;
                }
                OnPropertyChanged();
            }
        }

        [ByTable(Column = "created_time")]
        public DateTime? CreatedTime { get; set; }

        [ByTable(Column = "created_timestamp")]
        public long? CreatedTimestamp { get; set; }

        [ByTable(Column = "created_user")]
        public String CreatedUser { get; set; }

        //mqtt操作 0表示是新增数据 1表示是更新数据 2表示是删除数据
        public int? MqttOptType { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
