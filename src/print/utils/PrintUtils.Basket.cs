/*
 * Turns business records into printed tickets by filling `#{...}` placeholders in markup templates
 * from PrintTemplate and sending the result to the configured printer. Public entry points mostly
 * hand the work to `Task.Run`, so building and printing happen off the caller's thread, and
 * exceptions are caught and logged inside each builder. Each builder follows the same order: get a
 * dialog from CheckPrinter and stop if it is null, store the record with SaveLastPrint, replace
 * placeholders, add tenant info, wrap the markup as a flow document, then print. The static
 * `_lastPrintObject` links SaveLastPrint to RepeatPrint, which reprints the stored record by its
 * runtime type with `isDirectly` set to false.
 */
using System;
using System.Security;
using System.Threading.Tasks;
using System.Windows.Controls;
using ValriRa.app;
using ValriRa.basket.model;
using ValriRa.common;
using ValriRa.common.byenum;
using ValriRa.common.cache;
using ValriRa.common.utils;
using ValriRa.sale.model;
using ValriRa.supply.model;

namespace ValriRa.print.utils
{
    /// <summary>
    /// 打印报架票工具类
    /// </summary>
    public static partial class PrintUtils
    {
        #region 进销协议单打印
        /// <summary>
        /// 打印进销协议单(58mm)-（窄票打印）
        /// </summary>
        public static void PrintSupplyBalance(SupplyBalance supplyBalance, decimal supplierAccountBalance, bool isDirectly)
        {
            // Returns as soon as the task is queued, so the caller never sees print errors;
            // PrintSupplyBalanceSync runs on a pool thread.
            Task.Run(() => PrintSupplyBalanceSync(supplyBalance, supplierAccountBalance, isDirectly));
        }
        #endregion

        /// <summary>
        /// 盘点打印
        /// </summary>
        public static void PrintInventory(inventory.model.Inventory inventory, bool isDirectly)
        {
            Task.Run(() => PrintInventorySync(inventory, isDirectly));
        }

        /// <summary>
        /// 收支打印
        /// </summary>
        public static void PrintSz(sz.model.SzOrder szOrder, bool isDirectly)
        {
            Task.Run(() => PrintSzSync(szOrder, isDirectly));
        }

        /// <summary>
        /// 客户收支打印
        /// </summary>
        public static void PrintVipSz(vip.model.VipSz vipSz, decimal vipAccountBalance, bool isDirectly)
        {
            Task.Run(() => PrintVipSzSync(vipSz, vipAccountBalance, isDirectly));
        }

        /// <summary>
        /// 押筐打印
        /// </summary>
        public static void PrintBasket(Basket basket, decimal vipAccountBalance, bool isDirectly)
        {
            // The mode comes from the `print_ticket_mode` setting: "w" selects the wide layout and
            // any other value selects the narrow one.
            if (print.model.PrintConfig.Get("print_ticket_mode") == "w")
            {
                Task.Run(() => PrintBasketWide(basket, vipAccountBalance, isDirectly));
            }
            else if (PrintTemplate.WmImageSource() == null && PrintTemplate.SkImageSource() == null)
            {
                // With neither image source set, the narrow ticket is built on a pool thread like
                // the other entry points.
                Task.Run(() => PrintBasketSync(basket, vipAccountBalance, isDirectly));
            }
            else
            {
                // When either image source is non-null, the narrow ticket is built and printed
                // synchronously on the caller's thread instead of through `Task.Run`.
                PrintBasketSync(basket, vipAccountBalance, isDirectly);
            }
        }

        /// <summary>
        /// Builds the narrow basket ticket from the shared sale template, filling basket lines and
        /// totals and blanking the sale-only placeholders. Any exception, including one from
        /// CheckPrinter, is logged and the ticket is dropped.
        /// </summary>
        private static void PrintBasketSync(Basket basket, decimal vipAccountBalance, bool isDirectly)
        {
            try
            {
                // A null dialog means no printer is configured or found; CheckPrinter has already
                // logged why, so this returns quietly without updating the last printed object.
                var dialog = CheckPrinter();
                if (dialog == null) return;
                SaveLastPrint(basket);
                //普通打印模板
                var tempOrderContent = PrintTemplate.SaleTemplate;
                // MakeTenantName is called with `isWide` true even here, so the narrow title also
                // carries the document-type suffix.
                tempOrderContent = tempOrderContent.Replace("#{TenantName}", "<Paragraph TextAlignment='Center' FontSize='#{FontSizeTitle}'>" + MakeTenantName(basket.DocumentType, true) + "</Paragraph>");
                // "0000" marks a basket with no real customer; for such a basket the debt
                // paragraph below is left out.
                var hasVip = basket.VipCode != "0000";
                //头部
                var header = "<Paragraph Margin='0 5 0 0' TextAlignment='Left'>时间:" + basket.RecordedTime.GetValueOrDefault().ToString("yyyy-MM-dd HH:mm:ss")
                             + "<LineBreak/>单号:" + SecurityElement.Escape(basket.BasketCode)
                             + "<LineBreak/>职员:" + SecurityElement.Escape(basket.EmployeeName)
                             + "<LineBreak/>客户:" + SecurityElement.Escape(basket.VipName)
                             + "</Paragraph>";
                tempOrderContent = tempOrderContent.Replace("#{Header}", header);

                var lineParagraph = "<Paragraph BorderBrush='#666' BorderThickness='0 1 0 0' Margin='0 5 0 0' Padding='0 5 0 0' TextAlignment='Left'>";
                var basketInfo = "";
                // Document types XTTY, TY and TYFJ switch the label from "押筐" to "退筐"; every other
                // type keeps "押筐", both for item lines and for the total.
                var strt = "押筐";
                if (basket.DocumentType == "XTTY" ||
                           basket.DocumentType == "TY" ||
                           basket.DocumentType == "TYFJ")
                {
                    strt = "退筐";
                }
                // Each item becomes "label:<LineBreak/>count×price=money" in the large font, and a
                // LineBreak separates it from the previous item.
                foreach (var item in basket.BasketItemList)
                {
                    if (!string.IsNullOrWhiteSpace(basketInfo))
                    {
                        basketInfo += "<LineBreak/>";
                    }
                    // Absolute values are used so returns print as positive numbers. Example:
                    // count -3, price 10, money -30 prints "3×10.00=30.00".
                    basketInfo = basketInfo + strt + ":<LineBreak/>" + PrintTemplate.WrapperByLargeFontSizeRun(
                        Math.Abs(item.BasketCount.GetValueOrDefault()) + "×"
                        + MathCalculateUtil.RoundAsStringWithDecimalExactly(Math.Abs(item.BasketPrice.GetValueOrDefault()), 2) + "="
                        + MathCalculateUtil.RoundAsStringWithDecimalExactly(Math.Abs(item.BasketMoney.GetValueOrDefault()), 2));
                }
                // An empty item list leaves basketInfo empty, so neither the item paragraph nor
                // the total paragraph is printed.
                if (basketInfo != "")
                {
                    basketInfo = lineParagraph + basketInfo + "</Paragraph>";
                    //合计
                    basketInfo += lineParagraph + strt + ":" + PrintTemplate.WrapperByLargeFontSizeRun(Convert.ToString(Math.Abs(basket.TotalCount.GetValueOrDefault())))
                                  + "<LineBreak/>金额:" + PrintTemplate.WrapperByLargeFontSizeRun(MathCalculateUtil.RoundAsStringWithDecimalExactly(Math.Abs(basket.TotalMoney.GetValueOrDefault()), 2))
                                  + "<LineBreak/>支付方式:" + basket.ZFFS
                                  + "</Paragraph>";
                }
                // The sale template has placeholders that a basket does not use; they are replaced
                // with empty strings so no raw `#{...}` text reaches the printout.
                tempOrderContent = tempOrderContent.Replace("#{Product}", "");
                tempOrderContent = tempOrderContent.Replace("#{ExtraInfo}", "");
                tempOrderContent = tempOrderContent.Replace("#{ZcInfo}", "");
                tempOrderContent = tempOrderContent.Replace("#{PayInfo}", "");
                tempOrderContent = tempOrderContent.Replace("#{Summary}", "");
                tempOrderContent = tempOrderContent.Replace("#{BasketInfo}", basketInfo);

                //客户欠款
                if (hasVip)
                {
                    // The balance is negated before printing. Example: a balance of -150.5 prints
                    // as "应收欠款:150.50".
                    var vipInfo = lineParagraph + "应收欠款:" + MathCalculateUtil.RoundAsStringWithDecimalExactly(-vipAccountBalance, 2) + "</Paragraph>";
                    tempOrderContent = tempOrderContent.Replace("#{VipInfo}", vipInfo);
                }
                else
                {
                    tempOrderContent = tempOrderContent.Replace("#{VipInfo}", "");
                }

                //备注、作废信息
                var description = "";
                // The remark and the void note share one paragraph. The paragraph is opened by
                // whichever part comes first and closed only if something was written.
                var modifiedDescription = basket.ModifiedDescription;
                if (!string.IsNullOrWhiteSpace(modifiedDescription))
                {
                    description += lineParagraph + "备注:" + SecurityElement.Escape(modifiedDescription);
                }
                if (IsZf(basket.DocumentType))
                {
                    // If there is no remark, this opens the paragraph itself; otherwise it
                    // continues the remark's paragraph after a line break.
                    description += description == "" ? lineParagraph + "作废:" : "<LineBreak/>作废:";
                    description += SecurityElement.Escape(MakeZfBz(basket.RejectedEmployeeName, basket.RejectedTime.GetValueOrDefault(), basket.RejectedDescription));
                }
                if (description != "")
                {
                    description += "</Paragraph>";
                }
                tempOrderContent = tempOrderContent.Replace("#{Description}", description);

                //打印厂商
                tempOrderContent = PrintTemplate.MakeTenantInfo(tempOrderContent, true);
                //执行打印
                DoPrint(dialog, PrintTemplate.MakeFlowDocument(basket.DocumentType, tempOrderContent, true));
            }
            catch (Exception ex)
            {
                // Message and stack trace are logged separately. Nothing is rethrown, so a failed
                // print ends silently as far as the caller can tell.
                App.log.Error(ex.Message);
                App.log.Error(ex.StackTrace);
            }
        }

        #region 宽票打印
        /// <summary>
        /// Builds the wide supply-balance ticket. pageHeight starts at a base value and grows with
        /// each product row and each expense line, and the total is passed to DoPrintWide.
        /// </summary>
        private static void PrintSupplyXjWide(SupplyBalance supplyBalance, bool isDirectly)
        {
            var dialog = CheckPrinter();
            if (dialog == null) return;
            try
            {
                SaveLastPrint(supplyBalance);
                //普通打印模板
                var tempOrderContent = PrintTemplate.SupplyXjTemplateWide;
                tempOrderContent = tempOrderContent.Replace("#{TenantName}", MakeTenantName(supplyBalance.DocumentType, true));
                // IsHz chooses the "货主:" label; otherwise the record's name is labelled "供商:".
                tempOrderContent = tempOrderContent.Replace("#{SupplierInfo}", (supplyBalance.IsHz ? "货主:" : "供商:") + SecurityElement.Escape(supplyBalance.SupplierName))
                  .Replace("#{SupplyBatchCode}", SecurityElement.Escape(supplyBalance.SupplyBatchCodeWithCarNo))
                  .Replace("#{CreatedTime}", supplyBalance.RecordedTime.GetValueOrDefault().ToString("yyyy-MM-dd HH:mm:ss"))
                  .Replace("#{EmployeeInfo}", SecurityElement.Escape(supplyBalance.EmployeeName))
                  .Replace("#{OrderCode}", SecurityElement.Escape(supplyBalance.BalanceCode))
                  .Replace("#{PrintTime}", MakePrintTime(isDirectly, supplyBalance.RecordedTime.GetValueOrDefault(), IsZf(supplyBalance.DocumentType), supplyBalance.RejectedTime.GetValueOrDefault()))
                  ;

                var product = "";
                // Example: two products and one expense give 200.31333333 + 2×24.11 + 20.11 =
                // 268.64333333.
                var pageHeight = 200.31333333;
                foreach (SupplyBalanceProduct supplyBalanceProduct in supplyBalance.ProductList)
                {
                    // Builds one six-cell table row per product: name, supply amount, sale amount,
                    // gap with unit, sale money and average price. Only the product name is
                    // escaped.
                    product += "<TableRow>\n" +
                    "    <TableCell Style='{StaticResource BorderedCell}'>\n" +
                    "       <Paragraph TextAlignment='Center'>" + SecurityElement.Escape(supplyBalanceProduct.ProductName) + "</Paragraph>\n" +
                    "    </TableCell>\n" +
                    "    <TableCell Style='{StaticResource BorderedCell}'>\n" +
                    "       <Paragraph TextAlignment='Right'>" + supplyBalanceProduct.SupplyCountWithWeightAsString + "</Paragraph>\n" +
                    "    </TableCell>\n" +
                     "    <TableCell Style='{StaticResource BorderedCell}'>\n" +
                     "       <Paragraph TextAlignment='Right'>" + supplyBalanceProduct.SaleCountWithWeightAsString + "</Paragraph>\n" +
                    "    </TableCell>\n" +
                    "    <TableCell Style='{StaticResource BorderedCell}'>\n" +
                    "       <Paragraph TextAlignment='Right'>" + supplyBalanceProduct.Gap + supplyBalanceProduct.Unit + "</Paragraph>\n" +
                    "    </TableCell>\n" +
                    "    <TableCell Style='{StaticResource BorderedCell}'>\n" +
                    "       <Paragraph TextAlignment='Right'>" + supplyBalanceProduct.SaleRealMoney.GetValueOrDefault() + "</Paragraph>\n" +
                    "    </TableCell>\n" +
                    "    <TableCell Style='{StaticResource BorderedCell}'>\n" +
                    "       <Paragraph TextAlignment='Right'>" + supplyBalanceProduct.AveragePriceAsString + "</Paragraph>\n" +
                    "    </TableCell>\n" +
                    "</TableRow>\n";
                    pageHeight += 24.11;
                    
                }
                // The sale money total is rounded to two places before it is substituted.
                tempOrderContent = tempOrderContent.Replace("#{Product1}", product).Replace("#{SaleMoney}", MathCalculateUtil.RoundAsStringWithDecimalExactly(supplyBalance.SaleRealMoney.GetValueOrDefault(),2));
                tempOrderContent = tempOrderContent.Replace("#{Product1}", product);

                string zc = "";
                // Expense lines are added only when SzList has entries, but the "费用支出" total line
                // after this block is always written, using SzMoney or 0.
                if (supplyBalance.SzList != null && supplyBalance.SzList.Count > 0)
                {
                    foreach (var sz in supplyBalance.SzList)
                    {
                        zc += "<Paragraph TextAlignment='Left' Margin='0 0 0 3'>" + SecurityElement.Escape(sz.SzTypeName) + ":" + MathCalculateUtil.RoundAsStringWithDecimalExactly(sz.PayMoney.GetValueOrDefault(), 2) + "</Paragraph>";
                        pageHeight += 20.11;
                    }
                }
                zc += "<Paragraph TextAlignment='Right'>费用支出:" + MathCalculateUtil.RoundAsStringWithDecimalExactly(supplyBalance.SzMoney.GetValueOrDefault(), 2) + "</Paragraph>";
                tempOrderContent = tempOrderContent.Replace("#{Zc}", zc);

                // The "备注:" prefix is written even when Description is empty. For voided records
                // the rejecter, time and reason follow on the same line.
                string description = "备注:" + SecurityElement.Escape(supplyBalance.Description);
                if (IsZf(supplyBalance.DocumentType))
                {
                    description = description + " 作废:(" + SecurityElement.Escape(supplyBalance.RejectedEmployeeName) + " " + supplyBalance.RejectedTime.GetValueOrDefault().ToString("MM-dd HH:mm") + ")" + SecurityElement.Escape(supplyBalance.RejectedDescription);
                }
                tempOrderContent = tempOrderContent.Replace("#{Description}", description);

                //打印厂商
                tempOrderContent = PrintTemplate.MakeTenantInfoWide(tempOrderContent, 0);
                // Tenant info must be filled in before this step, because the markup is wrapped
                // into a flow document here and then passed straight to DoPrintWide.
                tempOrderContent = PrintTemplate.MakeFlowDocumentWide(supplyBalance.DocumentType, tempOrderContent);
                //执行打印
                DoPrintWide(dialog, tempOrderContent, pageHeight, 30);
            }
            catch (Exception ex)
            {
                App.log.Error(ex.Message);
                App.log.Error(ex.StackTrace);
            }
        }
        /// <summary>
        /// Builds the wide basket ticket. Header fields are filled directly, while item rows,
        /// remarks and the summary go into a ProductInfo that MakeBasketItemListWide renders into
        /// the template.
        /// </summary>
        private static void PrintBasketWide(Basket basket, decimal vipAccountBalance, bool isDirectly)
        {
            var dialog = CheckPrinter();
            if (dialog == null) return;
            try
            {
                SaveLastPrint(basket);
                //普通打印模板
                var tempOrderContent = PrintTemplate.BasketTemplateWide;
                tempOrderContent = tempOrderContent.Replace("#{TenantName}", MakeTenantName(basket.DocumentType, true));

                tempOrderContent = tempOrderContent.Replace("#{VipInfo}", "客户:" + SecurityElement.Escape(basket.VipName))
                     .Replace("#{VipMobilePhone}", "手机:" + SecurityElement.Escape(basket.VipMobilePhone))
                     .Replace("#{CreatedTime}", "录入:" + basket.RecordedTime.GetValueOrDefault().ToString("yyyy-MM-dd HH:mm:ss"))
                     .Replace("#{EmployeeInfo}", "职员:" + SecurityElement.Escape(basket.EmployeeName))
                     .Replace("#{OrderCode}", "单号:" + SecurityElement.Escape(basket.BasketCode))
                     .Replace("#{PrintTime}", "打印:" + MakePrintTime(isDirectly, basket.RecordedTime.GetValueOrDefault(), IsZf(basket.DocumentType), basket.RejectedTime.GetValueOrDefault()))
                     ;
                //总数
                var strt = "押筐";
                var strj = "金额";
                // The same three document types as in the narrow ticket switch the label to "退筐".
                if (basket.DocumentType == "XTTY" ||
                           basket.DocumentType == "TY" ||
                           basket.DocumentType == "TYFJ")
                {
                    strt = "退筐";
                }


                // For a back-filled basket (IsBd), the remark is prefixed with "(补:MM-dd)" from
                // CreatedTime. The void note is set only when IsZf is true and stays null
                // otherwise.
                ZfBzInfo zfBzInfo = new ZfBzInfo
                {
                    Bz = (basket.IsBd? "(补:" + basket.CreatedTime.GetValueOrDefault().ToString("MM-dd") + ")" : "") + basket.ModifiedDescription,
                    ZfBz = IsZf(basket.DocumentType) ? MakeZfBz(basket.RejectedEmployeeName, basket.RejectedTime.GetValueOrDefault(), basket.RejectedDescription) : null
                };
                // Example summary: total count -4, money -40 and payment "现金" give "押筐:4
                // 金额:40.00(现金)", or "退筐:..." for return types.
                var productSummary = strt + ":" + Math.Abs(basket.TotalCount.GetValueOrDefault()) +
                                        " " + strj + ":" + MathCalculateUtil.RoundAsStringWithDecimalExactly(Math.Abs(basket.TotalMoney.GetValueOrDefault()), 2)
                                        + "(" + basket.ZFFS + ")"
                ;
                ProductInfo productInfo = new ProductInfo() { ZfBzInfo = zfBzInfo, ProductSummary = productSummary };

                // Example: 2 items fall below the minimum of three rows, so pageHeight = 176.21 +
                // 48.22 + 3×24.11 = 296.76; 5 items give 224.43 + 120.55 = 344.98.
                double pageHeight = 176.21;
                pageHeight += 48.22;

                //表格第一行
                var productRows = "";
                // The bold header row is built here and put into `#{ProductListHeaderRow}`; the
                // item rows themselves are rendered later by MakeBasketItemListWide.
                productRows += "<TableRow FontWeight='Bold'>\n" +
                                        "                                <TableCell Style='{StaticResource BorderedCell}'>\n" +
                                        "                                    <Paragraph TextAlignment='Center'>个数</Paragraph>\n" +
                                        "                                </TableCell>\n" +
                                        "                                <TableCell Style='{StaticResource BorderedCell}'>\n" +
                                        "                                    <Paragraph TextAlignment='Center'>单价</Paragraph>\n" +
                                        "                                </TableCell>\n" +
                                        "                                <TableCell Style='{StaticResource BorderedCell}'>\n" +
                                        "                                    <Paragraph TextAlignment='Center'>金额</Paragraph>\n" +
                                        "                                </TableCell>\n" +
                                        "                            </TableRow>\n";
                tempOrderContent = tempOrderContent.Replace("#{ProductListHeaderRow}", productRows);
                var num = basket.BasketItemList.Count;
                // The item count sets the reserved height, with room for at least three rows even
                // when the list is shorter.
                pageHeight += (num <= 3 ? 3 : num) * 24.11;
                foreach (var item in basket.BasketItemList)
                {
                    var unit ="";
                    // Count and money are printed as absolute values, but the unit price is
                    // printed with its own sign. `unit` is empty, so the count carries no unit
                    // text.
                    var printProduct = new print.model.PrintProduct()
                    {
                        ProductCount = Math.Abs(item.BasketCount.GetValueOrDefault()) + unit,
                        UnitPrice = MathCalculateUtil.RoundAsStringWithDecimalExactly(item.BasketPrice.GetValueOrDefault(), 2),
                        TotalMoney = MathCalculateUtil.RoundAsStringWithDecimalExactly(Math.Abs(item.BasketMoney.GetValueOrDefault()), 2)
                    };
                    productInfo.PrintProductList.Add(printProduct);
                }

                //加上厂商信息
                tempOrderContent = PrintTemplate.MakeBasketItemListWide(tempOrderContent, productInfo, 0);
                //打印厂商
                tempOrderContent = PrintTemplate.MakeTenantInfoWide(tempOrderContent, 0);
                // MakeBasketItemListWide and MakeTenantInfoWide must run before this call, because
                // they work on the raw template markup.
                tempOrderContent = PrintTemplate.MakeFlowDocumentWide(basket.DocumentType, tempOrderContent);
                //执行打印
                DoPrintWide(dialog, tempOrderContent, pageHeight, 30);
            }
            catch (Exception ex)
            {
                App.log.Error("PrintUtils->DoPrint");
                App.log.Error(ex.Message);
                App.log.Error(ex.StackTrace);
            }
        }

        /// <summary>
        /// Builds the wide customer income/expense ticket, handing the title and body to
        /// PrintTemplate helpers. It passes -1 as the height to DoPrintWide instead of computing
        /// one.
        /// </summary>
        private static void PrintVipSzWide(vip.model.VipSz vipSz, decimal vipAccountBalance, bool isDirectly)
        {
            var dialog = CheckPrinter();
            if (dialog == null) return;
            try
            {
                SaveLastPrint(vipSz);
                //普通打印模板
                var tempOrderContent = PrintTemplate.VipSzTemplateWide;
                tempOrderContent = tempOrderContent.Replace("#{TenantName}", MakeTenantName(vipSz.DocumentType, true));
                tempOrderContent = PrintTemplate.MakeVipSzTitle(tempOrderContent, vipSz, isDirectly);
                tempOrderContent = PrintTemplate.MakeVipSzOrderContentWide(tempOrderContent, vipSz, 0);
                //打印厂商
                tempOrderContent = PrintTemplate.MakeTenantInfoWide(tempOrderContent, 0);
                tempOrderContent = PrintTemplate.MakeFlowDocumentWide(vipSz.DocumentType, tempOrderContent);
                //执行打印
                DoPrintWide(dialog, tempOrderContent, -1, 50);
            }
            catch (Exception ex)
            {
                App.log.Error(ex.Message);
                App.log.Error(ex.StackTrace);
            }
        }
        #endregion

        /// <summary>
        /// Prints a wide sale ticket whose header uses fixed sample text, a fixed tenant title and
        /// fixed address and phone values, while the list comes from `sale`. It does not call
        /// SaveLastPrint, so RepeatPrint cannot reprint it.
        /// </summary>
        private static void PrintSaleTestWide(Sale sale)
        {
            var dialog = CheckPrinter();
            if (dialog == null) return;
            try
            {
                var tempOrderContent = PrintTemplate.SaleTemplateWide;
                tempOrderContent = tempOrderContent.Replace("#{TenantName}", "样例商行(销售单)");
                ////头部
                tempOrderContent = tempOrderContent.Replace("#{SupplierInfo}", "货主:张三")
                  .Replace("#{VipInfo}", "客户:" + SecurityElement.Escape(sale.VipName))
                  .Replace("#{EmployeeInfo}", "职员:" + SecurityElement.Escape(sale.EmployeeName))
                  .Replace("#{OrderCode}", "单号:" + SecurityElement.Escape(sale.SaleCode))
                  .Replace("#{PrintTime}", "打印:" + sale.CreatedTime.GetValueOrDefault().ToString("yyyy-MM-dd HH:mm:ss"))
                  .Replace("#{CreatedTime}", "录入:" + sale.CreatedTime.GetValueOrDefault().ToString("yyyy-MM-dd HH:mm:ss"))
                  ;

                // The payment method goes into Summary and the sale description into Bz; no void
                // note is set.
                ZfBzInfo zfBzInfo = new ZfBzInfo()
                {
                    Summary = "支付方式:" + sale.ZFFS,
                    Bz = sale.Description
                };
                //商品列表解析
                var productInfo = new ProductInfo() { ZfBzInfo = zfBzInfo };
                foreach (var p in sale.ProductList)
                {
                    var printProduct = new print.model.PrintProduct
                    {
                        ProductCode = p.ProductCode,
                        ProductName = p.ProductName,
                        ProductSpec = p.ProductSpec,
                        ProductPackageName = p.ProductPackageName,
                        ProductCount = p.ProductCount.GetValueOrDefault() == 0m ? "" : MathCalculateUtil.ToString(p.ProductCount.GetValueOrDefault(), "0.####"),
                        ProductWeight = p.ProductWeight.GetValueOrDefault() == 0m ? "" : MathCalculateUtil.ToString(p.ProductWeight.GetValueOrDefault(), "0.####"),
                        UnitPrice = MathCalculateUtil.RoundAsStringWithDecimalExactly(p.ProductPrice.GetValueOrDefault(), 2),
                        TotalMoney = MathCalculateUtil.RoundAsStringWithDecimalExactly(p.SaleMoney.GetValueOrDefault(), 2)
                    };
                    // When printing counts is turned off, a count or weight that has a value shows
                    // as "***", and one that is empty stays empty, so the table does not suggest
                    // values that were never there.
                    if (!print.model.PrintConfig.IsPrintItem("print_sale_count"))
                    {
                        printProduct.ProductCount = string.IsNullOrWhiteSpace(printProduct.ProductCount) ? "" : "***";
                        printProduct.ProductWeight = string.IsNullOrWhiteSpace(printProduct.ProductWeight) ? "" : "***";
                    }
                    // Price and money are replaced with "***" whenever their settings are off,
                    // even when the value is zero.
                    if (!print.model.PrintConfig.IsPrintItem("print_sale_price"))
                    {
                        printProduct.UnitPrice = "***";
                    }
                    if (!print.model.PrintConfig.IsPrintItem("print_sale_money"))
                    {
                        printProduct.TotalMoney = "***";
                    }
                    
                    productInfo.PrintProductList.Add(printProduct);
                }
                //小记行
                print.model.PrintProduct subTotal = new print.model.PrintProduct
                {
                    ProductCode = "小计",
                    ProductCount = sale.ProductCount.GetValueOrDefault() == 0m ? "" : MathCalculateUtil.ToString(sale.ProductCount.GetValueOrDefault(), "0.####"),
                    ProductWeight = sale.ProductWeight.GetValueOrDefault() == 0m ? "" : MathCalculateUtil.ToString(sale.ProductWeight.GetValueOrDefault(), "0.####"),
                    TotalMoney = MathCalculateUtil.RoundAsStringWithDecimalExactly(sale.RealMoney.GetValueOrDefault(), 2)
                };
                // The subtotal row follows the same masking rules. It has no unit price, so the
                // price setting does not affect it.
                if (!print.model.PrintConfig.IsPrintItem("print_sale_count"))
                {
                    subTotal.ProductCount = string.IsNullOrWhiteSpace(subTotal.ProductCount) ? "" : "***";
                    subTotal.ProductWeight = string.IsNullOrWhiteSpace(subTotal.ProductWeight) ? "" : "***";
                }
                if (!print.model.PrintConfig.IsPrintItem("print_sale_money"))
                {
                    subTotal.TotalMoney = "***";
                }
                // The subtotal is added last, so it is rendered as the final row after every
                // product.
                productInfo.PrintProductList.Add(subTotal);

                tempOrderContent = PrintTemplate.MakeSaleProductListWide(tempOrderContent, productInfo, 0);

                tempOrderContent = tempOrderContent.Replace("#{TenantAddress}", "示例市示例区示例路1号")
                                                   .Replace("#{TenantPhone}", "010-00000000");

                //执行打印
                tempOrderContent = PrintTemplate.MakeFlowDocumentWide(sale.DocumentType, tempOrderContent);
                // The height is a fixed constant here, not derived from the number of products.
                DoPrintWide(dialog, tempOrderContent, 296.75333333, 30);
            }
            catch (Exception ex)
            {
                App.log.Error(ex.Message);
                App.log.Error(ex.StackTrace);
            }
        }

        /// <summary>
        /// 重复打印(打印最后一次的打印单据)
        /// </summary>
        public static void RepeatPrint()
        {
            // Reprints `_lastPrintObject` by calling the matching public print method with
            // `isDirectly` false, so MakePrintTime stamps the current time. Balances are looked up
            // again, so the reprint shows the balance at reprint time.
            try
            {
                // Nothing has been printed yet, or every earlier print stopped at CheckPrinter, so
                // there is nothing to repeat.
                if (_lastPrintObject == null) return;
                if (_lastPrintObject is Sale)
                {
                    Sale sale = (Sale)_lastPrintObject;
                    var documentType = sale.DocumentType;
                    decimal vipAccountBalance = 0;
                    // A sale without a real customer ("0000") keeps a balance of 0 and skips the
                    // lookup.
                    if (sale.VipCode != "0000")
                    {
                        vipAccountBalance = vip.service.VipService.SelectAccountBalance(sale.VipId);
                    }
                    //销售类业务
                    if ("XS" == documentType
                        || "XT" == documentType
                        || "XSFJ" == documentType
                        || "XTFJ" == documentType)
                    {
                        // Only the four sales document types are reprinted; a stored Sale of any
                        // other type does nothing.
                        PrintSale(sale, vipAccountBalance, false);
                    }
                }
                else if (_lastPrintObject is vip.model.VipPay)
                {
                    vip.model.VipPay vipPay = (vip.model.VipPay)_lastPrintObject;
                    decimal vipAccountBalance = 0;
                    if (vipPay.VipCode != "0000")
                    {
                        vipAccountBalance = vip.service.VipService.SelectAccountBalance(vipPay.VipId);
                    }
                    PrintVipJs(vipPay, vipAccountBalance, false);
                }
                else if (_lastPrintObject is Supply)
                {
                    Supply supply = (Supply)_lastPrintObject;
                    decimal supplierAccountBalance = 0;
                    // The supplier balance is looked up only for a real supplier whose
                    // SupplierRole is 2; otherwise 0 is passed.
                    if (supply.SupplierCode != "0000" && supply.SupplierRole == 2)
                    {
                        supplierAccountBalance = ValriRa.supply.service.SupplierService.SelectAccountBalance(supply.SupplierId);
                    }
                    PrintSupply(supply, supplierAccountBalance, false);
                }
                else if (_lastPrintObject is SupplyBalance)
                {
                    SupplyBalance supplyBalance = (SupplyBalance)_lastPrintObject;
                    // Unlike the branches above, SupplyBalance, Basket and VipSz look up the
                    // balance without checking for the "0000" code.
                    decimal supplierAccountBalance = ValriRa.supply.service.SupplierService.SelectAccountBalance(supplyBalance.SupplierId);
                    PrintSupplyBalance(supplyBalance, supplierAccountBalance, false);
                }
                else if (_lastPrintObject is supplier.model.SupplierPay)
                {
                    supplier.model.SupplierPay supplierPay = (supplier.model.SupplierPay)_lastPrintObject;
                    decimal supplierAccountBalance = 0;
                    if (supplierPay.SupplierCode != "0000")
                    {
                        supplierAccountBalance = ValriRa.supply.service.SupplierService.SelectAccountBalance(supplierPay.SupplierId);
                    }
                    PrintSupplierJs(supplierPay, supplierAccountBalance, false);
                }
                else if (_lastPrintObject is sz.model.SzOrder)
                {
                    PrintSz((sz.model.SzOrder)_lastPrintObject, false);
                }
                else if (_lastPrintObject is inventory.model.Inventory)
                {
                    PrintInventory((inventory.model.Inventory)_lastPrintObject, false);
                }
                else if (_lastPrintObject is pending.model.PendingSale)
                {
                    PrintPendingSale((pending.model.PendingSale)_lastPrintObject, false);
                }
                else if (_lastPrintObject is noticeorder.model.NoticeOrder)
                {
                    PrintOrder((noticeorder.model.NoticeOrder)_lastPrintObject, false);
                }
                else if (_lastPrintObject is Basket)
                {
                    Basket basket = (Basket)_lastPrintObject;
                    // This goes back through PrintBasket, so the reprint uses the current ticket
                    // mode and threading choice, not the ones used the first time.
                    PrintBasket(basket, vip.service.VipService.SelectAccountBalance(basket.VipId), false);
                }
                else if (_lastPrintObject is vip.model.VipSz)
                {
                    vip.model.VipSz vipSz = (vip.model.VipSz)_lastPrintObject;
                    PrintVipSz(vipSz, vip.service.VipService.SelectAccountBalance(vipSz.VipId), false);
                }
            }
            catch (Exception ex)
            {
                App.log.Error(ex.Message);
                App.log.Error(ex.StackTrace);
            }
        }

        /// <summary>
        /// 检查打印机
        /// </summary>
        /// <returns></returns>
        private static PrintDialog CheckPrinter()
        {
            // A blank `printer_name` setting stops every print path, which treats the null result
            // as "do not print".
            var printerName = print.model.PrintConfig.Get("printer_name");
            if (string.IsNullOrWhiteSpace(printerName))
            {
                App.log.Error("未设置打印机！");
                return null;
            }
            // The dialog is only a holder for the chosen PrintQueue; it is never shown, so
            // printing needs no user interaction.
            var dialog = new PrintDialog();
            var printer = SelectedPrintServer(printerName);
            if (printer == null)
            {
                App.log.Error("没有找到打印机！");
                return null;
            }
            dialog.PrintQueue = printer;

            return dialog;
        }

        #region 同步打印方法
        /// <summary>
        /// Formats a void note as "(rejecter MM-dd HH:mm)reason". The parts are not escaped here,
        /// so callers escape the whole result when it goes into markup.
        /// </summary>
        public static string MakeZfBz(string rejectedEmployeeName, DateTime rejectedTime, string desc)
        {
            return "(" + rejectedEmployeeName + " " + rejectedTime.ToString("MM-dd HH:mm") +")" + desc;
        }

        /// <summary>
        /// 保留上次打印对象
        /// </summary>
        /// <param name="o"></param>
        private static void SaveLastPrint(object o)
        {
            // Overwrites the single shared slot that RepeatPrint reads. The last call wins,
            // including when calls come from tasks on different threads.
            _lastPrintObject = o;
        }
        #endregion

        /// <summary>
        /// Returns the escaped tenant name, or the "未设置店铺名称" placeholder when it is blank. With
        /// `isWide` true, a document-type suffix in brackets is added.
        /// </summary>
        private static string MakeTenantName(string documentType, bool isWide)
        {
            var tenantName = string.IsNullOrWhiteSpace(TenantInfoCache.TenantInfo.TenantName) ? "未设置店铺名称" : SecurityElement.Escape(TenantInfoCache.TenantInfo.TenantName);
            if (isWide)
            {
                // The two settlement types share one fixed "(结算单)" suffix instead of their names
                // from DocumentTypeEnum.
                if (documentType == "HYXDJS" || documentType == "GSXDJS")
                {
                    return tenantName + "(结算单)";
                }
                // Other types get their enum name plus "单", except GD and DD, which get no "单"; a
                // blank type gets no suffix at all.
                return tenantName + (string.IsNullOrWhiteSpace(documentType) ? "" : "(" + DocumentTypeEnum.FromCode(documentType).Name + (documentType == "GD" || documentType == "DD" ? "" : "单") + ")");
            }
            return tenantName;
        }

        /// <summary>
        /// Chooses which time appears as the print time on a ticket, as a "yyyy-MM-dd HH:mm:ss"
        /// string.
        /// </summary>
        public static string MakePrintTime(bool isDirectly, DateTime recordedTime, bool isZf, DateTime rejectedTime)
        {
            // For a direct print, a voided record shows its rejection time and any other record
            // shows its recorded time.
            if (isDirectly)
            {
                if(isZf)
                {
                    return rejectedTime.ToString("yyyy-MM-dd HH:mm:ss");
                }else return recordedTime.ToString("yyyy-MM-dd HH:mm:ss");
            }
            // Reprints pass `isDirectly` false and get the current time from TimeInterval.
            return TimeInterval.GetInstance().CurrentTime().ToString("yyyy-MM-dd HH:mm:ss");
        }
    }

}
