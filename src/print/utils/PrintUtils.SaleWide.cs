/*
 * Builds wide-format receipts for three kinds of document: a finished sale, a pending sale and a
 * VIP payment. Each fills placeholders in a template string, adds rows through PrintTemplate
 * helpers and hands the result to DoPrintWide. Each printer first gets a PrintDialog from
 * CheckPrinter and stops when it is null, then calls SaveLastPrint before any formatting. The two
 * sale printers keep a running count of rows that becomes the page height; the VIP printer passes
 * no computed height. PrintConfig flags decide whether counts, prices and money print as values or
 * as ***, and exceptions inside each try are logged and swallowed.
 */
using System;
using System.Security;
using System.Windows.Controls;
using ValriRa.app;
using ValriRa.basket.model;
using ValriRa.common.utils;
using ValriRa.pending.model;
using ValriRa.print.model;
using ValriRa.sale.model;
using ValriRa.tenant.model;
using ValriRa.vip.model;

namespace ValriRa.print.utils
{
    public static partial class PrintUtils
    {
        #region 销售

        #region 零售小票打印
        /// <summary>
        /// Prints a completed sale. Header fields go into the template by string replacement. A
        /// ProductInfo is then assembled row by row while count tallies the rows, so the page
        /// height can be sized to the content.
        /// </summary>
        private static void PrintSaleWide(Sale sale, decimal vipAccountBalance, bool isDirectly)
        {
            // This check runs outside the try, so anything CheckPrinter throws reaches the caller
            // rather than the log.
            PrintDialog printDialog = CheckPrinter();
            if (printDialog == null)
                return;
            try
            {
                // Runs before the template is built, so it has already happened even if later
                // formatting throws and is caught below.
                SaveLastPrint(sale);

                string swideTpl = PrintTemplate.SaleTemplateWide;

                swideTpl = swideTpl.Replace("#{TenantName}", MakeTenantName(sale.DocumentType, true));
                // Free-text values go through SecurityElement.Escape, which replaces XML special
                // characters such as < and & with entities, so they are inserted as text.
                // GetValueOrDefault makes a missing RecordedTime print as DateTime.MinValue.
                swideTpl = swideTpl.Replace("#{VipInfo}", "客户:" + SecurityElement.Escape(sale.VipName))
                    .Replace("#{VipMobilePhone}", "手机:" + SecurityElement.Escape(sale.VipMobilePhone))
                    .Replace("#{CreatedTime}", "录入:" + sale.RecordedTime.GetValueOrDefault().ToString("yyyy-MM-dd HH:mm:ss"))
                    .Replace("#{EmployeeInfo}", "职员:" + SecurityElement.Escape(sale.EmployeeName))
                    .Replace("#{OrderCode}", "单号:" + SecurityElement.Escape(sale.SaleCode))
                    .Replace("#{PrintTime}", "打印:" + MakePrintTime(isDirectly, sale.RecordedTime.GetValueOrDefault(), IsZf(sale.DocumentType), sale.RejectedTime.GetValueOrDefault()));

                // Label for the per-product basket rows and for the basket summary. For XT and
                // XTFJ it switches to 退筐, and the summary then reads the BasketIn fields instead.
                string extraName = "押筐";
                if (sale.DocumentType == "XT" || sale.DocumentType == "XTFJ")
                {
                    extraName = "退筐";
                }

                // Each flag chooses between the real value and *** for one column group. The same
                // choice is applied to item rows, peel rows and the sale-level gross/tare line.
                bool printMoney = PrintConfig.IsPrintItem("print_sale_money");
                bool printPrice = PrintConfig.IsPrintItem("print_sale_price");
                bool printCount = PrintConfig.IsPrintItem("print_sale_count");

                // Tallies printed rows. Each row added to productInfo below increments it, and the
                // total feeds the page height at the end.
                int count = 0;
                decimal totalSaleMoney = sale.TotalSaleMoney.GetValueOrDefault();
                decimal totalRealMoney = sale.TotalRealMoney.GetValueOrDefault();
                // Only XT negates the totals; XTFJ keeps them as stored. The 总额/金额 figure is
                // printed without Math.Abs, so this flip changes its printed sign, while 实收 uses
                // Math.Abs and is unaffected.
                if (sale.DocumentType == "XT")
                {
                    totalSaleMoney = -totalSaleMoney;
                    totalRealMoney = -totalRealMoney;
                }

                // Bz prefixes ModifiedDescription with (补:month-day) taken from CreatedTime when
                // IsBd is set. ZfBz is built only when IsZf accepts the document type and is null
                // otherwise.
                ProductInfo productInfo = new ProductInfo
                {
                    ZfBzInfo = new ZfBzInfo
                    {
                        Bz = (sale.IsBd ? "(补:" + sale.CreatedTime.GetValueOrDefault().ToString("MM-dd") + ")" : "")
                        + sale.ModifiedDescription,
                        ZfBz = IsZf(sale.DocumentType) ? MakeZfBz(sale.RejectedEmployeeName, sale.RejectedTime.GetValueOrDefault(), sale.RejectedDescription) : null
                    }
                };
                // HasOthers wins: the total prints under 总额 even with no rounding-off amount.
                // Otherwise 金额 appears only when MlMoney is non-zero, so a plain sale with zero
                // MlMoney shows only the payment part.
                if (sale.HasOthers)
                {
                    productInfo.SummaryInfo += "总额:" + (printMoney ? MathCalculateUtil.RoundAsStringWithDecimalExactly(totalSaleMoney, 2) : "***");
                }
                else if (sale.MlMoney.GetValueOrDefault() != 0)
                {
                    productInfo.SummaryInfo += "金额:" + (printMoney ? MathCalculateUtil.RoundAsStringWithDecimalExactly(totalSaleMoney, 2) : "***");
                }
                // Received and rounded-off amounts print as absolute values. Example: total
                // 100.40, real 100.00 and MlMoney -0.40 give 金额:100.40 实收:100.00 抹零:0.40.
                if (sale.MlMoney.GetValueOrDefault() != 0)
                {
                    productInfo.SummaryInfo += " 实收:" + (printMoney ? MathCalculateUtil.RoundAsStringWithDecimalExactly(Math.Abs(totalRealMoney), 2) : "***");
                    productInfo.SummaryInfo += " 抹零:" + (printMoney ? MathCalculateUtil.RoundAsStringWithDecimalExactly(Math.Abs(sale.MlMoney.GetValueOrDefault()), 2) : "***");
                }

                //支付方式行显示收银方式
                string payStr = "支付方式:" + MakeSaleZffs(sale.PayList, printMoney);
                // The payment part is always appended. The summary line therefore exists for every
                // sale and is counted once here, however many parts it has.
                productInfo.SummaryInfo += " " + payStr;
                count++;

                string productSummary = "";
                // Gross weight is PeelWeight plus ProductWeight, shown with the 0.#### format.
                // Example: peel 1.5 and product 20 give 毛重:21.5 皮重:1.5.
                if (sale.PeelCount.GetValueOrDefault() != 0)
                {
                    productSummary += "毛重:";
                    if (printCount)
                    {
                        productSummary += MathCalculateUtil.ToString(Math.Abs(sale.PeelWeight.GetValueOrDefault() + sale.ProductWeight.GetValueOrDefault()), "0.####");
                    }
                    else
                    {
                        productSummary += "***";
                    }

                    productSummary += " 皮重:";
                    if (printCount)
                    {
                        productSummary += MathCalculateUtil.ToString(Math.Abs(sale.PeelWeight.GetValueOrDefault()), "0.####");
                    }
                    else
                    {
                        productSummary += "***";
                    }
                }
                // Only true when the PeelCount branch ran, so this line is counted at most once.
                if (!string.IsNullOrWhiteSpace(productSummary))
                {
                    productInfo.ProductSummary = productSummary;
                    count++;
                }

                // Each product adds its own row, plus an optional peel row right after it in
                // PrintProductList. Basket and extra rows go into separate lists. count gains one
                // per row, and one more for each basket or extra name longer than six characters.
                foreach (SaleProduct proItem in sale.ProductList)
                {
                    bool showBasket = proItem.BasketCount.GetValueOrDefault() != 0;
                    bool showExtra = proItem.ExtraCount.GetValueOrDefault() != 0;
                    PrintProduct basketPrintProduct = null,
                        extraPrintProduct = null;
                    // Zero counts and weights become empty strings rather than 0. Quantities and
                    // money use Math.Abs, so negative stored values print positive, while
                    // UnitPrice keeps its sign.
                    PrintProduct printProductItem = new PrintProduct
                    {
                        ProductCode = proItem.ProductCode,
                        ProductName = proItem.ProductName,
                        ProductSpec = proItem.ProductSpec,
                        ProductPackageName = proItem.ProductPackageName,
                        ProductCount = proItem.ProductCount.GetValueOrDefault() == 0 ? "" : MathCalculateUtil.ToString(Math.Abs(proItem.ProductCount.GetValueOrDefault()), "0.####"),
                        ProductWeight = proItem.ProductWeight.GetValueOrDefault() == 0 ? "" : MathCalculateUtil.ToString(Math.Abs(proItem.ProductWeight.GetValueOrDefault()), "0.####"),
                        UnitPrice = MathCalculateUtil.RoundAsStringWithDecimalExactly(proItem.ProductPrice.GetValueOrDefault(), 2),
                        TotalMoney = MathCalculateUtil.RoundAsStringWithDecimalExactly(Math.Abs(proItem.SaleMoney.GetValueOrDefault()), 2)
                    };
                    // Masking leaves blank fields blank, so a weight-only product shows *** for
                    // weight and nothing for count.
                    if (!printCount)
                    {
                        printProductItem.ProductCount = String.IsNullOrWhiteSpace(printProductItem.ProductCount) ? "" : "***";
                        printProductItem.ProductWeight = String.IsNullOrWhiteSpace(printProductItem.ProductWeight) ? "" : "***";
                    }
                    if (!printPrice)
                    {
                        printProductItem.UnitPrice = "***";
                    }
                    if (!printMoney)
                    {
                        printProductItem.TotalMoney = "***";
                    }
                    if (showBasket)
                    {
                        // Named as label/product name. The count is the absolute BasketCount
                        // turned into a string by concatenation, and money is absolute.
                        PrintProduct basketProdct = new PrintProduct
                        {
                            ProductCode = "",
                            ProductCount = Math.Abs(proItem.BasketCount.GetValueOrDefault()) + "",
                            ProductName = extraName + "/" + proItem.ProductName,
                            ProductSpec = "",
                            ProductPackageName = "",
                            UnitPrice = MathCalculateUtil.RoundAsStringWithDecimalExactly(proItem.BasketPrice.GetValueOrDefault(), 2),
                            TotalMoney = MathCalculateUtil.RoundAsStringWithDecimalExactly(Math.Abs(proItem.BasketMoney.GetValueOrDefault()), 2)
                        };
                        basketPrintProduct = basketProdct;
                    }
                    if (showExtra)
                    {
                        // Built the same way as the basket row, but named with
                        // TenantConfig.GetExtraName() and taking the Extra fields.
                        PrintProduct extraProdct = new PrintProduct
                        {
                            ProductCode = "",
                            ProductCount = Math.Abs(proItem.ExtraCount.GetValueOrDefault()) + "",
                            ProductName = TenantConfig.GetExtraName() + "/" + proItem.ProductName,
                            ProductSpec = "",
                            ProductPackageName = "",
                            UnitPrice = MathCalculateUtil.RoundAsStringWithDecimalExactly(proItem.ExtraPrice.GetValueOrDefault(), 2),
                            TotalMoney = MathCalculateUtil.RoundAsStringWithDecimalExactly(Math.Abs(proItem.ExtraMoney.GetValueOrDefault()), 2)
                        };
                        extraPrintProduct = extraProdct;
                    }
                    productInfo.PrintProductList.Add(printProductItem);
                    // The peel row carries only PeelWeight and GrossWeight, where gross is product
                    // plus peel weight, and it sits directly after its product in the same list.
                    if (proItem.PeelCount.GetValueOrDefault() != 0)
                    {
                        PrintProduct peelPrintProduct = new PrintProduct
                        {
                            PeelWeight = printCount ? MathCalculateUtil.ToString(Math.Abs(proItem.PeelWeight.GetValueOrDefault()), "0.####") : "***",
                            GrossWeight = printCount ? MathCalculateUtil.ToString(Math.Abs(proItem.ProductWeight.GetValueOrDefault() + proItem.PeelWeight.GetValueOrDefault()), "0.####") : "***"
                        };
                        productInfo.PrintProductList.Add(peelPrintProduct);
                        count++;
                    }
                    count++;
                    if (basketPrintProduct != null)
                    {
                        count++;
                        productInfo.PrintBasketList.Add(basketPrintProduct);
                        // A name over six characters adds a second count, raising the page height
                        // by one more step. Example: 押筐 + / + a five-character product name makes
                        // eight characters, so two counts.
                        if (basketPrintProduct.ProductName.Length > 6)
                        {
                            count++;
                        }
                    }
                    if (extraPrintProduct != null)
                    {
                        count++;
                        productInfo.PrintExtraList.Add(extraPrintProduct);
                        if (extraPrintProduct.ProductName.Length > 6)
                        {
                            count++;
                        }
                    }
                }

                //退筐
                if (sale.BasketItemList != null && sale.BasketItemList.Count > 0)
                {
                    foreach (BasketItem basketItem in sale.BasketItemList)
                    {
                        // An item prints as returned unless it is an XS with a non-negative count,
                        // and never for XT. Examples: XS with -2 prints, XS with 3 is skipped, XT
                        // is always skipped, and XTFJ prints at any count. Count and money keep
                        // their signs here.
                        bool isReturnBasket = !(sale.DocumentType == "XS" && basketItem.BasketCount >= 0)
                            && sale.DocumentType != "XT";
                        if (isReturnBasket)
                        {
                            productInfo.PrintBasketList2.Add(new PrintProduct
                            {
                                ProductCode = "",
                                ProductCount = basketItem.BasketCount.GetValueOrDefault() + "",
                                ProductName = "退筐",
                                ProductSpec = "",
                                ProductPackageName = "",
                                UnitPrice = MathCalculateUtil.RoundAsStringWithDecimalExactly(basketItem.BasketPrice.GetValueOrDefault(), 2),
                                TotalMoney = MathCalculateUtil.RoundAsStringWithDecimalExactly(basketItem.BasketMoney.GetValueOrDefault(), 2)
                            });
                            count++;
                        }
                    }
                }

                //物品支出
                if (sale.VipSzItemList != null && sale.VipSzItemList.Count > 0)
                {
                    // Each expense item becomes a row showing only its name and absolute money,
                    // and adds one to count.
                    foreach (VipSzItem vipSzItem in sale.VipSzItemList)
                    {
                        productInfo.PrintVipSzList.Add(new PrintProduct
                        {
                            ProductCount = "",
                            ProductName = vipSzItem.SzTypeName,
                            ProductSpec = "",
                            ProductPackageName = "",
                            UnitPrice = "",
                            TotalMoney = MathCalculateUtil.RoundAsStringWithDecimalExactly(Math.Abs(vipSzItem.SzMoney.GetValueOrDefault()), 2)
                        });
                        count++;
                    }
                }

                // Appended after all product and peel rows, so it ends PrintProductList. It uses
                // the sale-level totals rather than summing the rows.
                PrintProduct subTotalPrintProduct = new PrintProduct
                {
                    ProductCode = "小计",
                    ProductCount = sale.ProductCount.GetValueOrDefault() == 0 ? "" : MathCalculateUtil.ToString(Math.Abs(sale.ProductCount.GetValueOrDefault()), "0.####"),
                    ProductWeight = sale.ProductWeight.GetValueOrDefault() == 0 ? "" : MathCalculateUtil.ToString(Math.Abs(sale.ProductWeight.GetValueOrDefault()), "0.####"),
                    TotalMoney = MathCalculateUtil.RoundAsStringWithDecimalExactly(Math.Abs(sale.SaleMoney.GetValueOrDefault()), 2)
                };
                // Reads the same config keys that set printCount and printMoney, so the masking
                // matches the item rows.
                if (!PrintConfig.IsPrintItem("print_sale_count"))
                {
                    subTotalPrintProduct.ProductCount = string.IsNullOrWhiteSpace(subTotalPrintProduct.ProductCount) ? "" : "***";
                    subTotalPrintProduct.ProductWeight = string.IsNullOrWhiteSpace(subTotalPrintProduct.ProductWeight) ? "" : "***";
                }
                if (!PrintConfig.IsPrintItem("print_sale_money"))
                { //小计金额
                    subTotalPrintProduct.TotalMoney = "***";
                }
                productInfo.PrintProductList.Add(subTotalPrintProduct);
                count++;

                string subInfo = "";
                // Built only if some product had a basket row. For XT and XTFJ it reports
                // BasketInCount and BasketInMoney instead of the BasketCount fields.
                if (productInfo.PrintBasketList.Count > 0)
                {
                    decimal basketCount = sale.BasketCount.GetValueOrDefault();
                    decimal basketMoney = sale.BasketMoney.GetValueOrDefault();
                    if (sale.DocumentType == "XT" || sale.DocumentType == "XTFJ")
                    {
                        basketCount = sale.BasketInCount.GetValueOrDefault();
                        basketMoney = sale.BasketInMoney.GetValueOrDefault();
                    }
                    subInfo = extraName + ":" + Math.Abs(basketCount) + " 金额:" + MathCalculateUtil.RoundAsStringWithDecimalExactly(Math.Abs(basketMoney), 2);
                }
                if (productInfo.PrintBasketList2.Count > 0)
                {
                    if (!string.IsNullOrWhiteSpace(subInfo)) subInfo += " ";
                    // Returned-basket totals join any existing text after a space, so both parts
                    // share one summary line and one count. Money here keeps its sign.
                    subInfo += "退筐:" + Math.Abs(sale.BasketInCount.GetValueOrDefault()) + " 金额:" + MathCalculateUtil.RoundAsStringWithDecimalExactly(sale.BasketInMoney.GetValueOrDefault(), 2);
                }
                if (!string.IsNullOrWhiteSpace(subInfo))
                {
                    productInfo.BasketSummary = subInfo;
                    count++;
                }

                string extrasumInfo = "";
                if (productInfo.PrintExtraList.Count > 0)
                {
                    // Extra and expense totals combine the same way into one line, counted once.
                    extrasumInfo = TenantConfig.GetExtraName() + ":" + MathCalculateUtil.RoundAsStringWithDecimalExactly(Math.Abs(sale.ExtraMoney.GetValueOrDefault()), 2);
                }
                if (productInfo.PrintVipSzList.Count > 0)
                {
                    if (!string.IsNullOrWhiteSpace(extrasumInfo)) extrasumInfo += " ";
                    extrasumInfo += ("支出:" + MathCalculateUtil.RoundAsStringWithDecimalExactly(Math.Abs(sale.VipSzMoney.GetValueOrDefault()), 2));
                }
                if (!string.IsNullOrWhiteSpace(extrasumInfo))
                {
                    productInfo.ExtraAndZcInfo = extrasumInfo;
                    count++;
                }

                // Height grows linearly with the row count. Example: the summary line, two
                // products with no peel, baskets or extras, and the subtotal give count 4, so
                // 176.21 + 4 × 24.11 = 272.65.
                double pageStyleHeightUnits = 176.21 + count * 24.11;

                // The product list is rendered into the template first, then tenant info. The
                // result then passes through MakeFlowDocumentWide with the document type before
                // printing.
                swideTpl = PrintTemplate.MakeSaleProductListWide(swideTpl, productInfo, 0d);
                swideTpl = PrintTemplate.MakeTenantInfoWide(swideTpl, 0d);
                swideTpl = PrintTemplate.MakeFlowDocumentWide(sale.DocumentType, swideTpl);
                DoPrintWide(printDialog, swideTpl, pageStyleHeightUnits, 30d);
            }
            catch (Exception ex)
            {
                // Tag, message and stack trace are logged and the exception is not rethrown, so
                // the caller gets no error when printing fails.
                App.log.Error("PrintUtils->DoPrint");
                App.log.Error(ex.Message);
                App.log.Error(ex.StackTrace);
            }
        }
        #endregion

        #region 预设单零售打印
        /// <summary>
        /// Prints a pending sale with the same template and row tallying as PrintSaleWide.
        /// Differences: item values keep their stored signs, peel rows depend on PeelFlag, and
        /// basket rows always use the 押筐 label.
        /// </summary>
        private static void PrintPendingSaleWide(PendingSale sale, bool isDirectly)
        {
            PrintDialog printDialog = CheckPrinter();
            if (printDialog == null)
                return;
            try
            {
                SaveLastPrint(sale);
                string swideTpl = PrintTemplate.SaleTemplateWide;

                swideTpl = swideTpl.Replace("#{TenantName}", MakeTenantName(sale.DocumentType, true));
                // Both the print time and the entry time come from CreatedTime here, whereas
                // PrintSaleWide uses RecordedTime.
                swideTpl = swideTpl.Replace("#{VipMobilePhone}", "手机:" + SecurityElement.Escape(sale.VipMobilePhone))
                    .Replace("#{VipInfo}", "客户:" + SecurityElement.Escape(sale.VipName))
                    .Replace("#{EmployeeInfo}", "职员:" + SecurityElement.Escape(sale.EmployeeName))
                    .Replace("#{OrderCode}", "单号:" + SecurityElement.Escape(sale.SaleCode))
                    .Replace("#{PrintTime}", "打印:" + MakePrintTime(isDirectly, sale.CreatedTime.GetValueOrDefault(), IsZf(sale.DocumentType), sale.RejectedTime.GetValueOrDefault()))
                    .Replace("#{CreatedTime}", "录入:" + sale.CreatedTime.GetValueOrDefault().ToString("yyyy-MM-dd HH:mm:ss"));

                int count = 0;
                bool printMoney = PrintConfig.IsPrintItem("print_sale_money");
                bool printPrice = PrintConfig.IsPrintItem("print_sale_price");
                bool printCount = PrintConfig.IsPrintItem("print_sale_count");

            // SummaryInfo is sale, extra and basket money added together. Example: 100 + 5 + 20
            // prints 需要支付:125.00. The count below adds this line as one row.
            ProductInfo productInfo = new ProductInfo
            {
                ZfBzInfo = new ZfBzInfo
                {
                    Bz = sale.Description,
                    ZfBz = (IsZf(sale.DocumentType))
                    ? MakeZfBz(sale.RejectedEmployeeName, sale.RejectedTime.GetValueOrDefault(), sale.RejectedDescription)
                    : null
                },
                IsGd = true,
                SummaryInfo = "需要支付:" + (printMoney ? MathCalculateUtil.RoundAsStringWithDecimalExactly(sale.SaleMoney.GetValueOrDefault() + sale.ExtraMoney.GetValueOrDefault() + sale.BasketMoney.GetValueOrDefault(), 2) : "***")
            };
            count++;
            string productSummary = "";
            // Same gross/tare line as in PrintSaleWide, added and counted only when PeelCount is
            // non-zero.
            if (sale.PeelCount.GetValueOrDefault() != 0)
            {
                productSummary += "毛重:";
                if (printCount)
                {
                    productSummary += MathCalculateUtil.ToString(Math.Abs(sale.PeelWeight.GetValueOrDefault() + sale.ProductWeight.GetValueOrDefault()), "0.####");
                }
                else
                {
                    productSummary += "***";
                }

                productSummary += " 皮重:";
                if (printCount)
                {
                    productSummary += MathCalculateUtil.ToString(Math.Abs(sale.PeelWeight.GetValueOrDefault()), "0.####");
                }
                else
                {
                    productSummary += "***";
                }
            }
            if (!string.IsNullOrWhiteSpace(productSummary))
            {
                productInfo.ProductSummary = productSummary;
                count++;
            }
            foreach (PendingSaleProduct proItem in sale.ProductList)
            {
                PrintProduct basketPrintProduct = null,
                    extraPrintProduct = null,
                    printProductItem = null;

                // Unlike PrintSaleWide, counts, weights and money are formatted without Math.Abs,
                // so negative stored values print negative.
                printProductItem = new PrintProduct
                {
                    ProductCode = proItem.ProductCode,
                    ProductName = proItem.ProductName,
                    ProductSpec = proItem.ProductSpec,
                    ProductPackageName = proItem.ProductPackageName,
                    ProductCount = proItem.ProductCount.GetValueOrDefault() == 0 ? "" : MathCalculateUtil.ToString(proItem.ProductCount.GetValueOrDefault(), "0.####"),
                    ProductWeight = proItem.ProductWeight.GetValueOrDefault() == 0 ? "" : MathCalculateUtil.ToString(proItem.ProductWeight.GetValueOrDefault(), "0.####"),
                    UnitPrice = MathCalculateUtil.RoundAsStringWithDecimalExactly(proItem.ProductPrice.GetValueOrDefault(), 2),
                    TotalMoney = MathCalculateUtil.RoundAsStringWithDecimalExactly(proItem.SaleMoney.GetValueOrDefault(), 2)
                };

                // Count becomes *** even when it was empty, while weight stays blank when empty.
                if (!printCount)
                {
                    printProductItem.ProductCount = "***";
                    printProductItem.ProductWeight = String.IsNullOrWhiteSpace(printProductItem.ProductWeight) ? "" : "***";
                }
                if (!printPrice)
                {
                    printProductItem.UnitPrice = "***";
                }
                if (!printMoney)
                {
                    printProductItem.TotalMoney = "***";
                }

                // Always labelled 押筐 here, whatever the document type.
                if (proItem.BasketCount.GetValueOrDefault() != 0)
                {
                    basketPrintProduct = new PrintProduct
                    {
                        ProductCode = "",
                        ProductCount = Math.Abs(proItem.BasketCount.GetValueOrDefault()) + "",
                        ProductName = "押筐" + "/" + proItem.ProductName,
                        ProductSpec = "",
                        ProductPackageName = "",
                        UnitPrice = MathCalculateUtil.RoundAsStringWithDecimalExactly(proItem.BasketPrice.GetValueOrDefault(), 2),
                        TotalMoney = MathCalculateUtil.RoundAsStringWithDecimalExactly(Math.Abs(proItem.BasketMoney.GetValueOrDefault()), 2)
                    };
                }

                // Together with the inner check, a null or zero ExtraCount produces no extra row.
                if (proItem.ExtraCount != null)
                {
                    if (proItem.ExtraCount.GetValueOrDefault() != 0)
                    {
                        extraPrintProduct = new PrintProduct
                        {
                            ProductCode = "",
                            ProductCount = Math.Abs(proItem.ExtraCount.GetValueOrDefault()) + "",
                            ProductName = TenantConfig.GetExtraName() + "/" + proItem.ProductName, 
                            ProductSpec = "",
                            ProductPackageName = "",
                            UnitPrice = MathCalculateUtil.RoundAsStringWithDecimalExactly(proItem.ExtraPrice.GetValueOrDefault(), 2),
                            TotalMoney = MathCalculateUtil.RoundAsStringWithDecimalExactly(Math.Abs(proItem.ExtraMoney.GetValueOrDefault()), 2)
                        };
                    }

                }

                productInfo.PrintProductList.Add(printProductItem);
                // Driven by PeelFlag equal to 1 rather than a non-zero PeelCount, so it can differ
                // from the sale-level peel line. Its weights keep their sign.
                if (proItem.PeelFlag.GetValueOrDefault() == 1) //当皮重标志等于 1 的时候
                {

                    PrintProduct peelPrintProduct = new PrintProduct
                    {
                        PeelWeight = printCount ? MathCalculateUtil.ToString(proItem.PeelWeight.GetValueOrDefault(), "0.####") : "***",
                        GrossWeight = printCount ? MathCalculateUtil.ToString(proItem.ProductWeight.GetValueOrDefault() + proItem.PeelWeight.GetValueOrDefault(), "0.####") : "***",

                    };
                    productInfo.PrintProductList.Add(peelPrintProduct);
                    count++;
                }
                count++;
                if (basketPrintProduct != null)
                {
                    count++;
                    productInfo.PrintBasketList.Add(basketPrintProduct);
                    if (basketPrintProduct.ProductName.Length > 6)
                    {
                        count++;
                    }
                }
                if (extraPrintProduct != null)
                {
                    count++;
                    productInfo.PrintExtraList.Add(extraPrintProduct);
                    if (extraPrintProduct.ProductName.Length > 6)
                    {
                        count++;
                    }
                }

            }
            // When counts print, both subtotal count and weight are formatted even when zero,
            // instead of becoming blank as in the item rows.
            PrintProduct subTotalPrintProduct = new PrintProduct
            {
                ProductCode = "小计",
                TotalMoney = !printMoney ? "***" : MathCalculateUtil.RoundAsStringWithDecimalExactly(sale.SaleMoney.GetValueOrDefault(), 2)
            };
            if (!printCount)
            {
                subTotalPrintProduct.ProductCount = "***";
                subTotalPrintProduct.ProductWeight = "***";
            }
            else
            {
                subTotalPrintProduct.ProductCount = MathCalculateUtil.ToString(sale.ProductCount, "0.####");
                subTotalPrintProduct.ProductWeight = MathCalculateUtil.ToString(sale.ProductWeight.GetValueOrDefault(), "0.####");
            }
            productInfo.PrintProductList.Add(subTotalPrintProduct);
            count++;
            // Extra money and the basket totals share one line stored in BasketSummary, with the
            // extra part first. The basket part prints BasketCount and BasketMoney with their
            // signs.
            string extrasumInfo = "";
            if (productInfo.PrintExtraList.Count > 0)
            {
                extrasumInfo = TenantConfig.GetExtraName() + ":" + MathCalculateUtil.RoundAsStringWithDecimalExactly(Math.Abs(sale.ExtraMoney.GetValueOrDefault()), 2);
            }
            if (productInfo.PrintBasketList.Count > 0)
            {
                if (!string.IsNullOrWhiteSpace(extrasumInfo)) extrasumInfo += " ";
                extrasumInfo += ("押筐:" + (sale.BasketCount.GetValueOrDefault() + " ") + "金额:" + MathCalculateUtil.RoundAsStringWithDecimalExactly(sale.BasketMoney.GetValueOrDefault(), 2));
            }
            if (!string.IsNullOrWhiteSpace(extrasumInfo))
            {
                productInfo.BasketSummary = extrasumInfo;
                count++;
            }
            // Uses a larger base than PrintSaleWide. Example: summary, one product and the
            // subtotal give count 3, so 224.42333333 + 3 × 24.11 = 296.75333333.
            double pageStyleHeightUnits = 224.42333333 + count * 24.11;
            swideTpl = PrintTemplate.MakeSaleProductListWide(swideTpl, productInfo, 0d);
            swideTpl = PrintTemplate.MakeTenantInfoWide(swideTpl, 0d);
            swideTpl = PrintTemplate.MakeFlowDocumentWide(sale.DocumentType, swideTpl);
            DoPrintWide(printDialog, swideTpl, pageStyleHeightUnits, 30d);
        }catch (Exception ex)
            {
                // Message and stack trace are logged and the exception is swallowed, without the
                // tag line that PrintSaleWide writes first.
                App.log.Error(ex.Message);
                App.log.Error(ex.StackTrace);
            }
        }
        #endregion

        #endregion

        #region 会员缴费 
        /// <summary>
        /// Prints a VIP payment slip. Header placeholders are filled as in the sale printers, then
        /// DocumentType picks one of two template helpers for the body, and any other type stops
        /// without printing.
        /// </summary>
        private static void PrintVipJsWide(VipPay vipPay, decimal vipAccountBalance, bool isDirectly)
        {
            PrintDialog printDialog = CheckPrinter();
            if (printDialog == null)
                return;
            try
            {
                SaveLastPrint(vipPay);
                string swideTpl = PrintTemplate.JsTemplateWide;

                swideTpl = swideTpl.Replace("#{TenantName}", MakeTenantName(vipPay.DocumentType, true));
                // Escaped for the same reason as the sale headers, so names and codes are inserted
                // as text.
                swideTpl = swideTpl.Replace("#{VipOrSupplierInfo}", "客户:" + SecurityElement.Escape(vipPay.VipName))
                    .Replace("#{VipOrSupplierMobilePhone}", "手机:" + SecurityElement.Escape(vipPay.VipMobilePhone))
                    .Replace("#{EmployeeInfo}", "职员:" + SecurityElement.Escape(vipPay.EmployeeName))
                    .Replace("#{OrderCode}", "单号:" + SecurityElement.Escape(vipPay.PayCode))
                    .Replace("#{PrintTime}", "打印:" + MakePrintTime(isDirectly, vipPay.RecordedTime.GetValueOrDefault(), IsZf(vipPay.DocumentType), vipPay.RejectedTime.GetValueOrDefault()))
                    .Replace("#{CreatedTime}", "录入:" + vipPay.RecordedTime.GetValueOrDefault().ToString("yyyy-MM-dd HH:mm:ss"));
                // The four HYJS-style types use MakeJsOrderContentWide with the preformatted
                // PayMoneyAsString and MlMoney as Yh. The description gets a (结:month-day) prefix
                // when IsBd is set, and the trailing true is passed only on this path.
                if (vipPay.DocumentType == "HYJS" || vipPay.DocumentType == "HYJSFJ" || vipPay.DocumentType == "HYXDJS" || vipPay.DocumentType == "HYXDJSFJ")
                {
                    swideTpl = PrintTemplate.MakeJsOrderContentWide(swideTpl,
                        new ZfBzInfo
                        {
                            Je = vipPay.PayMoneyAsString,
                            Yh = MathCalculateUtil.RoundAsStringWithDecimalExactly(vipPay.MlMoney.GetValueOrDefault(), 2),
                            ZfTitle = "支付方式",
                            Zffs = vipPay.PayModesAsString,
                            Bz = (vipPay.IsBd ? "(结:" + vipPay.CreatedTime.GetValueOrDefault().ToString("MM-dd") + ")" : "")
                            + vipPay.Description,
                            ZfBz = IsZf(vipPay.DocumentType) ? MakeZfBz(vipPay.RejectedEmployeeName, vipPay.RejectedTime.GetValueOrDefault(), vipPay.RejectedDescription) : null
                        }, 0d, true);
                }
                else if (vipPay.DocumentType == "HYQK" || vipPay.DocumentType == "HYQKFJ")
                {
                    // Uses the absolute PayMoney and no Yh value.
                    swideTpl = PrintTemplate.MakeCzOrderContentWide(swideTpl,
                        new ZfBzInfo
                        {
                            Je = MathCalculateUtil.RoundAsStringWithDecimalExactly(Math.Abs(vipPay.PayMoney.GetValueOrDefault()), 2),
                            ZfTitle = "支付方式",
                            Zffs = vipPay.PayModesAsString,
                            Bz = vipPay.Description,
                            ZfBz = IsZf(vipPay.DocumentType) ? MakeZfBz(vipPay.RejectedEmployeeName, vipPay.RejectedTime.GetValueOrDefault(), vipPay.RejectedDescription) : null
                        }, 0d);
                }
                else if (vipPay.DocumentType == "HYTK" || vipPay.DocumentType == "HYTKFJ")
                {
                    // Identical to the HYQK branch, so these types differ only in the calls that
                    // receive DocumentType: the tenant name, IsZf and MakeFlowDocumentWide.
                    swideTpl = PrintTemplate.MakeCzOrderContentWide(swideTpl,
                        new ZfBzInfo
                        {
                            Je = MathCalculateUtil.RoundAsStringWithDecimalExactly(Math.Abs(vipPay.PayMoney.GetValueOrDefault()), 2),
                            ZfTitle = "支付方式",
                            Zffs = vipPay.PayModesAsString,
                            Bz = vipPay.Description,
                            ZfBz = IsZf(vipPay.DocumentType) ? MakeZfBz(vipPay.RejectedEmployeeName, vipPay.RejectedTime.GetValueOrDefault(), vipPay.RejectedDescription) : null
                        }, 0d);
                }
                else
                {
                    // Stops without printing, though SaveLastPrint has already been called for
                    // this document.
                    return;
                }

                swideTpl = PrintTemplate.MakeTenantInfoWide(swideTpl, 0d);

                string wide_size = PrintConfig.Get("print_wide_size");
                swideTpl = PrintTemplate.MakeFlowDocumentWide(vipPay.DocumentType, swideTpl);
                // Passes -1 where the sale printers pass a computed height, because no rows are
                // counted on this path, and 50 instead of 30 as the last argument.
                DoPrintWide(printDialog, swideTpl, -1, 50);
            }
            catch (Exception ex)
            {
                // Logged and swallowed like the other printers, so a failure does not reach the
                // caller.
                App.log.Error(ex.Message);
                App.log.Error(ex.StackTrace);
            }
        }
        #endregion
    }
}
