/*
 * Holds one product line of a notice order, mapped column by column to t_notice_order_detail
 * through ByTable attributes. Json.NET serializes it in opt-out mode, so every public property is
 * written unless it is marked JsonIgnore. Besides the stored fields, it derives three display
 * strings: a supplier name shortened for role 2, a price with its unit, and a count or weight with
 * its unit. The unit comes from ProductSaleMode and the tenant's weight unit.
 */
using Newtonsoft.Json;
using System;
using System.Windows;
using ValriRa.common.annotation;
using ValriRa.common.byenum;
using ValriRa.common.model;
using ValriRa.common.utils;
using ValriRa.tenant.model;

namespace ValriRa.noticeorder.model
{
   [JsonObject(MemberSerialization.OptOut)]
   [ByTable(Table = "t_notice_order_detail")]
   public class NoticeOrderDetail:BaseModel
    {
      [ByTable(Column = "id",PrimaryKey =true)]
      public string Id { get; set; }
        /// <summary>
        /// Backing value for SupplierName; the full stored name stays here even when the getter
        /// returns a shortened one.
        /// </summary>
        private string _supplierName;

        /// <summary>
        /// 排序
        /// </summary>
        [ByTable(Column = "px")]
      public int? Px { get; set; }

      /// <summary>
      /// 订单id
      /// </summary>
      [ByTable(Column = "order_id")]
      public string OrderId { get; set; }

      /// <summary>
      /// 商品数量
      /// </summary>
      [ByTable(Column = "product_count")]
      public decimal? ProductCount { get; set; }

      /// <summary>
      /// 商品重量
      /// </summary>
      [ByTable(Column = "product_weight")]
      public decimal? ProductWeight { get; set; }

      /// <summary>
      /// 商品价格
      /// </summary>
      [ByTable(Column = "product_price")]
      public decimal? ProductPrice { get; set; }

      /// <summary>
      /// 商品名称
      /// </summary>
      [ByTable(Column = "product_name")]
      public string ProductName { get; set; }

      /// <summary>
      /// 供应批次
      /// </summary>
      [ByTable(Column = "supply_batch_code")]
      public string SupplyBatchCode { get; set; }

      /// <summary>
      /// 供应车牌号
      /// </summary>
      [ByTable(Column = "supply_car_no")]
      public string SupplyCarNo { get; set; }

      /// <summary>
      /// 供应商名称
      /// </summary>
      [ByTable(Column = "supplier_name")]
      public string SupplierName
      {
         get
         {
            // Only role 2 is shortened. An 8-character name comes back as its first 6; a name of 6
            // or fewer characters, or any other role, is returned unchanged. Json.NET reads
            // through this getter, so the shortened form is also what gets serialized.
            if (SupplierRole == 2)
            {
               if (!string.IsNullOrWhiteSpace(_supplierName) && _supplierName.Length > 6)
               {
                  return _supplierName.Substring(0, 6);
               }
            }
            return _supplierName;
         }
         set
         {
            _supplierName = value;
         }
      }

      /// <summary>
      /// 供应商角色 1:供应;2:露天;
      /// </summary>
      [ByTable(Column = "supplier_role")]
      public int? SupplierRole { get; set; }


      /// <summary>
      /// 是否显示供应商信息
      /// </summary>
      public bool ShowSupplierName { get; set; }

        /// <summary>
        /// 是否显示供应商信息
        /// </summary>
        public bool PrintShowSupplierName { get; set; }

      /// <summary>
      /// 商品销售方式：
      /// 1：按重量销售 
      /// 2：按数量销售
      /// </summary>
      [ByTable(Column = "product_sale_mode")]
      public Int32? ProductSaleMode { get; set; }

      /// <summary>
      /// Carries no ByTable column and is left out of JSON.
      /// </summary>
      [JsonIgnore]
      public String Index { get; set; }
      [JsonIgnore]
      public string ProductPriceAsString
      {
         get
         {
            // A null price counts as 0 here, so null, zero and negative prices all show as the
            // placeholder.
            if (ProductPrice.GetValueOrDefault() <= 0)
            {
               return "***";
            }
            // Any sale mode other than BYWEIGHT, including null, gets the per-piece unit 件.
            // MathCalculateUtil rounds the price to two decimals before the slash and unit are
            // appended.
            return MathCalculateUtil.RoundAsStringWithDecimalExactly((decimal)ProductPrice, 2) + "/" + (ProductSaleMode == (int)ProductSaleModeEnum.BYWEIGHT ? TenantConfig.GetProductWeightUnit() : "件");
         }
      }
      /// <summary>
      /// 获取商品数量或者重量
      /// </summary>
      public string ProductCountOrWeightAsString
      {
         get
         {
            // The 0.#### pattern allows at most four decimals and drops trailing zeros.
            if (ProductSaleMode == (int)ProductSaleModeEnum.BYCOUNT)
            {
               return MathCalculateUtil.ToString(ProductCount, "0.####") + "件";
            }
            else if (ProductSaleMode == (int)ProductSaleModeEnum.BYWEIGHT)
            {
               return MathCalculateUtil.ToString(ProductWeight, "0.####") + TenantConfig.GetProductWeightUnit();
            }
            // A null or unknown sale mode gives null rather than an empty string. Unlike the price
            // string, this property is not JsonIgnore, so it is serialized too.
            return null;
         }
      }
   }
}
