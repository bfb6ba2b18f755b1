/*
 * Holds one row for wide-format printing, with a creation time, document type, product figures and
 * money amounts all kept as strings. No field is parsed or validated, and each starts as null, so
 * dates and amounts print exactly as the caller formatted them.
 */
namespace ValriRa.print.model
{
    public class WideItem
    {
        /// <summary>
        /// CreatedTime is text, not a DateTime. Ordering items by it compares strings, which
        /// follows time order only if every value uses the same fixed-width format.
        /// </summary>
        private string createdTime;
        public string CreatedTime
        {
            get { return createdTime; }
            set { createdTime = value; }
        }
        private string documentType;
        public string DocumentType
        {
            get { return documentType; }
            set { documentType = value; }
        }
        private string productName;
        public string ProductName
        {
            get { return productName; }
            set { productName = value; }
        }
        private string productCount;
        public string ProductCount
        {
            get { return productCount; }
            set { productCount = value; }
        }
        private string productWeight;
        public string ProductWeight
        {
            get { return productWeight; }
            set { productWeight = value; }
        }
        private string productPrice;
        public string ProductPrice
        {
            get { return productPrice; }
            set { productPrice = value; }
        }
        private string productMoney;
        public string ProductMoney
        {
            get { return productMoney; }
            set { productMoney = value; }
        }
        /// <summary>
        /// QkMoney, JsMoney and Lj are independent strings; nothing here computes one from the
        /// others or from ProductMoney.
        /// </summary>
        private string qkMoney;
        public string QkMoney
        {
            get { return qkMoney; }
            set { qkMoney = value; }
        }
        private string jsMoney;
        public string JsMoney
        {
            get { return jsMoney; }
            set { jsMoney = value; }
        }
        private string lj;
        public string Lj
        {
            get { return lj; }
            set { lj = value; }
        }
    }
}
