/*
 * Carries one income or expense order with its type, employee, amount, pay modes or pay list and
 * state, and adds two display strings, one for the amount and one for the pay method.
 */
using System;
using System.Collections.Generic;
using ValriRa.common.byenum;
using ValriRa.common.model;
using ValriRa.common.utils;

namespace ValriRa.sz.model
{
    /// <summary>
    /// 收支单：支出ZC、收入SR（及作废FJ）
    /// </summary>
    public class SzOrder : OrderBaseModel
    {
        public string Id { get; set; }

        public string SzCode { get; set; }

        public string SzTypeId { get; set; }

        public string SzTypeName { get; set; }

        public string EmployeeName { get; set; }

        public decimal? PayMoney { get; set; }

        /// <summary>
        /// 付款方式 多个用逗号隔开，有PayList时以PayList为准
        /// </summary>
        public string PayModes { get; set; }

        public List<pay.model.Pay> PayList { get; set; }

        /// <summary>
        /// 状态 见OrderStateEnum
        /// </summary>
        public byte? State { get; set; }

        public string PayMoneyAsString
        {
            // A null PayMoney is formatted as zero with two decimals.
            get { return MathCalculateUtil.RoundAsStringWithDecimalExactly(PayMoney.GetValueOrDefault(), 2); }
        }

        /// <summary>
        /// 支付方式 用于显示与打印，规则同SupplierDz.ZFFS
        /// </summary>
        public string ZFFS
        {
            // Both PayList and PayModes are handed to PayModeEnum.Describe, which builds the text.
            get { return PayModeEnum.Describe(PayList, PayModes); }
        }
    }
}
