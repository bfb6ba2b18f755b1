/*
 * Holds the settings for one spreadsheet column: the header text, the field name, an NPOI
 * horizontal alignment, a type string and a converter string. Each value sits behind a plain
 * read/write property with no checks or defaults, so a caller must fill every value it needs and
 * decide what the strings mean.
 */
using NPOI.SS.UserModel;

namespace ValriRa.common.utils
{
    class ExcelFieldModel
    {
        /// <summary>
        /// 表头
        /// </summary>
        private string _headerName;
        /// <summary>
        /// 字段
        /// </summary>
        private string _field;
        /// <summary>
        /// 对齐方式
        /// </summary>
        private HorizontalAlignment _align;
        /// <summary>
        /// 字段类型
        /// </summary>
        private string _type;
        /// <summary>
        /// 转换为文本的方式
        /// </summary>
        private string _converter;

        public string HeaderName
        {
            get { return _headerName; }
            set { _headerName = value; }
        }

        public string Field
        {
            get { return _field; }
            set { _field = value; }
        }

        public HorizontalAlignment Align
        {
            get { return _align; }
            set { _align = value; }
        }

        public string Type
        {
            get { return _type; }
            set { _type = value; }
        }

        public string Converter
        {
            get { return _converter; }
            set { _converter = value; }
        }
    }
}
