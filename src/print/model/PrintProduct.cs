/*
 * Carries one product line for printing, with every figure held as a string. Count, weight, unit
 * price, total money, peel weight and gross weight are not parsed, checked or kept in step with
 * each other. Each field starts as null, and nothing here derives one value from another.
 * TotalMoney therefore agrees with UnitPrice and the count or weight only if the code that fills
 * it makes it so.
 */
namespace ValriRa.print.model
{
    public class PrintProduct
    {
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
        private string unitPrice;
        public string UnitPrice
        {
            get { return unitPrice; }
            set { unitPrice = value; }
        }
        private string totalMoney;
        public string TotalMoney
        {
            get { return totalMoney; }
            set { totalMoney = value; }
        }
        private string productPackageName;
        public string ProductPackageName
        {
            get { return productPackageName; }
            set { productPackageName = value; }
        }
        private string productCode;
        public string ProductCode
        {
            get { return productCode; }
            set { productCode = value; }
        }
        private string productSpec;
        public string ProductSpec
        {
            get { return productSpec; }
            set { productSpec = value; }
        }
        /// <summary>
        /// PeelWeight and GrossWeight are plain text like the other figures. "1.50" and "1.5" are
        /// kept exactly as given, and the printed form is whatever string the caller set.
        /// </summary>
        private string peelWeight;
        public string PeelWeight
        {
            get
            {
                return peelWeight;
            }

            set
            {
                peelWeight = value;
            }
        }
        private string grossWeight;
        public string GrossWeight
        {
            get
            {
                return grossWeight;
            }

            set
            {
                grossWeight = value;
            }
        }
    }
}
