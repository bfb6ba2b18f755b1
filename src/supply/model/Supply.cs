/*
 * Holds one purchase document: the supplier, batch, car number, employee, totals, and the lists of
 * items, products and payments. Three read-only properties derive display values. IsJh comes from
 * the document type, CarNoOrCustom from the car mode, and ZFFS from the pay list through
 * PayModeEnum.Describe.
 */
using System;
using System.Collections.Generic;
using ValriRa.common.byenum;
using ValriRa.common.model;
using ValriRa.common.utils;

namespace ValriRa.supply.model
{
    /// <summary>
    /// 进货单：供商进货JH、货主代销进货DXJH（及作废FJ）
    /// </summary>
    public class Supply : OrderBaseModel
    {
        public string Id { get; set; }

        public string SupplyCode { get; set; }

        public string SupplyBatchCode { get; set; }

        /// <summary>
        /// 批次状态 3已核算
        /// </summary>
        public int? SupplyBatchState { get; set; }

        public string SupplierId { get; set; }

        public string SupplierCode { get; set; }

        public string SupplierName { get; set; }

        public string SupplierMobilePhone { get; set; }

        /// <summary>
        /// 1货主 2供商
        /// </summary>
        public int? SupplierRole { get; set; }

        /// <summary>
        /// 1车号 2自定义
        /// </summary>
        public int? CarMode { get; set; }

        public string CarNo { get; set; }

        public string EmployeeCode { get; set; }

        public string EmployeeName { get; set; }

        public decimal? SupplyCount { get; set; }

        public decimal? SupplyWeight { get; set; }

        public decimal? SupplyMoney { get; set; }

        public decimal? RealMoney { get; set; }

        /// <summary>
        /// 抹零（优惠）金额
        /// </summary>
        public decimal? MlMoney { get; set; }

        /// <summary>
        /// MakePostSupply loops over this list, so it must not be null when the supply is sent.
        /// </summary>
        public List<SupplyItem> ItemList { get; set; }

        public List<product.model.Product> ProductList { get; set; }

        public List<pay.model.Pay> PayList { get; set; }

        /// <summary>
        /// 供商进货（JH/JHFJ）为true，货主代销进货为false
        /// </summary>
        public bool IsJh
        {
            // Only these two exact codes give true; DXJH and a null type give false.
            get { return DocumentType == "JH" || DocumentType == "JHFJ"; }
        }

        /// <summary>
        /// 1为车号，2为自定义，其他为null，同Product.CarNoOrCustom
        /// </summary>
        public string CarNoOrCustom
        {
            get
            {
                // Example: mode 1 with CarNo "A1" gives "车号:A1". A null or other mode gives null
                // even when CarNo is set.
                if (CarMode == 1)
                {
                    return "车号:" + CarNo;
                }
                else if (CarMode == 2)
                {
                    return "自定义:" + CarNo;
                }
                return null;
            }
        }

        /// <summary>
        /// 支付方式 用于显示与打印，规则同SupplierDz.ZFFS
        /// </summary>
        public string ZFFS
        {
            // Recomputed on each read, so it follows any change to PayList.
            get { return PayModeEnum.Describe(PayList, null); }
        }
    }
}
