/*
 * Prints wide-format documents (supplies, supplier payments, Sz orders, notice orders and
 * inventories), plus narrow roll receipts through DoPrint. Each Print*Wide method follows the same
 * order: get a dialog from CheckPrinter, call SaveLastPrint, fill the #{...} placeholders of a
 * PrintTemplate string, add content and tenant info, wrap the result with MakeFlowDocumentWide,
 * then hand it to DoPrintWide. DoPrintWide parses the XAML, sizes the page from the
 * "print_wide_size" setting and sends the job "print_times" times. Errors are logged through
 * App.log and never rethrown, so callers get no sign that printing failed.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Markup;
using ValriRa.common.byenum;
using ValriRa.common.utils;
using ValriRa.inventory.model;
using ValriRa.noticeorder.model;
using ValriRa.pay.model;
using ValriRa.print.model;
using ValriRa.supplier.model;
using ValriRa.sz.model;
using System.Windows.Controls;
using System.Xml;
using ValriRa.app;
using System.IO;
using ValriRa.supply.model;

namespace ValriRa.print.utils
{
    public static partial class PrintUtils
    {
        #region 宽幅打印
        #region 收单打印
        /// <summary>
        /// Builds the product table with at least three data rows plus a subtotal row. A summary
        /// line is added only when MlMoney is nonzero. The height passed to DoPrintWide comes from
        /// the item count.
        /// </summary>
        private static void PrintSupplyWide(Supply supply, bool isDirectly)
        {
            // A null dialog ends the method before SaveLastPrint runs, so nothing is recorded when
            // no printer is chosen.
            PrintDialog dialog = CheckPrinter();
            if (dialog == null)
            {
                return;
            }

            try
            {
                // Runs before the template is built, so the record is saved even when a later step
                // throws or printing is skipped.
                SaveLastPrint(supply);

                string template = PrintTemplate.SupplyTemplateWide;
                template = template.Replace("#{TenantName}", MakeTenantName(supply.DocumentType, true));
                // Free-text fields go through SecurityElement.Escape so characters such as & and <
                // become XML entities. Without this, XamlReader.Load in DoPrintWide would fail on
                // them. The label prefix depends on IsJh.
                template = template.Replace("#{SupplierInfo}", (supply.IsJh ? "供商:" : "货主:") + System.Security.SecurityElement.Escape(supply.SupplierName))
                    .Replace("#{BatchNo}", "批次:" + System.Security.SecurityElement.Escape(supply.SupplyBatchCode + " " + supply.CarNoOrCustom))
                    .Replace("#{EmployeeInfo}", "职员:" + System.Security.SecurityElement.Escape(supply.EmployeeName))
                    .Replace("#{OrderCode}", "单号:" + System.Security.SecurityElement.Escape(supply.SupplyCode))
                    .Replace("#{PrintTime}", "打印:" + MakePrintTime(isDirectly, supply.RecordedTime.GetValueOrDefault(), IsZf(supply.DocumentType), supply.RejectedTime.GetValueOrDefault()))
                    .Replace("#{CreatedTime}", "录入:" + supply.RecordedTime.GetValueOrDefault().ToString("yyyy-MM-dd HH:mm:ss"));

                var productInfo = new ProductInfo()
                {
                    ZfBzInfo = new ZfBzInfo()
                    {
                        Bz = (supply.IsBd ? "(补:" + supply.CreatedTime.GetValueOrDefault().ToString("MM-dd") + ")" : "") + supply.ModifiedDescription,
                        ZfBz = IsZf(supply.DocumentType) ? MakeZfBz(supply.RejectedEmployeeName, supply.RejectedTime.GetValueOrDefault(), supply.RejectedDescription) : null
                    }
                };
                foreach (var item in supply.ItemList)
                {
                    productInfo.PrintProductList.Add(new PrintProduct
                    {
                        ProductCode = item.ProductCode,
                        ProductName = item.ProductName,
                        ProductSpec = item.ProductSpec,
                        ProductPackageName = item.ProductPackageName,
                        ProductCount = item.SupplyCount.GetValueOrDefault() == 0 ? "" : MathCalculateUtil.ToString(item.SupplyCount.GetValueOrDefault(), "0.####"),
                        ProductWeight = item.SupplyWeight.GetValueOrDefault() == 0 ? "" : MathCalculateUtil.ToString(item.SupplyWeight.GetValueOrDefault(), "0.####"),
                        UnitPrice = item.SupplyPriceAsString,
                        TotalMoney = MathCalculateUtil.RoundAsStringWithDecimalExactly(item.SupplyMoney.GetValueOrDefault(), 2),
                    });
                }
                // Pads short lists with empty rows. With 1 item, diffCount is 2 and two blank rows
                // are added; with 3 or more items, none are added.
                var diffCount = 3 - supply.ItemList.Count;
                if (diffCount > 0)
                {
                    for (int i = 0; i < diffCount; i++)
                    {
                        productInfo.PrintProductList.Add(new PrintProduct
                        {
                        });
                    }
                }
                // The subtotal row comes after the padding and uses the supply-level totals, not a
                // sum of the item rows.
                productInfo.PrintProductList.Add(new PrintProduct
                {
                    ProductCode = "小计",
                    ProductCount = supply.SupplyCount.GetValueOrDefault() == 0 ? "" : MathCalculateUtil.ToString(supply.SupplyCount.GetValueOrDefault(), "0.####"),
                    ProductWeight = supply.SupplyWeight.GetValueOrDefault() == 0 ? "" : MathCalculateUtil.ToString(supply.SupplyWeight.GetValueOrDefault(), "0.####"),
                    TotalMoney = MathCalculateUtil.RoundAsStringWithDecimalExactly(supply.SupplyMoney.GetValueOrDefault(), 2),
                });

                // Passed to MakeSupplyProductListWide along with productInfo, so it is set exactly
                // when SummaryInfo is filled.
                bool hasMlInfo = false;
                if (supply.MlMoney.GetValueOrDefault() != 0)
                {
                    hasMlInfo = true;

                    // Math.Abs drops the sign, so negative amounts print without a minus.
                    productInfo.SummaryInfo += "金额:" + MathCalculateUtil.RoundAsStringWithDecimalExactly(Math.Abs(supply.SupplyMoney.GetValueOrDefault()), 2);
                    productInfo.SummaryInfo += " 实付:" + MathCalculateUtil.RoundAsStringWithDecimalExactly(Math.Abs(supply.RealMoney.GetValueOrDefault()), 2);
                    productInfo.SummaryInfo += " 抹零:" + MathCalculateUtil.RoundAsStringWithDecimalExactly(Math.Abs(supply.MlMoney.GetValueOrDefault()), 2);
                    productInfo.SummaryInfo += " ";
                    // printMoney is true, so two non-"YH" payments are shown with their amounts.
                    productInfo.SummaryInfo += "支付方式:" + MakeSaleZffs(supply.PayList, true);
                }
                template = PrintTemplate.MakeSupplyProductListWide(template, productInfo, 0, hasMlInfo);
                template = PrintTemplate.MakeTenantInfoWide(template, 0);
                //将订单内容长度转为像素值
                var contentRowCount = supply.ItemList.Count;
                // The floor of 3 matches the padding above. For 2 items: 224.42333333 + 3 × 24.11
                // = 296.75333333. For 5 items: 224.42333333 + 120.55 = 344.97333333.
                var contentRowDiffCount = contentRowCount <= 3 ? 3 : contentRowCount;
                double contentHeight = 224.42333333 + contentRowDiffCount * 24.11;
                // Product list and tenant info must be substituted before this wrapping step,
                // which receives the finished template.
                template = PrintTemplate.MakeFlowDocumentWide(supply.DocumentType, template);

                // The positive contentHeight makes DoPrintWide derive the page height from it.
                // topMargin keeps its default of 30.
                DoPrintWide(dialog, template, contentHeight);
            }
            catch (Exception ex)
            {
                // Only the message and stack trace are logged; the caller cannot tell that the
                // print failed.
                App.log.Error(ex.Message);
                App.log.Error(ex.StackTrace);
            }
        }
        #endregion

        #region 结算打印
        /// <summary>
        /// Picks a content builder by DocumentType. Only the four Js types and the two GSTK types
        /// print. The label prefix depends on SupplierRole == 2.
        /// </summary>
        private static void PrintSupplierJsWide(SupplierPay supplierPay, decimal supplierAccountBalance, bool isDirectly)
        {
            PrintDialog dialog = CheckPrinter();
            if (dialog == null)
            {
                return;
            }

            try
            {
                // Saved before the type check, so unsupported document types are still recorded
                // even though they never print.
                SaveLastPrint(supplierPay);
                string template = PrintTemplate.JsTemplateWide;
                template = template.Replace("#{TenantName}", MakeTenantName(supplierPay.DocumentType, true));
                template = template.Replace("#{VipOrSupplierInfo}", (supplierPay.SupplierRole == 2 ? "供商:" : "货主:") + System.Security.SecurityElement.Escape(supplierPay.SupplierName))
                    .Replace("#{VipOrSupplierMobilePhone}", "手机:" + System.Security.SecurityElement.Escape(supplierPay.SupplierMobilePhone))
                    .Replace("#{EmployeeInfo}", "职员:" + System.Security.SecurityElement.Escape(supplierPay.EmployeeName))
                    .Replace("#{OrderCode}", "单号:" + System.Security.SecurityElement.Escape(supplierPay.PayCode))
                    .Replace("#{PrintTime}", "打印:" + MakePrintTime(isDirectly, supplierPay.RecordedTime.GetValueOrDefault(), IsZf(supplierPay.DocumentType), supplierPay.RejectedTime.GetValueOrDefault()))
                    .Replace("#{CreatedTime}", "录入:" + supplierPay.RecordedTime.GetValueOrDefault().ToString("yyyy-MM-dd HH:mm:ss"));
                
                //内容
                if (supplierPay.DocumentType == DocumentTypeEnum.GSJS.Code || supplierPay.DocumentType == DocumentTypeEnum.GSJSFJ.Code ||
                            supplierPay.DocumentType == DocumentTypeEnum.GSXDJS.Code || supplierPay.DocumentType == DocumentTypeEnum.GSXDJSFJ.Code)
                {
                    // In the Js branch, PayMoney and MlMoney keep their sign. Bz gets a
                    // "(结:MM-dd)" prefix when IsBd is set.
                    template = PrintTemplate.MakeJsOrderContentWide(template, new ZfBzInfo()
                    {
                        Je = MathCalculateUtil.RoundAsStringWithDecimalExactly(supplierPay.PayMoney.GetValueOrDefault(), 2),
                        Yh = MathCalculateUtil.RoundAsStringWithDecimalExactly(supplierPay.MlMoney.GetValueOrDefault(), 2),
                        ZfTitle = "支付方式",
                        Zffs = supplierPay.PayModesAsString,
                        Bz = (supplierPay.IsBd ? "(结:" + supplierPay.CreatedTime.GetValueOrDefault().ToString("MM-dd") + ")" : "") + supplierPay.Description,
                        ZfBz = IsZf(supplierPay.DocumentType) ? MakeZfBz(supplierPay.RejectedEmployeeName, supplierPay.RejectedTime.GetValueOrDefault(), supplierPay.RejectedDescription) : null
                    }, 0d, false);
                }
                else if (supplierPay.DocumentType == DocumentTypeEnum.GSTK.Code || supplierPay.DocumentType == DocumentTypeEnum.GSTKFJ.Code)
                {
                    // In the GSTK branch, the amount is printed as an absolute value, with no Yh
                    // field and no IsBd prefix.
                    template = PrintTemplate.MakeCzOrderContentWide(template, new ZfBzInfo()
                    {
                        Je = MathCalculateUtil.RoundAsStringWithDecimalExactly(Math.Abs(supplierPay.PayMoney.GetValueOrDefault()), 2),
                        ZfTitle = "支付方式",
                        Zffs = supplierPay.PayModesAsString,
                        Bz = supplierPay.Description,
                        ZfBz = IsZf(supplierPay.DocumentType) ? MakeZfBz(supplierPay.RejectedEmployeeName, supplierPay.RejectedTime.GetValueOrDefault(), supplierPay.RejectedDescription) : null
                    }, 0d);
                }
                else
                {
                    // Any other document type leaves without printing.
                    return;
                }
                
                template = PrintTemplate.MakeTenantInfoWide(template, 0);
                template = PrintTemplate.MakeFlowDocumentWide(supplierPay.DocumentType, template);

                // A docHeight of -1 tells DoPrintWide to use its fixed base height. A top margin
                // of 50 replaces the default 30.
                DoPrintWide(dialog, template, -1, 50);
            }
            catch (Exception ex)
            {
                App.log.Error(ex.Message);
                App.log.Error(ex.StackTrace);
            }
        }
        #endregion

        #region 盛装打印
        /// <summary>
        /// Same flow as the other wide prints, except that MakeSzOrderContentWide receives the
        /// whole order and builds the rows itself.
        /// </summary>
        private static void PrintSzWide(SzOrder szOrder, bool isDirectly)
        {
            PrintDialog dialog = CheckPrinter();
            if (dialog == null)
            {
                return;
            }

            try
            {
                SaveLastPrint(szOrder);

                string template = PrintTemplate.SzTemplateWide;
                template = template.Replace("#{TenantName}", MakeTenantName(szOrder.DocumentType, true));
                template = template
                    .Replace("#{EmployeeInfo}", "职员:" + System.Security.SecurityElement.Escape(szOrder.EmployeeName))
                    .Replace("#{CreatedTime}", "录入:" + szOrder.RecordedTime.GetValueOrDefault().ToString("yyyy-MM-dd HH:mm:ss"))
                    .Replace("#{OrderCode}", "单号:" + System.Security.SecurityElement.Escape(szOrder.SzCode))
                    .Replace("#{PrintTime}", "打印:" + MakePrintTime(isDirectly, szOrder.RecordedTime.GetValueOrDefault(), IsZf(szOrder.DocumentType), szOrder.RejectedTime.GetValueOrDefault()));
                template = PrintTemplate.MakeSzOrderContentWide(template, szOrder, 0);
                template = PrintTemplate.MakeTenantInfoWide(template, 0);
                template = PrintTemplate.MakeFlowDocumentWide(szOrder.DocumentType, template);

                // Uses the fixed height and the 50 top margin, like the Js print.
                DoPrintWide(dialog, template, -1, 50);
            }
            catch (Exception ex)
            {
                App.log.Error(ex.Message);
                App.log.Error(ex.StackTrace);
            }
        }
        #endregion

        #region 订货通知单打印
        /// <summary>
        /// The tenant name uses the fixed code "DD", and the header placeholders are filled by
        /// MakeNoticeOrderTitle rather than inline.
        /// </summary>
        private static void PrintOrderWide(NoticeOrder noticeOrder, bool isDirectly)
        {
            PrintDialog dialog = CheckPrinter();
            if (dialog == null)
            {
                return;
            }

            try
            {
                SaveLastPrint(noticeOrder);

                string template = PrintTemplate.NoticeOrderTemplateWide;
                template = template.Replace("#{TenantName}", MakeTenantName("DD", true));
                template = PrintTemplate.MakeNoticeOrderTitle(template, noticeOrder, isDirectly);

                template = PrintTemplate.MakeNoticeOrderContentWide(template, noticeOrder, 0);
                template = PrintTemplate.MakeTenantInfoWide(template, 0);

                // Same height rule as the supply print: at least three rows are counted, for
                // example 7 products give 224.42333333 + 168.77 = 393.19333333.
                var contentRowCount = noticeOrder.ProductList.Count;
                var contentRowDiffCount = contentRowCount <= 3 ? 3 : contentRowCount;
                double contentHeight = 224.42333333 + contentRowDiffCount * 24.11;
                // Passes null as the document type to MakeFlowDocumentWide.
                template = PrintTemplate.MakeFlowDocumentWide(null, template);

                DoPrintWide(dialog, template, contentHeight);
            }
            catch (Exception ex)
            {
                App.log.Error(ex.Message);
                App.log.Error(ex.StackTrace);
            }
        }
        #endregion

        #region 盘点打印
        /// <summary>
        /// Uses the fixed code "PD" for the tenant name and a four-row minimum for the height
        /// calculation.
        /// </summary>
        private static void PrintInventoryWide(Inventory inventory, bool isDirectly)
        {
            PrintDialog dialog = CheckPrinter();
            if (dialog == null)
            {
                return;
            }

            try
            {
                SaveLastPrint(inventory);

                string template = PrintTemplate.InventoryTemplateWide;
                template = template.Replace("#{TenantName}", MakeTenantName("PD", true));
                template = PrintTemplate.MakeInventoryTitle(template, inventory, isDirectly);

                template = PrintTemplate.MakeInventoryContentWide(template, inventory, 0);
                template = PrintTemplate.MakeTenantInfoWide(template, 0);

                var contentRowCount = inventory.ProductList.Count;
                // At four rows or fewer: 200.31333333 + 4 × 24.11 = 296.75333333, the same height
                // as the supply print's three-row minimum.
                var contentRowDiffCount = contentRowCount <= 4 ? 4 : contentRowCount;
                double contentHeight = 200.31333333 + contentRowDiffCount * 24.11;
                template = PrintTemplate.MakeFlowDocumentWide(inventory.DocumentType, template);

                DoPrintWide(dialog, template, contentHeight);
            }
            catch (Exception ex)
            {
                App.log.Error(ex.Message);
                App.log.Error(ex.StackTrace);
            }
        }
        #endregion

        /// <summary>
        /// Queries WMI's Win32_Printer class through System.Management. The first printer whose
        /// Name contains printerName decides the result, and its WorkOffline flag makes it offline.
        /// A blank name or no match returns false.
        /// </summary>
        private static bool IsPrinterOnline(string printerName)
        {
            // Returns before any WMI call, so an empty queue name counts as offline.
            if (string.IsNullOrWhiteSpace(printerName))
            {
                return false;
            }

#pragma warning disable CA1416 // 验证平台兼容性
            var scope = new System.Management.ManagementScope("\\root\\cimv2");
            scope.Connect();
            var mos = new System.Management.ManagementObjectSearcher("SELECT * FROM Win32_Printer");
            string name = "";
            foreach (var mo in mos.Get())
            {
                var managementObject = (System.Management.ManagementObject)mo;
                name = managementObject["Name"].ToString();
                // This is a case-sensitive substring test, so a short name can match a longer
                // printer name. Enumeration order decides which match wins.
                if (name.Contains(printerName))
                {
                    // ToLower means "True" and "TRUE" both count as offline.
                    if ("true".Equals(managementObject["WorkOffline"].ToString().ToLower()))
                        return false;
                    return true;
                }
            }
#pragma warning restore CA1416 // 验证平台兼容性
            return false;
        }

        #region ==================
        /// <summary>
        /// 是否作废单
        /// </summary>
        /// <param name="documentType"></param>
        /// <returns></returns>
        public static bool IsZf(string documentType)
        {
            // Returns true only for the 18 listed codes, all ending in "FJ". Null or any other
            // code returns false.
            if (documentType == DocumentTypeEnum.XSFJ.Code || documentType == DocumentTypeEnum.XTFJ.Code || documentType == DocumentTypeEnum.JHFJ.Code || documentType == DocumentTypeEnum.DXJHFJ.Code ||
                    documentType == DocumentTypeEnum.JTFJ.Code || documentType == DocumentTypeEnum.HYJSFJ.Code || documentType == DocumentTypeEnum.HYCZFJ.Code ||
                    documentType == DocumentTypeEnum.GSJSFJ.Code || documentType == DocumentTypeEnum.ZCFJ.Code || documentType == DocumentTypeEnum.SRFJ.Code || documentType == DocumentTypeEnum.GDFJ.Code ||
                        documentType == DocumentTypeEnum.DXHSFJ.Code || documentType == DocumentTypeEnum.HYTKFJ.Code || documentType == DocumentTypeEnum.GSTKFJ.Code ||
                        documentType == DocumentTypeEnum.DXXJFJ.Code || documentType == DocumentTypeEnum.SYFJ.Code ||
                        documentType == DocumentTypeEnum.TYFJ.Code ||
                        documentType == DocumentTypeEnum.HYZCFJ.Code)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Parses the template into a FlowDocument and sizes it from "print_wide_size". Sizes "17"
        /// and "11" get a fixed width and a page height 40 below the printable area, and the
        /// paginator splits the content. Every other value sets a custom PrintTicket media height.
        /// Parsing or cast failures happen outside the inner try, so they reach the caller's catch.
        /// </summary>
        private static void DoPrintWide(PrintDialog printDialog, string template, double docHeight, double topMargin = 30)
        {
            XmlTextReader reader = new XmlTextReader(new StringReader(template));
            // "as" yields null when the root element is not a FlowDocument. The cast on the next
            // line then throws into the caller's catch.
            FlowDocument doc = XamlReader.Load(reader) as FlowDocument;

            // Only matters in the else branch. It keeps the printable height there unless sizes
            // 16, 15, 14 or 13 overwrite it.
            double currentHeight = printDialog.PrintableAreaHeight;
            var paginator = ((IDocumentPaginatorSource)doc).DocumentPaginator;
            var printWideSize = PrintConfig.Get("print_wide_size");
            if (printWideSize == "17")
            {
                doc.PageWidth = 559;
                doc.PageHeight = printDialog.PrintableAreaHeight - 40;
                paginator.ComputePageCount();
            }
            else if (printWideSize == "11")
            {
                doc.PageWidth = 793;
                doc.PageHeight = printDialog.PrintableAreaHeight - 40;
                paginator.ComputePageCount();
            }
            else
            {
                // A non-positive docHeight uses 312 + 29 = 341. Otherwise the margin is added: for
                // a 5-item supply, 344.97333333 + 30 + 10 = 384.97333333.
                var checkHeight = docHeight <= 0 ? 312 + 29 : docHeight + topMargin + 10;
                #region 获取首页高度 页面顶部间距为30
                // An empty or missing setting behaves as "15".
                if (string.IsNullOrWhiteSpace(printWideSize))
                {
                    printWideSize = "15";
                }
                // Size "16" uses the content height itself plus 10, with a floor of 351.999. For
                // example, -1 gives 341 + 10 = 351, which is raised to 351.999, while 384.97333333
                // becomes 394.97333333.
                if (printWideSize == "16")
                {
                    currentHeight = checkHeight = checkHeight + 10;
                    if (checkHeight < 470.999 - 119)
                    {
                        currentHeight = checkHeight = 470.999 - 119;
                    }
                }
                else
                {
                    if (printWideSize == "15")
                    {
                        currentHeight = 470.999 - 119;
                    }
                    else if (printWideSize == "14")
                    {
                        currentHeight = 529.066;
                    }
                    else if (printWideSize == "13")
                    {
                        currentHeight = 1058.132;
                    }
                    // Rounds up to a whole number of units, always adding one. Under "15",
                    // 384.97333333 / 351.999 ≈ 1.09, floor 1, giving 2 × 351.999 = 703.998. An
                    // exact multiple also gains one more unit.
                    checkHeight = (Math.Floor(checkHeight / currentHeight) + 1) * currentHeight;
                }
                // The media width is fixed at 793 whichever size was chosen.
                printDialog.PrintTicket.PageMediaSize = new System.Printing.PageMediaSize(793, checkHeight);
                #endregion
                paginator.PageSize = new Size(printDialog.PrintableAreaWidth, printDialog.PrintableAreaHeight);
            }

            #region 设置页面属性
            //设置无边距（如果不设置则有默认的边距）
            printDialog.PrintTicket.PageBorderless = System.Printing.PageBorderless.Borderless;
            // The left padding is always 20. The top comes from topMargin: 30 by default, 50 for
            // Js and Sz.
            doc.PagePadding = new Thickness(20, topMargin, 0, 0);
            #endregion

            try
            {
                // Non-direct queues print without a check. Direct queues print only when
                // IsPrinterOnline finds them online.
                if (!printDialog.PrintQueue.IsDirect || (printDialog.PrintQueue.IsDirect && IsPrinterOnline(printDialog.PrintQueue.Name)))
                {
                    // Convert.ToInt32 of a null setting gives 0, which is raised to 1. Non-numeric
                    // text throws here, is logged, and nothing prints. Values above 3 are capped
                    // at 3.
                    int printTimes = Convert.ToInt32(PrintConfig.Get("print_times"));
                    if (printTimes > 3) printTimes = 3;
                    if (printTimes < 1) printTimes = 1;
                    for (int i = 0; i < printTimes; i++)
                    {
                        // Each pass sends the same paginator as a separate job with an empty
                        // description.
                        printDialog.PrintDocument(paginator, "");
                    }
                }
            }
            catch (Exception ex)
            {
                App.log.Error("PrintUtils->DoPrintWide");
                App.log.Error(ex.Message);
                App.log.Error(ex.StackTrace);
            }
        }

        /// <summary>
        /// Narrow roll printing. "print_size" picks a content width of 183, 240 or 272, and the
        /// left padding centers it inside the printable width. For example, a printable width of
        /// 300 with the default 272 gives (300 − 272) / 2 = 14. A narrower printable area gives
        /// padding 0.
        /// </summary>
        private static void DoPrint(PrintDialog printDialog, string template)
        {
            XmlTextReader reader = new XmlTextReader(new StringReader(template));
            FlowDocument doc = XamlReader.Load(reader) as FlowDocument;

            var paginator = ((IDocumentPaginatorSource)doc).DocumentPaginator;

            double maxWidth = printDialog.PrintableAreaWidth;
            var printSize = PrintConfig.Get("print_size");
            if (printSize == "1")
            {
                //出纸宽度是58mm///183
                if (maxWidth < 183) maxWidth = 183;
                doc.PagePadding = new Thickness((maxWidth - 183) / 2, 0, 0, 0);
            }
            else if (printSize == "2")
            {
                //出纸宽度是76mm///240
                if (maxWidth < 240) maxWidth = 240;
                doc.PagePadding = new Thickness((maxWidth - 240) / 2, 0, 0, 0);
            }
            else
            {
                //出纸宽度是80mm///272
                if (maxWidth < 272) maxWidth = 272;
                doc.PagePadding = new Thickness((maxWidth - 272) / 2, 0, 0, 0);
            }

            //这里的值设大一些，否则内容多时本应是一张票据的打印，会被打印成上下两部分
            doc.PageHeight = 10000;
            try
            {
                // Same online check and 1–3 copy clamp as DoPrintWide.
                if (!printDialog.PrintQueue.IsDirect || (printDialog.PrintQueue.IsDirect && IsPrinterOnline(printDialog.PrintQueue.Name)))
                {
                    int printTimes = Convert.ToInt32(PrintConfig.Get("print_times"));
                    if (printTimes > 3) printTimes = 3;
                    if (printTimes < 1) printTimes = 1;
                    for (int i = 0; i < printTimes; i++)
                    {
                        printDialog.PrintDocument(paginator, "");
                    }
                }
            }
            catch (Exception ex)
            {
                App.log.Error("PrintUtils->DoPrint");
                App.log.Error(ex.Message);
                App.log.Error(ex.StackTrace);
            }
        }
        #endregion
        #endregion

        #region 通用方法
        /// <summary>
        /// Empty or null lists give an empty string. A single entry gives its mode name. Only the
        /// first two entries are read after that. If either is "YH", the other's name is returned
        /// alone. Otherwise both names are joined with "+", followed by absolute amounts to two
        /// decimals, or "***" when printMoney is false.
        /// </summary>
        private static string MakeSaleZffs(List<Pay> payList, bool printMoney)
        {
            string result = string.Empty;
            if (payList != null && payList.Count > 0)
            {
                if (payList.Count == 1)
                {
                    result = PayModeEnum.NameOf(payList[0].PayMode);
                }
                else
                {
                    // With a "YH" entry in either of the first two places, its amount is never
                    // shown.
                    if (payList[0].PayMode == "YH")
                    {
                        result = PayModeEnum.NameOf(payList[1].PayMode);
                    }
                    else if (payList[1].PayMode == "YH")
                    {
                        result = PayModeEnum.NameOf(payList[0].PayMode);
                    }
                    else
                    {
                        if (printMoney)
                        {
                            result = PayModeEnum.NameOf(payList[0].PayMode) + MathCalculateUtil.RoundAsStringWithDecimalExactly(Math.Abs(payList[0].Money.GetValueOrDefault()), 2) + "+" + PayModeEnum.NameOf(payList[1].PayMode) + MathCalculateUtil.RoundAsStringWithDecimalExactly(Math.Abs(payList[1].Money.GetValueOrDefault()), 2);
                        }
                        else
                        {
                            result = PayModeEnum.NameOf(payList[0].PayMode) + "***+" + PayModeEnum.NameOf(payList[1].PayMode) + "***";
                        }
                    }
                }
            }
            return result;
        }
        #endregion
    }
}
