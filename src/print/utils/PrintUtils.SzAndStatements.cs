/*
 * Builds and prints slips for income or expense records and for customer payment or charge
 * records, and prints account statements for customers and suppliers. Each entry point first reads
 * the ticket mode: "w" sends it to a wide layout builder. Otherwise the slip printers get a
 * PrintDialog from CheckPrinter and fill a text template by replacing #{...} placeholders with
 * XAML paragraph markup. That markup goes through MakeTenantInfo and MakeFlowDocument to DoPrint.
 * The statement printers hand the body to PrintUtilsVipDz, PrintUtilsSupplierDz or PrintUtilsGsDz,
 * chosen by the list's element type, and every method logs exceptions instead of throwing them.
 * ProductInfo is a plain data holder that no method here uses.
 */
using ValriRa.app;
using ValriRa.print.model;
using ValriRa.vip.model;
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using ValriRa.common.byenum;
using ValriRa.common.model;
using ValriRa.supply.model;
using ValriRa.sz.model;
using ValriRa.common.utils;

namespace ValriRa.print.utils
{
    public static partial class PrintUtils
    {
        /// <summary>
        /// Prints one income or expense slip. The mode check comes before the printer check, so in
        /// "w" mode CheckPrinter is never called here, and isDirectly only reaches the wide layout.
        /// </summary>
        private static void PrintSzSync(SzOrder szOrder, bool isDirectly)
        {
                // Compared by exact string equality, so any other value, including null or a
                // differently cased "W", takes the narrow path below.
                if (PrintConfig.Get("print_ticket_mode") == "w")
                {
                    PrintSzWide(szOrder, isDirectly);
                    return;
                }
                // A null dialog means there is nothing to print to, and the method leaves quietly
                // before anything is saved or built.
                PrintDialog printDialog = CheckPrinter();
                if (printDialog == null)
                {
                    return;
                }
                try
                {
                    // This is inside the try, so the record is stored as the last print even if
                    // template building or printing then throws.
                    SaveLastPrint(szOrder);
                    string jsdTemplate = PrintTemplate.JsTemplate;
                    // The inserted paragraph carries its own #{FontSizeTitle} placeholder, which
                    // this method never fills. A later step has to replace it, so the replacement
                    // order matters.
                    jsdTemplate = jsdTemplate.Replace("#{TenantName}", 
                        "<Paragraph TextAlignment='Center' FontSize='#{FontSizeTitle}'>" + MakeTenantName(szOrder.DocumentType, true) + "</Paragraph>");
                // SecurityElement.Escape turns XML-special characters such as & and < into
                // entities, so a code or name containing them cannot break the XAML. A null name
                // escapes to null and concatenates as an empty string. A missing RecordedTime
                // prints as the default DateTime instead of throwing.
                string header = "<Paragraph Margin='0 5 0 0' TextAlignment='Left'>时间:"+ szOrder.RecordedTime.GetValueOrDefault().ToString("yyyy-MM-dd HH:mm:ss")+
                    "<LineBreak/>单号:"+ System.Security.SecurityElement.Escape(szOrder.SzCode)+"<LineBreak/>职员:"+ System.Security.SecurityElement.Escape(szOrder.EmployeeName)+"</Paragraph>";

                    jsdTemplate = jsdTemplate.Replace("#{Header}", header);

                    // Only the two ZC document types count as expense, and every other type,
                    // including unknown ones, is labelled as income.
                    bool isZc = (szOrder.DocumentType == DocumentTypeEnum.ZC.Code) || (szOrder.DocumentType == DocumentTypeEnum.ZCFJ.Code);

                    // ZFFS is concatenated without escaping, unlike the name fields around it.
                    string jsInfo = "<Paragraph BorderBrush='#666' BorderThickness='0 1 0 0' Margin='0 5 0 0' Padding='0 5 0 0' TextAlignment='Left'>" +
                            (isZc ? "支出名称:" : "收入名称:") + System.Security.SecurityElement.Escape(szOrder.SzTypeName) + "<LineBreak/>" +
                            (isZc ? "支出金额:" : "收入金额:") + PrintTemplate.WrapperByLargeFontSizeRun(szOrder.PayMoneyAsString) + "<LineBreak/>支付方式:"+ szOrder.ZFFS+"</Paragraph>";

                    jsdTemplate = jsdTemplate.Replace("#{JsInfo}", jsInfo);
                    // An empty replacement removes the balance section entirely, since a plain
                    // income or expense slip has no account balance to show.
                    jsdTemplate = jsdTemplate.Replace("#{BalanceInfo}", "");

                    // The variable is reused for the remarks block. It must be cleared here, or
                    // the info paragraph would be printed twice.
                    jsInfo = "";
                    bool isZf = IsZf(szOrder.DocumentType);
                    // Escaping happens before the whitespace test, so a null Description becomes
                    // null and counts as blank.
                    string description = System.Security.SecurityElement.Escape(szOrder.Description);

                    // The block is built only when there is a remark or the record is voided. If
                    // neither holds, jsInfo stays empty and the #{Description} placeholder is
                    // removed, leaving no empty bordered paragraph.
                    if (!string.IsNullOrWhiteSpace(description) || isZf)
                    {
                        jsInfo += "<Paragraph BorderBrush='#666' BorderThickness='0 1 0 0' Margin='0 5 0 0' Padding='0 5 0 0' TextAlignment='Left'>";
                        if (!string.IsNullOrWhiteSpace(description))
                        {
                            jsInfo = jsInfo + "备注:" + description;
                        }
                        if (isZf)
                        {
                            // The line break is added only when a remark precedes it. With a
                            // remark "late" and a void, the paragraph reads the remark, a break,
                            // then the void line. With a void alone, it starts directly with the
                            // void line.
                            if (!string.IsNullOrWhiteSpace(description))
                            {
                                jsInfo += "<LineBreak />";
                            }
                            // The void line is the prefix, then the escaped rejecting employee and
                            // the short-format RejectedTime in parentheses, then the escaped
                            // reason. A null RejectedTime prints the default DateTime.
                            jsInfo = jsInfo + "作废:(" + System.Security.SecurityElement.Escape(szOrder.RejectedEmployeeName) + " " + szOrder.RejectedTime.GetValueOrDefault().ToString("MM-dd HH:mm") + @")" + System.Security.SecurityElement.Escape(szOrder.RejectedDescription);
                        }
                        jsInfo += "</Paragraph>";
                    }

                    // Every placeholder must be replaced before MakeTenantInfo, because
                    // MakeTenantInfo receives the already-filled template string.
                    jsdTemplate = jsdTemplate.Replace("#{Description}", jsInfo);

                    jsdTemplate = PrintTemplate.MakeTenantInfo(jsdTemplate, false);

                    // The document type is passed along with the markup, and true is the last
                    // argument for both slip kinds.
                    DoPrint(printDialog, PrintTemplate.MakeFlowDocument(szOrder.DocumentType, jsdTemplate, true));
                }
                catch (Exception ex)
                {
                    // Message and stack trace are logged separately, and the exception is
                    // swallowed. The caller gets no signal that nothing was printed.
                    App.log.Error(ex.Message);
                    App.log.Error(ex.StackTrace);
                }
        }


        /// <summary>
        /// Prints a customer payment or charge slip in the same way as PrintSzSync, but always with
        /// expense labels and with a balance block added. isDirectly only reaches the wide layout.
        /// </summary>
        private static void PrintVipSzSync(VipSz vipSz, decimal vipAccountBalance, bool isDirectly)
        {
                // As in PrintSzSync, the wide handoff happens before any printer check. The
                // balance is forwarded unchanged.
                if (PrintConfig.Get("print_ticket_mode") == "w")
                {
                    PrintVipSzWide(vipSz, vipAccountBalance, isDirectly);
                    return;
                }
                // A missing printer ends the method before SaveLastPrint, so nothing is recorded
                // as the last print.
                PrintDialog printDialog = CheckPrinter();
                if (printDialog == null)
                {
                    return;
                }
                try
                {
                    // The overload taking a VipSz is called here. It stores the whole VipSz, not
                    // the balance passed alongside it.
                    SaveLastPrint(vipSz);
                    string jsdTemplate = PrintTemplate.VipSzTemplate;
                    jsdTemplate = jsdTemplate.Replace("#{TenantName}", 
                        "<Paragraph TextAlignment='Center' FontSize='#{FontSizeTitle}'>" + MakeTenantName(vipSz.DocumentType, true) + "</Paragraph>");

                    // The header has a fourth line for the customer name, escaped like the other
                    // free-text fields.
                    string header = "<Paragraph Margin='0 5 0 0' TextAlignment='Left'>时间:" + vipSz.RecordedTime.GetValueOrDefault().ToString("yyyy-MM-dd HH:mm:ss") +
                    "<LineBreak/>单号:" + System.Security.SecurityElement.Escape(vipSz.SzCode) + "<LineBreak/>职员:" + System.Security.SecurityElement.Escape(vipSz.EmployeeName) + "<LineBreak/>客户:" + System.Security.SecurityElement.Escape(vipSz.VipName)+"</Paragraph>";

                    jsdTemplate = jsdTemplate.Replace("#{Header}", header);

                    // The large-font Run is built inline here with a #{LargeFontSize} placeholder,
                    // not through WrapperByLargeFontSizeRun. A null SzMoney is printed as the
                    // rounding of 0 to two places, and PayModeAsString is not escaped.
                    string jsInfo = "<Paragraph BorderBrush='#666' BorderThickness='0 1 0 0' Margin='0 5 0 0' Padding='0 5 0 0' TextAlignment='Left'>支出名称:"+ System.Security.SecurityElement.Escape(vipSz.SzTypeName)+ "<LineBreak/>支出金额:<Run FontSize='#{LargeFontSize}'>" + 
                        MathCalculateUtil.RoundAsStringWithDecimalExactly(vipSz.SzMoney.GetValueOrDefault(), 2) + "</Run><LineBreak/>支付方式:" + vipSz.PayModeAsString+"</Paragraph>";

                    jsdTemplate = jsdTemplate.Replace("#{ZcInfo}", jsInfo);

                    // The balance is negated before formatting. An account balance of -120.5 is
                    // shown as 120.5 under the amount-owed label, and a positive balance shows as
                    // a negative number.
                    jsInfo = "<Paragraph BorderBrush='#666' BorderThickness='0 1 0 0' Margin='0 5 0 0' Padding='0 5 0 0' TextAlignment='Left'>应收欠款:" +
                        PrintTemplate.WrapperByLargeFontSizeRun(MathCalculateUtil.RoundAsStringWithDecimalExactly(-vipAccountBalance, 2)) + "</Paragraph>";

                    jsdTemplate = jsdTemplate.Replace("#{BalanceInfo}", jsInfo);

                    jsInfo = "";
                    bool isZf = IsZf(vipSz.DocumentType);
                    // From here the remarks and void block follows the same rules as in
                    // PrintSzSync. A blank remark with no void removes the #{Description} section.
                    string description = System.Security.SecurityElement.Escape(vipSz.Description);

                    if (!string.IsNullOrWhiteSpace(description) || isZf)
                    {
                        jsInfo += "<Paragraph BorderBrush='#666' BorderThickness='0 1 0 0' Margin='0 5 0 0' Padding='0 5 0 0' TextAlignment='Left'>";
                        if (!string.IsNullOrWhiteSpace(description))
                        {
                            jsInfo = jsInfo + "备注:" + description;
                        }
                        if (isZf)
                        {
                            if (!string.IsNullOrWhiteSpace(description))
                            {
                                jsInfo += "<LineBreak />";
                            }
                            // For a void, this line is built from the VipSz's own rejecting
                            // employee, time and reason, each escaped except the time.
                            jsInfo = jsInfo + "作废:(" + System.Security.SecurityElement.Escape(vipSz.RejectedEmployeeName) + " " + vipSz.RejectedTime.GetValueOrDefault().ToString("MM-dd HH:mm") + @")" + System.Security.SecurityElement.Escape(vipSz.RejectedDescription);
                        }
                        jsInfo += "</Paragraph>";
                    }

                    jsdTemplate = jsdTemplate.Replace("#{Description}", jsInfo);

                    jsdTemplate = PrintTemplate.MakeTenantInfo(jsdTemplate, false);

                    // The VipSz document type decides the flow document, not a fixed "XS" as in
                    // the statement printers.
                    DoPrint(printDialog, PrintTemplate.MakeFlowDocument(vipSz.DocumentType, jsdTemplate, true));
                }
                catch (Exception ex)
                {
                    App.log.Error(ex.Message);
                    App.log.Error(ex.StackTrace);
                }
        }

        /// <summary>
        /// The statement printers below follow one pattern. They check for a printer, then in "w"
        /// mode build the wide body, which also reports its height, and print it with DoPrintWide
        /// using 30 as the last argument; otherwise they print the narrow body with DoPrint. All of
        /// them pass "XS" as the document type, whatever the statement is. Unlike PrintSzSync, the
        /// printer check sits inside the try, and nothing is saved as the last print.
        /// </summary>
        public static void PrintJsxs(List<VipDz> vipDzList, DzSummaryInfo dzSummaryInfo, VipPay vipPay)
        {
                // The try wraps CheckPrinter too, so an exception from it is logged instead of
                // reaching the caller.
                try
                {
                    // With no printer, the statement body is never built, so the builder methods
                    // are not called at all.
                    PrintDialog printDialog = CheckPrinter();
                    if (printDialog == null)
                    {
                        return;
                    }
                    string jsxsTemplate;
                    // The mode is read only after a printer is found. Both branches use the same
                    // dialog.
                    if (PrintConfig.Get("print_ticket_mode") == "w")
                    {
                        // The initial 0 is always overwritten, because the wide builder assigns
                        // documentHeight through its out parameter before DoPrintWide reads it.
                        double documentHeight = 0;
                        jsxsTemplate = PrintUtilsVipDz.MakeJsxsWide(vipDzList, dzSummaryInfo, vipPay, out documentHeight);
                        // The wide wrapper takes only the document type and the markup. Height
                        // travels separately to DoPrintWide.
                        jsxsTemplate = PrintTemplate.MakeFlowDocumentWide("XS", jsxsTemplate);
                        DoPrintWide(printDialog, jsxsTemplate, documentHeight, 30);
                        return;
                    }
                    jsxsTemplate = PrintUtilsVipDz.MakeJsxs(vipDzList, dzSummaryInfo, vipPay);
                    // This narrow path passes false as the last MakeFlowDocument argument, as the
                    // settlement and full-statement variants do. Only the PrintSqzd overloads pass
                    // true.
                    DoPrint(printDialog, PrintTemplate.MakeFlowDocument("XS", jsxsTemplate, false));
                }
                catch (Exception ex)
                {
                    App.log.Error(ex.Message);
                    App.log.Error(ex.StackTrace);
                }
        }

        /// <summary>
        /// The three PrintSqzd overloads differ only by list element type. VipDz lists go to
        /// PrintUtilsVipDz here, and the SupplierDz overloads go to the supplier or GsDz builders
        /// below.
        /// </summary>
        public static void PrintSqzd(List<VipDz> vipDzList, Vip vip, DzSummaryInfo dzSummaryInfo)
        {
                try
                {
                    PrintDialog printDialog = CheckPrinter();
                    if (printDialog == null)
                    {
                        return;
                    }
                    string jsxsTemplate;
                    if (PrintConfig.Get("print_ticket_mode") == "w")
                    {
                        double documentHeight = 0;
                        // The argument order differs from MakeJsxsWide: the Vip comes before the
                        // summary, matching this method's own parameter order.
                        jsxsTemplate = PrintUtilsVipDz.MakeSqzdWide(vipDzList, vip, dzSummaryInfo, out documentHeight);
                        jsxsTemplate = PrintTemplate.MakeFlowDocumentWide("XS", jsxsTemplate);
                        DoPrintWide(printDialog, jsxsTemplate, documentHeight, 30);
                        return;
                    }
                    jsxsTemplate = PrintUtilsVipDz.MakeSqzd(vipDzList, vip, dzSummaryInfo);
                    // True here, unlike the other narrow statement paths.
                    DoPrint(printDialog, PrintTemplate.MakeFlowDocument("XS", jsxsTemplate, true));
                }
                catch (Exception ex)
                {
                    App.log.Error(ex.Message);
                    App.log.Error(ex.StackTrace);
                }
        }

        /// <summary>
        /// The two PrintQbzd overloads take the same arguments as PrintSqzd but build the body with
        /// the Qbzd builders.
        /// </summary>
        public static void PrintQbzd(List<VipDz> vipDzList, Vip vip, DzSummaryInfo dzSummaryInfo)
        {
                try
                {
                    PrintDialog printDialog = CheckPrinter();
                    if (printDialog == null)
                    {
                        return;
                    }
                    string jsxsTemplate;
                    if (PrintConfig.Get("print_ticket_mode") == "w")
                    {
                        double documentHeight = 0;
                        jsxsTemplate = PrintUtilsVipDz.MakeQbzdWide(vipDzList, vip, dzSummaryInfo, out documentHeight);
                        // The Qbzd wide paths use MakeFlowDocumentWideWithDz instead of
                        // MakeFlowDocumentWide. Swapping them would change which wrapper the full
                        // statement is placed in.
                        jsxsTemplate = PrintTemplate.MakeFlowDocumentWideWithDz("XS", jsxsTemplate);
                        DoPrintWide(printDialog, jsxsTemplate, documentHeight, 30);
                        return;
                    }
                    jsxsTemplate = PrintUtilsVipDz.MakeQbzd(vipDzList, vip, dzSummaryInfo);
                    DoPrint(printDialog, PrintTemplate.MakeFlowDocument("XS", jsxsTemplate, false));
                }
                catch (Exception ex)
                {
                    App.log.Error(ex.Message);
                    App.log.Error(ex.StackTrace);
                }
        }

        /// <summary>
        /// The supplier model type here comes from a different namespace than the Supplier type
        /// used by the supplier PrintSqzd and PrintQbzd overloads.
        /// </summary>
        public static void PrintJshs(List<SupplierDz<SupplyBalanceProduct>> supplyBalanceList, DzSummaryInfo dzSummaryInfo, ValriRa.supplier.model.SupplierPay supply)
        {
                try
                {
                    PrintDialog printDialog = CheckPrinter();
                    if (printDialog == null)
                    {
                        return;
                    }
                    string jsxsTemplate;
                    if (PrintConfig.Get("print_ticket_mode") == "w")
                    {
                        double documentHeight = 0;
                        // Built by PrintUtilsSupplierDz, because the list holds
                        // SupplyBalanceProduct entries.
                        jsxsTemplate = PrintUtilsSupplierDz.MakeJshsWide(supplyBalanceList, dzSummaryInfo, supply, out documentHeight);
                        jsxsTemplate = PrintTemplate.MakeFlowDocumentWide("XS", jsxsTemplate);
                        DoPrintWide(printDialog, jsxsTemplate, documentHeight, 30);
                        return;
                    }
                    jsxsTemplate = PrintUtilsSupplierDz.MakeJshs(supplyBalanceList, dzSummaryInfo, supply);
                    DoPrint(printDialog, PrintTemplate.MakeFlowDocument("XS", jsxsTemplate, false));
                }
                catch (Exception ex)
                {
                    App.log.Error(ex.Message);
                    App.log.Error(ex.StackTrace);
                }
        }


        /// <summary>
        /// The list element type decides which builder class runs. This overload reaches
        /// PrintUtilsSupplierDz, not PrintUtilsVipDz or PrintUtilsGsDz.
        /// </summary>
        public static void PrintSqzd(List<SupplierDz<SupplyBalanceProduct>> supplyBalanceList, ValriRa.supply.model.Supplier supplier, DzSummaryInfo dzSummaryInfo)
        {
                try
                {
                    PrintDialog printDialog = CheckPrinter();
                    if (printDialog == null)
                    {
                        return;
                    }
                    string jsxsTemplate;
                    if (PrintConfig.Get("print_ticket_mode") == "w")
                    {
                        double documentHeight = 0;
                        // The wide builder takes the summary before the supplier, while the narrow
                        // MakeSqzd below takes the supplier first. Keep each call's order when
                        // editing.
                        jsxsTemplate = PrintUtilsSupplierDz.MakeSqzdWide(supplyBalanceList, dzSummaryInfo, supplier, out documentHeight);
                        jsxsTemplate = PrintTemplate.MakeFlowDocumentWide("XS", jsxsTemplate);
                        DoPrintWide(printDialog, jsxsTemplate, documentHeight, 30);
                        return;
                    }
                    // The argument order is reversed relative to the wide call above.
                    jsxsTemplate = PrintUtilsSupplierDz.MakeSqzd(supplyBalanceList, supplier, dzSummaryInfo);
                    DoPrint(printDialog, PrintTemplate.MakeFlowDocument("XS", jsxsTemplate, true));
                }
                catch (Exception ex)
                {
                    App.log.Error(ex.Message);
                    App.log.Error(ex.StackTrace);
                }
        }

        /// <summary>
        /// This Qbzd overload passes the supplier before the summary in both its wide and narrow
        /// calls.
        /// </summary>
        public static void PrintQbzd(List<SupplierDz<SupplyBalanceProduct>> supplyBalanceList, ValriRa.supply.model.Supplier supplier, DzSummaryInfo dzSummaryInfo)
        {
                try
                {
                    PrintDialog printDialog = CheckPrinter();
                    if (printDialog == null)
                    {
                        return;
                    }
                    string jsxsTemplate;
                    if (PrintConfig.Get("print_ticket_mode") == "w")
                    {
                        double documentHeight = 0;
                        jsxsTemplate = PrintUtilsSupplierDz.MakeQbzdWide(supplyBalanceList, supplier, dzSummaryInfo, out documentHeight);
                        jsxsTemplate = PrintTemplate.MakeFlowDocumentWideWithDz("XS", jsxsTemplate);
                        DoPrintWide(printDialog, jsxsTemplate, documentHeight, 30);
                        return;
                    }
                    jsxsTemplate = PrintUtilsSupplierDz.MakeQbzd(supplyBalanceList, supplier, dzSummaryInfo);
                    DoPrint(printDialog, PrintTemplate.MakeFlowDocument("XS", jsxsTemplate, false));
                }
                catch (Exception ex)
                {
                    App.log.Error(ex.Message);
                    App.log.Error(ex.StackTrace);
                }
        }

        /// <summary>
        /// The product-based overloads route everything to PrintUtilsGsDz, and this one mirrors
        /// PrintJshs apart from the list type.
        /// </summary>
        public static void PrintJsjh(List<SupplierDz<ValriRa.product.model.Product>> supplierDzList, DzSummaryInfo dzSummaryInfo, ValriRa.supplier.model.SupplierPay supply)
        {
                try
                {
                    PrintDialog printDialog = CheckPrinter();
                    if (printDialog == null)
                    {
                        return;
                    }
                    string jsxsTemplate;
                    if (PrintConfig.Get("print_ticket_mode") == "w")
                    {
                        double documentHeight = 0;
                        // The height from the GsDz builder feeds DoPrintWide the same way as in
                        // the other wide paths.
                        jsxsTemplate = PrintUtilsGsDz.MakeJsjhWide(supplierDzList, dzSummaryInfo, supply, out documentHeight);
                        jsxsTemplate = PrintTemplate.MakeFlowDocumentWide("XS", jsxsTemplate);
                        DoPrintWide(printDialog, jsxsTemplate, documentHeight, 30);
                        return;
                    }
                    jsxsTemplate = PrintUtilsGsDz.MakeJsjh(supplierDzList, dzSummaryInfo, supply);
                    DoPrint(printDialog, PrintTemplate.MakeFlowDocument("XS", jsxsTemplate, false));
                }
                catch (Exception ex)
                {
                    App.log.Error(ex.Message);
                    App.log.Error(ex.StackTrace);
                }
        }

        /// <summary>
        /// The wide builder again takes the summary before the supplier, and the narrow one takes
        /// the supplier first.
        /// </summary>
        public static void PrintSqzd(List<SupplierDz<ValriRa.product.model.Product>> supplierDzList, ValriRa.supply.model.Supplier supplier, DzSummaryInfo dzSummaryInfo)
        {
                try
                {
                    PrintDialog printDialog = CheckPrinter();
                    if (printDialog == null)
                    {
                        return;
                    }
                    string jsxsTemplate;
                    if (PrintConfig.Get("print_ticket_mode") == "w")
                    {
                        double documentHeight = 0;
                        jsxsTemplate = PrintUtilsGsDz.MakeSqzdWide(supplierDzList, dzSummaryInfo, supplier, out documentHeight);
                        jsxsTemplate = PrintTemplate.MakeFlowDocumentWide("XS", jsxsTemplate);
                        DoPrintWide(printDialog, jsxsTemplate, documentHeight, 30);
                        return;
                    }
                    jsxsTemplate = PrintUtilsGsDz.MakeSqzd(supplierDzList, supplier, dzSummaryInfo);
                    DoPrint(printDialog, PrintTemplate.MakeFlowDocument("XS", jsxsTemplate, true));
                }
                catch (Exception ex)
                {
                    App.log.Error(ex.Message);
                    App.log.Error(ex.StackTrace);
                }
        }

        /// <summary>
        /// Same flow as the supplier-balance PrintQbzd, with PrintUtilsGsDz as the builder and
        /// MakeFlowDocumentWideWithDz for wide output.
        /// </summary>
        public static void PrintQbzd(List<SupplierDz<ValriRa.product.model.Product>> supplierDzList, ValriRa.supply.model.Supplier supplier, DzSummaryInfo dzSummaryInfo)
        {
                try
                {
                    PrintDialog printDialog = CheckPrinter();
                    if (printDialog == null)
                    {
                        return;
                    }
                    string jsxsTemplate;
                    if (PrintConfig.Get("print_ticket_mode") == "w")
                    {
                        double documentHeight = 0;
                        jsxsTemplate = PrintUtilsGsDz.MakeQbzdWide(supplierDzList, supplier, dzSummaryInfo, out documentHeight);
                        jsxsTemplate = PrintTemplate.MakeFlowDocumentWideWithDz("XS", jsxsTemplate);
                        DoPrintWide(printDialog, jsxsTemplate, documentHeight, 30);
                        return;
                    }
                    jsxsTemplate = PrintUtilsGsDz.MakeQbzd(supplierDzList, supplier, dzSummaryInfo);
                    DoPrint(printDialog, PrintTemplate.MakeFlowDocument("XS", jsxsTemplate, false));
                }
                catch (Exception ex)
                {
                    App.log.Error(ex.Message);
                    App.log.Error(ex.StackTrace);
                }
        }
    }

    /// <summary>
    /// A mutable container of print lists, summary strings and flags. It holds no logic, so any
    /// consistency between its members is left to whoever fills it.
    /// </summary>
    public class ProductInfo
    {
        /// <summary>
        /// The five lists are readonly references created per instance. They are never null and
        /// cannot be replaced, but their contents can be changed freely.
        /// </summary>
        public readonly List<ValriRa.print.model.PrintProduct> PrintProductList = new List<ValriRa.print.model.PrintProduct>();
        public readonly List<ValriRa.print.model.PrintProduct> PrintBasketList = new List<ValriRa.print.model.PrintProduct>();
        public readonly List<ValriRa.print.model.PrintProduct> PrintBasketList2 = new List<ValriRa.print.model.PrintProduct>();
        public readonly List<ValriRa.print.model.PrintProduct> PrintVipSzList = new List<ValriRa.print.model.PrintProduct>();
        public readonly List<ValriRa.print.model.PrintProduct> PrintExtraList = new List<ValriRa.print.model.PrintProduct>();

        /// <summary>
        /// Starts as null until a caller assigns it.
        /// </summary>
        private ZfBzInfo zfBzInfo;

        public ZfBzInfo ZfBzInfo
        {
            get { return zfBzInfo; }
            set { zfBzInfo = value; }
        }

        /// <summary>
        /// All four summary strings default to null, so readers must handle an unset value.
        /// </summary>
        private string productSummary;
        private string basketSummary;
        private string summaryInfo;
        private string extraAndZcInfo;

        public string ProductSummary
        {
            get { return productSummary; }
            set { productSummary = value; }
        }

        public string BasketSummary
        {
            get { return basketSummary; }
            set { basketSummary = value; }
        }

        public string SummaryInfo
        {
            get { return summaryInfo; }
            set { summaryInfo = value; }
        }

        public string ExtraAndZcInfo
        {
            get { return extraAndZcInfo; }
            set { extraAndZcInfo = value; }
        }

        /// <summary>
        /// A plain flag that defaults to false, with no code here reading it.
        /// </summary>
        private bool isGd;

        public bool IsGd
        {
            get { return isGd; }
            set { isGd = value; }
        }
    }
}
