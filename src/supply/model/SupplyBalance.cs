/*
 * Holds one balance or take-down document: batch and car, how the consignment fee is charged, the
 * money split into sales, fee, costs, balance and debt, and its product and cost lists. IsHz tells
 * a consignor document from the prefix of the type. SupplyBatchCodeWithCarNo builds the batch
 * label shown on the document.
 */
using System.Collections.Generic;
using ValriRa.common.model;

namespace ValriRa.supply.model
{
    /// <summary>
    /// 核算/下架单：货主代销核算DXHS、代销下架DXXJ、供商下架XJ（及作废FJ）
    /// </summary>
    public class SupplyBalance : OrderBaseModel
    {
        public string Id { get; set; }

        public string BalanceCode { get; set; }

        public string SupplierId { get; set; }

        public string SupplierCode { get; set; }

        public string SupplierName { get; set; }

        public string SupplyBatchCode { get; set; }

        /// <summary>
        /// 批次状态 3已核算
        /// </summary>
        public int? SupplyBatchState { get; set; }

        /// <summary>
        /// 1车号 2自定义
        /// </summary>
        public int? CarMode { get; set; }

        public string CarNo { get; set; }

        public string EmployeeCode { get; set; }

        public string EmployeeName { get; set; }

        /// <summary>
        /// 代销费方式（HsTypeEnum）
        /// </summary>
        public int? HsType { get; set; }

        /// <summary>
        /// 销售实收金额
        /// </summary>
        public decimal? SaleRealMoney { get; set; }

        /// <summary>
        /// 代销费
        /// </summary>
        public decimal? DxMoney { get; set; }

        /// <summary>
        /// 费用
        /// </summary>
        public decimal? SzMoney { get; set; }

        /// <summary>
        /// 核算金额（应付货主）
        /// </summary>
        public decimal? HsMoney { get; set; }

        /// <summary>
        /// QkMoney, QkPaidMoney and ActualQkMoney are nullable and are kept separately.
        /// </summary>
        public decimal? QkMoney { get; set; }

        public decimal? QkPaidMoney { get; set; }

        /// <summary>
        /// 实际欠款，null表示未设置
        /// </summary>
        public decimal? ActualQkMoney { get; set; }

        public List<SupplyBalanceProduct> ProductList { get; set; }

        public List<SupplyBalanceSz> SzList { get; set; }

        /// <summary>
        /// 货主（代销）单据为true，供商单据为false
        /// </summary>
        public bool IsHz
        {
            // Any type beginning with DX counts, so DXHS and DXXJ give true; XJ and a null type
            // give false.
            get { return DocumentType != null && DocumentType.StartsWith("DX"); }
        }

        /// <summary>
        /// 批次号，有车号时跟上车号（或自定义）
        /// </summary>
        public string SupplyBatchCodeWithCarNo
        {
            get
            {
                string result = "批次:" + SupplyBatchCode;
                // A blank car number leaves only the batch, whatever the mode.
                if (string.IsNullOrWhiteSpace(CarNo))
                    return result;
                if (CarMode == 1)
                    return result + " 车号:" + CarNo;
                if (CarMode == 2)
                    return result + " 自定义:" + CarNo;
                // Example: batch B7, CarNo 12 and mode 1 give "批次:B7 车号:12". A mode other than 1
                // or 2 puts the number after a bare space.
                return result + " " + CarNo;
            }
        }
    }
}
