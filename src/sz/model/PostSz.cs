/*
 * Plain data holders for sz records, with every value type nullable so an unset field stays null
 * instead of becoming zero or a default date. PostSupplierSz ties a record to a supply batch and
 * carries a list of PostPay entries. PostSz has no batch; it carries a document type, pay modes as
 * one string, a total amount and a vip id. Neither class checks or sets any field itself, so any
 * defaults and validation are left to the code that fills them.
 */
using System;
using System.Collections.Generic;
using ValriRa.pay.model;

namespace ValriRa.sz.model
{
    /// <summary>
    /// Describes a supplier-side record; it carries payments as separate PostPay objects rather
    /// than the single mode string and amount used by PostSz.
    /// </summary>
    public class PostSupplierSz
    {
        private string _id;
        private string _szTypeId;
        private string _supplyBatchId;
        private string _description;
        private byte? _enabled;
        private DateTime? _createdTime;
        /// <summary>
        /// Not initialised here, so PayList is null until a caller assigns a list; code that reads
        /// it has to allow for null.
        /// </summary>
        private List<PostPay> _payList;

        public string Id
        {
            get => _id;
            set => _id = value;
        }

        public string SzTypeId
        {
            get => _szTypeId;
            set => _szTypeId = value;
        }

        public string SupplyBatchId
        {
            get => _supplyBatchId;
            set => _supplyBatchId = value;
        }

        public string Description
        {
            get => _description;
            set => _description = value;
        }

        public byte? Enabled
        {
            get => _enabled;
            set => _enabled = value;
        }

        public DateTime? CreatedTime
        {
            get => _createdTime;
            set => _createdTime = value;
        }

        public List<PostPay> PayList
        {
            get => _payList;
            set => _payList = value;
        }
    }
    /// <summary>
    /// Describes an sz record with payment information held directly on it rather than as a list of
    /// PostPay objects.
    /// </summary>
    public class PostSz
    {
        private string _id;
        private string _szTypeId;
        private string _documentType;
        private string _description;
        private byte? _enabled;
        private DateTime? _createdTime;
        private string _payModes;
        /// <summary>
        /// Held as decimal so amounts keep exact base-ten cents; null means no amount was given,
        /// which differs from an amount of zero.
        /// </summary>
        private decimal? _payMoney;
        private string _vipId;

        public string Id
        {
            get => _id;
            set => _id = value;
        }

        public string SzTypeId
        {
            get => _szTypeId;
            set => _szTypeId = value;
        }

        public string DocumentType
        {
            get => _documentType;
            set => _documentType = value;
        }

        public string Description
        {
            get => _description;
            set => _description = value;
        }

        public byte? Enabled
        {
            get => _enabled;
            set => _enabled = value;
        }

        public DateTime? CreatedTime
        {
            get => _createdTime;
            set => _createdTime = value;
        }

        public string PayModes
        {
            get => _payModes;
            set => _payModes = value;
        }

        public decimal? PayMoney
        {
            get => _payMoney;
            set => _payMoney = value;
        }

        public string VipId
        {
            get => _vipId;
            set => _vipId = value;
        }
    }
}
