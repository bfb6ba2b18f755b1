/*
 * Holds one settlement line of a supplier balance as plain get/set properties, with no validation
 * and no change notification. SupplyBatch carries a list of these in its SzList property. Every
 * field starts as null, and nothing in the class sets a default.
 */
using System;

namespace ValriRa.supply.model
{
    /// <summary>
    /// 供应商结款
    /// </summary>
    public class SupplyBalanceSz
    {
        private string _Id;

        public string Id
        {
            get { return _Id; }
            set { _Id = value; }
        }
        /// <summary>
        /// Nullable, so null means no order value was set, which is distinct from 0.
        /// </summary>
        private Nullable<int> _Px;

        public Nullable<int> Px
        {
            get { return _Px; }
            set { _Px = value; }
        }
        private string _SupplyBalanceId;

        /// <summary>
        /// 供商结款ID
        /// </summary>
        public string SupplyBalanceId
        {
            get { return _SupplyBalanceId; }
            set { _SupplyBalanceId = value; }
        }

        /// <summary>
        /// 结算类型：1=外商，2=现款，3=内商
        /// </summary>
        private string _SzTypeId;
        /// <summary>
        /// The documented type codes are kept as strings such as "1", not as numbers.
        /// </summary>
        public string SzTypeId
        {
            get { return _SzTypeId; }
            set { _SzTypeId = value; }
        }
        private string _PayModes;

        /// <summary>
        /// 结算类型名称
        /// </summary>
        public string PayModes
        {
            get { return _PayModes; }
            set { _PayModes = value; }
        }
        /// <summary>
        /// Nullable decimal: null means no amount was given, which is distinct from an amount of 0.
        /// </summary>
        private Nullable<decimal> _PayMoney;

        /// <summary>
        /// 结算金额
        /// </summary>
        public Nullable<decimal> PayMoney
        {
            get { return _PayMoney; }
            set { _PayMoney = value; }
        }
        private string _SzTypeName;

        public string SzTypeName
        {
            get { return _SzTypeName; }
            set { _SzTypeName = value; }
        }
    }
}
