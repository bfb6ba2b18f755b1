/*
 * Builds receipt markup for supplier balance statements, a reduced variant of that statement, and
 * stock-count documents, then hands it to the shared print path. Each method first reads the
 * "print_ticket_mode" setting and delegates to a separate ...Wide method when it equals "w".
 * Otherwise it asks CheckPrinter for a dialog and stops if none is returned. Inside a try block it
 * records the document with SaveLastPrint, copies a template string, and fills its #{...}
 * placeholders one by one with XAML paragraph fragments built from the model. The finished text
 * passes through a PrintTemplate tenant-info step, then MakeFlowDocument, and finally DoPrint; any
 * exception along the way is logged and swallowed.
 */
using System;
using System.Security;
using System.Text;
using System.Windows.Controls;
using ValriRa.app;
using ValriRa.common.utils;
using ValriRa.inventory.model;
using ValriRa.print.model;
using ValriRa.supply.model;
using ValriRa.tenant.model;

namespace ValriRa.print.utils
{
    public static partial class PrintUtils
    {
        /// <summary>
        /// Fills SupplyBalanceTemplate in a fixed order of placeholders: products, title, header,
        /// consignment fees, expenses, settlement amount, remarks. Each step works on the string
        /// returned by the previous Replace. If a placeholder is missing from the template, Replace
        /// returns the string unchanged and that section is simply left out, with no error.
        /// </summary>
        private static void PrintSupplyBalanceSync(SupplyBalance supplyBalance, decimal supplierAccountBalance, bool isDirectly)
        {
            #region 检查小票模式
            // When the configured mode is "w", the whole job goes to PrintSupplyBalanceWide with
            // the same arguments and nothing below runs.
            if (PrintConfig.Get("print_ticket_mode") == "w")
            {
                PrintSupplyBalanceWide(supplyBalance, supplierAccountBalance, isDirectly);
                return;
            }
            #endregion

            PrintDialog printDialog = null;
            {
                // The printer check sits before the try block, so a null dialog returns quietly
                // and nothing is saved as the last print.
                printDialog = CheckPrinter();
                if (printDialog == null) return;
            }

            try
            {
                // SaveLastPrint runs before any markup is built, so the document is recorded even
                // if a later step throws and nothing reaches the printer.
                SaveLastPrint(supplyBalance);
                // The template is a plain string; each Replace returns a new string and
                // substitutes every occurrence of the placeholder.
                var template = PrintTemplate.SupplyBalanceTemplate;

                // 拼接handRow
                var handRow = "";
                // Counts products already emitted. It decides which paragraph style the next
                // product gets and whether a separator follows it. The same variable is reset and
                // reused for the fee and expense loops further down.
                var handlProductCount = 0;

                //加载商品
                int handlCount2 = supplyBalance.ProductList.Count;
                // With three products, product 0 opens a paragraph with a top border and products
                // 1 and 2 get plain paragraphs. Thin separator paragraphs follow products 0 and 1
                // only, so none sits under the last one. An empty list produces no product markup,
                // only the amount line added after the loop.
                foreach (SupplyBalanceProduct p in supplyBalance.ProductList)
                {
                    if (handlProductCount == 0)
                    {
                        handRow += "<Paragraph BorderBrush='#666' BorderThickness='0 1 0 0' Margin='0 5 0 0' Padding='0 5 0 0' TextAlignment='Left'>";
                    }
                    else
                    {
                        handRow += "<Paragraph Padding='0 5 0 0' TextAlignment='Left'>";
                    }
                    // MakeHsProduct supplies the inner text of one product; the closing tag is
                    // added here so each product stays its own paragraph.
                    handRow += PrintTemplate.MakeHsProduct(p) + "</Paragraph>";

                    // handlCount2 is the list size captured before the loop; comparing against
                    // count minus one skips the separator after the final product.
                    if (handlProductCount != handlCount2 - 1)
                    {
                        // The margin value is left as the #{HalfMargin} placeholder; this method
                        // does not substitute it itself.
                        handRow += "<Paragraph BorderBrush='#666' FontSize='1' BorderThickness='0 0 0 1' Padding='0 5 0 0' Margin='#{HalfMargin}'/>";
                    }

                    handlProductCount++;
                }

                // This layout has no #{HdProduct} section, so that placeholder is cleared to keep
                // the raw token out of the printed text.
                template = template.Replace("#{HdProduct}", "");
                // The title keeps #{FontSizeTitle} inside its attribute as a placeholder, which
                // this method does not replace itself.
                template = template.Replace("#{Title2}", "<Paragraph TextAlignment='Center' FontSize='#{FontSizeTitle}'>" + MakeTenantName(supplyBalance.DocumentType, true) + "</Paragraph>");
                // A null RecordedTime falls back to DateTime.MinValue through GetValueOrDefault
                // and prints as 0001-01-01 00:00:00. Free-text fields go through
                // SecurityElement.Escape so characters such as < or & in names cannot break the
                // XAML markup.
                var header =
                    "<Paragraph Margin='0 5 0 0' TextAlignment='Left'>时间:" + supplyBalance.RecordedTime.GetValueOrDefault().ToString("yyyy-MM-dd HH:mm:ss") +
                    "<LineBreak/>单号:" + SecurityElement.Escape(supplyBalance.BalanceCode) +
                    "<LineBreak/>职员:" + SecurityElement.Escape(supplyBalance.EmployeeName) +
                    "<LineBreak/>货主:" + SecurityElement.Escape(supplyBalance.SupplierName) +
                    "<LineBreak/>" + SecurityElement.Escape(supplyBalance.SupplyBatchCodeWithCarNo) +
                    "</Paragraph>";
                //替换头部
                template = template.Replace("#{Header2}", header);
                // The goods total is appended after the product loop, so it closes the
                // #{HsProduct} block even when the product list is empty; a null SaleRealMoney
                // prints as zero.
                handRow += "<Paragraph TextAlignment='Right' Margin='0 4 0 0'>货款金额:" + MathCalculateUtil.RoundAsStringWithDecimalExactly(supplyBalance.SaleRealMoney.GetValueOrDefault(), 2) + "</Paragraph>\n";
                //替换手写列表
                template = template.Replace("#{HsProduct}", handRow);

                //替换代销费用
                string dxFee = "";
                // HsType 1 prints a single consignment-fee amount; any other value lists each
                // product's own DxMoney, one line per product.
                if (supplyBalance.HsType == 1)
                {
                    dxFee = "<Paragraph BorderBrush='#666' BorderThickness='0 1 0 0' Margin='0 5 0 0' Padding='0 5 0 0' TextAlignment='Left'>代销费:" + MathCalculateUtil.RoundAsStringWithDecimalExactly(supplyBalance.DxMoney.GetValueOrDefault(), 2) + "</Paragraph>\n";
                }
                else
                {
                    // One bordered paragraph holds every product's fee, with LineBreak elements
                    // between entries rather than separate paragraphs. An empty product list still
                    // emits this paragraph, with no content.
                    dxFee = "<Paragraph BorderBrush='#666' BorderThickness='0 1 0 0' Margin='0 5 0 0' Padding='0 5 0 0' TextAlignment='Left'>";

                    //加载商品
                    handlProductCount = 0;
                    foreach (SupplyBalanceProduct p in supplyBalance.ProductList)
                    {
                        if (handlProductCount == 0)
                        {
                            // The first entry gets no leading LineBreak so the paragraph does not
                            // start with a blank line; every later entry is prefixed with one.
                            dxFee += SecurityElement.Escape(p.ProductName) + ":" + MathCalculateUtil.RoundAsStringWithDecimalExactly(p.DxMoney.GetValueOrDefault(), 2);
                        }
                        else
                        {
                            dxFee += "<LineBreak/>" + SecurityElement.Escape(p.ProductName) + ":" + MathCalculateUtil.RoundAsStringWithDecimalExactly(p.DxMoney.GetValueOrDefault(), 2);
                        }

                        handlProductCount++;
                    }

                    dxFee += "</Paragraph>\n";
                }
                // The right-aligned total is added in both branches, so with HsType 1 the same
                // DxMoney value appears both in the bordered line above and in this total line.
                dxFee = dxFee + "<Paragraph TextAlignment='Right' Margin='0 4 0 0'>代销费:" + MathCalculateUtil.RoundAsStringWithDecimalExactly(supplyBalance.DxMoney.GetValueOrDefault(), 2) + "</Paragraph>\n";
                // #{DxFee} is substituted here, before the dxFee variable is reused below for the
                // #{Hs} paragraph.
                template = template.Replace("#{DxFee}", dxFee);

                #region 费用
                {

                    string szs = "";
                    // Null and empty expense lists take the same branch, where only the total line
                    // is printed.
                    if (supplyBalance.SzList != null && supplyBalance.SzList.Count > 0)
                    {
                        // Expense entries share one bordered paragraph, joined by LineBreak in the
                        // same way as the per-product fees.
                        szs += "<Paragraph BorderBrush='#666' BorderThickness='0 1 0 0' Margin='0 5 0 0' Padding='0 5 0 0' TextAlignment='Left'>";
                        handlProductCount = 0;
                        foreach (SupplyBalanceSz sz in supplyBalance.SzList)
                        {
                            if (handlProductCount == 0)
                            {
                                szs += SecurityElement.Escape(sz.SzTypeName) + ":" + MathCalculateUtil.RoundAsStringWithDecimalExactly(sz.PayMoney.GetValueOrDefault(), 2);
                            }
                            else
                            {
                                szs += "<LineBreak/>" + SecurityElement.Escape(sz.SzTypeName) + ":" + MathCalculateUtil.RoundAsStringWithDecimalExactly(sz.PayMoney.GetValueOrDefault(), 2);
                            }

                            handlProductCount++;
                        }
                        szs += "</Paragraph>\n";
                        // The total comes from SzMoney on the balance, not from summing the listed
                        // PayMoney values, so the list and the total are printed independently.
                        szs = szs + "<Paragraph TextAlignment='Right' Margin='0 4 0 0'>费用支出:" + MathCalculateUtil.RoundAsStringWithDecimalExactly(supplyBalance.SzMoney.GetValueOrDefault(), 2) + "</Paragraph>\n";
                    }
                    else
                    {
                        // With no entries, the total line carries the top border and spacing
                        // itself, because no list paragraph sits above it to draw the divider.
                        szs = szs + "<Paragraph TextAlignment='Right' BorderBrush='#666' BorderThickness='0 1 0 0' Margin='0 5 0 0' Padding='0 5 0 0'>费用支出:" + MathCalculateUtil.RoundAsStringWithDecimalExactly(supplyBalance.SzMoney.GetValueOrDefault(), 2) + "</Paragraph>\n";
                    }

                    template = template.Replace("#{Sz}", szs);

                    // dxFee serves as a scratch variable for the settlement paragraph; its earlier
                    // content is already placed in the template.
                    dxFee = "<Paragraph TextAlignment='Right' BorderBrush='#666' BorderThickness='0 1 0 0' Margin='0 5 0 0' Padding='0 5 0 0'>核算货款:" + MathCalculateUtil.RoundAsStringWithDecimalExactly(supplyBalance.HsMoney.GetValueOrDefault(), 2) + "</Paragraph>\n";
                    template = template.Replace("#{Hs}", dxFee);

                    #region 替换商家备注
                    // Remark and void information share one paragraph; the builder's length shows
                    // whether that paragraph has already been opened.
                    StringBuilder description = new StringBuilder();
                    if (!string.IsNullOrWhiteSpace(supplyBalance.Description))
                    {
                        description.Append("<Paragraph BorderBrush='#666' BorderThickness='0 1 0 0' Margin='0 5 0 0' Padding='0 5 0 0' TextAlignment='Left'>备注:").Append(SecurityElement.Escape(supplyBalance.Description));
                    }
                    // For a document type IsZf accepts, the void entry shows the rejecting
                    // employee, the time formatted as MM-dd HH:mm, and the reason, each escaped.
                    if (IsZf(supplyBalance.DocumentType))
                    {
                        // If no remark opened a paragraph, the void entry opens its own, without a
                        // top border. Otherwise it continues the remark paragraph after a
                        // LineBreak.
                        if (description.Length == 0)
                        {
                            description.Append("<Paragraph BorderBrush='#666' BorderThickness='0 0 0 0' Margin='0 2 0 0' TextAlignment='Left'>");
                        }
                        else
                        {
                            description.Append("<LineBreak />");
                        }
                        description.Append("作废:(").Append(SecurityElement.Escape(supplyBalance.RejectedEmployeeName)).Append(" ").Append(supplyBalance.RejectedTime.GetValueOrDefault().ToString("MM-dd HH:mm")).Append(")").Append(SecurityElement.Escape(supplyBalance.RejectedDescription));
                    }
                    // The closing tag is added only when something was opened, so with no remark
                    // and no void the placeholder is replaced with an empty string.
                    if (description.Length > 0)
                    {
                        description.Append("</Paragraph>");

                    }
                    template = template.Replace("#{DescriptionRow}", description.ToString());
                    #endregion

                    double fontSize;
                    // The tenant-info step takes the filled template and returns a new string,
                    // which must be assigned back for its changes to reach the print.
                    template = PrintTemplate.MakeTenantInfoForSupplyBalance(template, out fontSize);
                }

                #endregion

                // MakeFlowDocument turns the markup into a document for DoPrint using the
                // balance's own DocumentType, whereas the stock-count method passes a fixed "PD".
                DoPrint(printDialog, PrintTemplate.MakeFlowDocument(supplyBalance.DocumentType, template, false));
            }
            catch (Exception ex)
            {
                // Exceptions are logged as message and stack trace and not rethrown, so callers
                // never see a print failure.
                App.log.Error(ex.Message);
                App.log.Error(ex.StackTrace);
            }
        }

        /// <summary>
        /// Uses the same SupplyBalanceTemplate as the balance statement but drops the
        /// consignment-fee and settlement sections by clearing #{DxFee} and #{Hs}. The label on the
        /// supplier line in the header switches on IsHz.
        /// </summary>
        public static void PrintSupplyXj(SupplyBalance supplyBalance, bool isDirectly)
        {
            #region 检查小票模式
            // Mode "w" hands the job to PrintSupplyXjWide instead, and nothing below runs.
            if (PrintConfig.Get("print_ticket_mode") == "w")
            {
                PrintSupplyXjWide(supplyBalance, isDirectly);
                return;
            }
            #endregion

            PrintDialog printDialog = null;
            {
                // A null dialog returns before the try block, so nothing is recorded or logged.
                printDialog = CheckPrinter();
                if (printDialog == null) return;
            }

            try
            {
                SaveLastPrint(supplyBalance);
                var template = PrintTemplate.SupplyBalanceTemplate;

                // 拼接handRow
                var handRow = "";
                var handlProductCount = 0;

                //加载商品
                int handlCount2 = supplyBalance.ProductList.Count;
                // The product block follows the same layout as the balance statement: a bordered
                // first paragraph, separators between products, and none after the last.
                foreach (SupplyBalanceProduct p in supplyBalance.ProductList)
                {
                    if (handlProductCount == 0)
                    {
                        handRow += "<Paragraph BorderBrush='#666' BorderThickness='0 1 0 0' Margin='0 5 0 0' Padding='0 5 0 0' TextAlignment='Left'>";
                    }
                    else
                    {
                        handRow += "<Paragraph Padding='0 5 0 0' TextAlignment='Left'>";
                    }
                    handRow += PrintTemplate.MakeHsProduct(p) + "</Paragraph>";

                    if (handlProductCount != handlCount2 - 1)
                    {
                        handRow += "<Paragraph BorderBrush='#666' FontSize='1' BorderThickness='0 0 0 1' Padding='0 5 0 0' Margin='#{HalfMargin}'/>";
                    }

                    handlProductCount++;
                }

                template = template.Replace("#{HdProduct}", "");
                template = template.Replace("#{Title2}", "<Paragraph TextAlignment='Center' FontSize='#{FontSizeTitle}'>" + MakeTenantName(supplyBalance.DocumentType, true) + "</Paragraph>");
                // IsHz picks between two labels for the supplier line, whereas the balance
                // statement always uses the first label.
                var header =
                    "<Paragraph Margin='0 5 0 0' TextAlignment='Left'>时间:" + supplyBalance.RecordedTime.GetValueOrDefault().ToString("yyyy-MM-dd HH:mm:ss") +
                    "<LineBreak/>单号:" + SecurityElement.Escape(supplyBalance.BalanceCode) +
                    "<LineBreak/>职员:" + SecurityElement.Escape(supplyBalance.EmployeeName) +
                    "<LineBreak/>" + (supplyBalance.IsHz ? "货主:" : "供商:") + SecurityElement.Escape(supplyBalance.SupplierName) +
                    "<LineBreak/>" + SecurityElement.Escape(supplyBalance.SupplyBatchCodeWithCarNo) +
                    "</Paragraph>";
                //替换头部
                template = template.Replace("#{Header2}", header);
                handRow += "<Paragraph TextAlignment='Right' Margin='0 4 0 0'>货款金额:" + MathCalculateUtil.RoundAsStringWithDecimalExactly(supplyBalance.SaleRealMoney.GetValueOrDefault(), 2) + "</Paragraph>\n";
                //替换手写列表
                template = template.Replace("#{HsProduct}", handRow);

                #region 费用
                {

                    string szs = "";
                    // Expense handling matches the balance statement: entries are joined with
                    // LineBreak and the total comes from SzMoney. When the list is null or empty,
                    // the border moves onto the total line.
                    if (supplyBalance.SzList != null && supplyBalance.SzList.Count > 0)
                    {
                        szs += "<Paragraph BorderBrush='#666' BorderThickness='0 1 0 0' Margin='0 5 0 0' Padding='0 5 0 0' TextAlignment='Left'>";
                        handlProductCount = 0;
                        foreach (SupplyBalanceSz sz in supplyBalance.SzList)
                        {
                            if (handlProductCount == 0)
                            {
                                szs += SecurityElement.Escape(sz.SzTypeName) + ":" + MathCalculateUtil.RoundAsStringWithDecimalExactly(sz.PayMoney.GetValueOrDefault(), 2);
                            }
                            else
                            {
                                szs += "<LineBreak/>" + SecurityElement.Escape(sz.SzTypeName) + ":" + MathCalculateUtil.RoundAsStringWithDecimalExactly(sz.PayMoney.GetValueOrDefault(), 2);
                            }

                            handlProductCount++;
                        }
                        szs += "</Paragraph>\n";
                        szs = szs + "<Paragraph TextAlignment='Right' Margin='0 4 0 0'>费用支出:" + MathCalculateUtil.RoundAsStringWithDecimalExactly(supplyBalance.SzMoney.GetValueOrDefault(), 2) + "</Paragraph>\n";
                    }
                    else
                    {
                        szs = szs + "<Paragraph TextAlignment='Right' BorderBrush='#666' BorderThickness='0 1 0 0' Margin='0 5 0 0' Padding='0 5 0 0'>费用支出:" + MathCalculateUtil.RoundAsStringWithDecimalExactly(supplyBalance.SzMoney.GetValueOrDefault(), 2) + "</Paragraph>\n";
                    }

                    template = template.Replace("#{Sz}", szs);

                    #region 替换商家备注
                    StringBuilder description = new StringBuilder();
                    if (!string.IsNullOrWhiteSpace(supplyBalance.Description))
                    {
                        description.Append("<Paragraph BorderBrush='#666' BorderThickness='0 1 0 0' Margin='0 5 0 0' Padding='0 5 0 0' TextAlignment='Left'>备注:").Append(SecurityElement.Escape(supplyBalance.Description));
                    }
                    if (IsZf(supplyBalance.DocumentType))
                    {
                        if (description.Length == 0)
                        {
                            description.Append("<Paragraph BorderBrush='#666' BorderThickness='0 0 0 0' Margin='0 2 0 0' TextAlignment='Left'>");
                        }
                        else
                        {
                            description.Append("<LineBreak />");
                        }
                        description.Append("作废:(").Append(SecurityElement.Escape(supplyBalance.RejectedEmployeeName)).Append(" ").Append(supplyBalance.RejectedTime.GetValueOrDefault().ToString("MM-dd HH:mm")).Append(")").Append(SecurityElement.Escape(supplyBalance.RejectedDescription));
                    }
                    if (description.Length > 0)
                    {
                        description.Append("</Paragraph>");

                    }
                    // Clearing these placeholders removes the fee and settlement sections from
                    // this layout; left in place, they would print as raw #{...} text.
                    template = template.Replace("#{DxFee}", string.Empty);
                    template = template.Replace("#{Hs}", string.Empty);
                    // The remark and void text is built the same way as in the balance statement.
                    template = template.Replace("#{DescriptionRow}", description.ToString());
                    #endregion

                    double fontSize;
                    template = PrintTemplate.MakeTenantInfoForSupplyBalance(template, out fontSize);
                }

                #endregion

                // Passes DocumentType and the same flag value as the balance statement.
                DoPrint(printDialog, PrintTemplate.MakeFlowDocument(supplyBalance.DocumentType, template, false));
            }
            catch (Exception ex)
            {
                App.log.Error(ex.Message);
                App.log.Error(ex.StackTrace);
            }
        }

        /// <summary>
        /// Prints a stock count: header, one entry per counted item, a gain/loss summary and a
        /// remark. While the item markup is built, each item's change is sorted into gain or loss
        /// totals by its sign and SupplyMode.
        /// </summary>
        private static void PrintInventorySync(Inventory inventory, bool isDirectly)
        {
            #region 检查小票模式
            // Mode "w" goes to PrintInventoryWide with the same arguments.
            if (PrintConfig.Get("print_ticket_mode") == "w")
            {
                PrintInventoryWide(inventory, isDirectly);
                return;
            }
            #endregion

            PrintDialog printDialog = null;
            {
                printDialog = CheckPrinter();
                if (printDialog == null) return;
            }

            try
            {
                // The document is recorded as the last print before any markup is built.
                SaveLastPrint(inventory);
                var template = PrintTemplate.InventoryTemplate;

                //替换商家单头
                template = template.Replace("#{TenantName}", "<Paragraph TextAlignment='Center' FontSize='#{FontSizeTitle}'>" + MakeTenantName(inventory.DocumentType, true) + "</Paragraph>");

                // The header uses CreatedTime; a null value prints as 0001-01-01 00:00:00.
                var header =
                    "<Paragraph Margin='0 5 0 0' TextAlignment='Left'>时间:" + inventory.CreatedTime.GetValueOrDefault().ToString("yyyy-MM-dd HH:mm:ss") +
                    "<LineBreak/>单号:" + SecurityElement.Escape(inventory.InventoryCode) +
                    "<LineBreak/>职员:" + SecurityElement.Escape(inventory.EmployeeName) +
                    "<LineBreak/>货主:" + SecurityElement.Escape(inventory.SupplierName) +
                    "</Paragraph>";
                //替换头部
                template = template.Replace("#{Header}", header);

                //商品列表
                var productRow = "";

                //CS
                decimal? cs = null;
                //CK
                decimal? ck = null;

                //JS
                decimal? js = null;
                //JK
                decimal? jk = null;

                // The four nullable count totals above stay null until an item adds to them, which
                // is how the summary later decides whether a gain or loss line appears. rmoney
                // sums InventoryMoney of items with a positive change, and lmoney sums it for all
                // other items.
                decimal rmoney = 0;
                decimal lmoney = 0;

                #region 检测是否横排细节数据

                // When "print_horizontal" is off, each item becomes a stacked paragraph. When it
                // is on, items become rows of a four-column table. Both branches accumulate the
                // totals identically.
                if (!PrintConfig.IsPrintItem("print_horizontal"))
                {
                    var productRowCount = 0;
                    var productRowCountLen = inventory.ProductList.Count;
                    foreach (InventoryItem p in inventory.ProductList)
                    {
                        if (productRowCount == 0)
                        {
                            productRow += "<Paragraph BorderBrush='#666' BorderThickness='0 1 0 0' Margin='0 5 0 0' Padding='0 5 0 0' TextAlignment='Left'>";
                        }
                        else
                        {
                            productRow += "<Paragraph Padding='0 5 0 0' TextAlignment='Left'>";
                        }

                        var prefix = "";
                        // A positive change counts as a gain; zero, negative and null changes fall
                        // into the loss branch. For example, change 5 with SupplyMode 2 adds 5 to
                        // cs and gets a "+" prefix, and change -3 with SupplyMode 1 adds -3 to jk.
                        // Items with any other SupplyMode still add to the money totals but to no
                        // count.
                        if (p.ChangedCount > 0)
                        {
                            if (p.SupplyMode == 2)
                            {
                                // The positive check guarantees ChangedCount has a value here, so
                                // the lifted addition always yields a number.
                                cs = cs.GetValueOrDefault() + p.ChangedCount;
                            }
                            else if (p.SupplyMode == 1)
                            {
                                js = js.GetValueOrDefault() + p.ChangedCount;
                            }
                            prefix = "+";
                            rmoney += p.InventoryMoney.GetValueOrDefault();
                        }
                        else
                        {
                            // In this branch a null ChangedCount makes the lifted sum null, which
                            // sets ck or jk back to null.
                            if (p.SupplyMode == 2)
                            {
                                ck = ck.GetValueOrDefault() + p.ChangedCount;
                            }
                            else if (p.SupplyMode == 1)
                            {
                                jk = jk.GetValueOrDefault() + p.ChangedCount;
                            }
                            lmoney += p.InventoryMoney.GetValueOrDefault();
                        }
                        //行拼接
                        productRow = productRow + SecurityElement.Escape(p.ProductName) +
                            "<LineBreak/>原库存:" + (p.InventoryBefore.GetValueOrDefault()) + p.Unit +
                            "<LineBreak/>现库存:" + (p.InventoryAfter.GetValueOrDefault()) + p.Unit +
                            "<LineBreak/>正负差:<Run FontSize='#{LargeFontSize}'>" + prefix + (p.ChangedCount.GetValueOrDefault()) + "</Run>" + p.Unit;
                        productRow += "</Paragraph>";

                        // The separator goes only between items, never after the last, as in the
                        // supply layouts.
                        if (productRowCount != productRowCountLen - 1)
                        {
                            productRow += "<Paragraph BorderBrush='#666' FontSize='1' BorderThickness='0 0 0 1' Padding='0 5 0 0' Margin='#{HalfMargin}'/>";
                        }

                        productRowCount++;
                    }
                }
                else
                {
                    // Rows are collected first and inserted into the table after the bold header
                    // row.
                    var rows = "";
                    foreach (InventoryItem p in inventory.ProductList)
                    {
                        var prefix = "";
                        if (p.ChangedCount > 0)
                        {
                            if (p.SupplyMode == 2)
                            {
                                cs = cs.GetValueOrDefault() + p.ChangedCount;
                            }
                            else if (p.SupplyMode == 1)
                            {
                                js = js.GetValueOrDefault() + p.ChangedCount;
                            }
                            prefix = "+";
                            rmoney += p.InventoryMoney.GetValueOrDefault();
                        }
                        else
                        {
                            if (p.SupplyMode == 2)
                            {
                                ck = ck.GetValueOrDefault() + p.ChangedCount;
                            }
                            else if (p.SupplyMode == 1)
                            {
                                jk = jk.GetValueOrDefault() + p.ChangedCount;
                            }
                            lmoney += p.InventoryMoney.GetValueOrDefault();
                        }
                        // Each row holds the escaped product name, the stock before and after, and
                        // the signed change, each followed by the item's unit.
                        rows = rows + @"<TableRow>
                                <TableCell>
                                    <Paragraph TextAlignment='Left'>" + SecurityElement.Escape(p.ProductName) + @"</Paragraph>
                                </TableCell>
                                <TableCell>
                                    <Paragraph TextAlignment='Right'>" + Convert.ToString(p.InventoryBefore.GetValueOrDefault()) + p.Unit + @"</Paragraph>
                                </TableCell>
                                <TableCell >
                                    <Paragraph TextAlignment='Right'>" + Convert.ToString(p.InventoryAfter.GetValueOrDefault()) + p.Unit + @"</Paragraph>
                                </TableCell>
                                <TableCell >
                                    <Paragraph TextAlignment='Right'>" + prefix + Convert.ToString(p.ChangedCount.GetValueOrDefault()) + p.Unit + @"</Paragraph>
                                </TableCell>
                            </TableRow>
";
                    }

                    // Column widths stay as the #{Cw1} to #{Cw4} placeholders, which this method
                    // does not fill. The table's own top border takes the place of the first
                    // paragraph's border in the stacked layout.
                    productRow = productRow + @"    <Table BorderBrush='#666' BorderThickness='0 1 0 0' Margin='0 2 0 0'>
        <Table.Columns>
            <TableColumn Width='#{Cw1}' />
            <TableColumn Width='#{Cw2}' />
            <TableColumn Width='#{Cw3}' />
            <TableColumn Width='#{Cw4}' />
        </Table.Columns>
        <TableRowGroup>
            <TableRow FontWeight='Bold'>
                <TableCell >
                    <Paragraph TextAlignment='Left'>商品</Paragraph>
                </TableCell>
                <TableCell >
                    <Paragraph TextAlignment='Right'>原库存</Paragraph>
                </TableCell>
                <TableCell >
                    <Paragraph TextAlignment='Right'>现库存</Paragraph>
                </TableCell>
                <TableCell >
                    <Paragraph TextAlignment='Right'>正负差</Paragraph>
                </TableCell>
            </TableRow>
" + rows + @"        </TableRowGroup>
    </Table>";
                }


                #endregion

                // Whichever layout was chosen, its markup is placed into the single #{Product}
                // slot.
                template = template.Replace("#{Product}", productRow);

                //底部统计信息
                var summaryRow = "<Paragraph BorderBrush='#666' BorderThickness='0 1 0 0' Margin='0 5 0 0' Padding='0 5 0 0' TextAlignment='Left'>";
                // The gain line appears only if at least one positive change was recorded with
                // SupplyMode 2 or 1.
                if (cs != null || js != null)
                {
                    summaryRow += "盘盈:";
                    // The piece total cs prints as its absolute value followed by a fixed count
                    // label. The weight total js is rounded to two places and followed by the
                    // tenant's weight unit, with a "/" between the two. When only js is set, the
                    // weight part appears alone without a leading slash.
                    if (cs != null)
                    {
                        summaryRow = summaryRow + Math.Abs(cs.GetValueOrDefault()) + "件";
                        if (js != null)
                        {
                            summaryRow = summaryRow + "/" + MathCalculateUtil.Round(Math.Abs(js.GetValueOrDefault()), 2) +
                                TenantConfig.GetProductWeightUnit();
                        }
                    }
                    else
                    {
                        summaryRow = summaryRow + MathCalculateUtil.Round(Math.Abs(js.GetValueOrDefault()), 2) +
                                TenantConfig.GetProductWeightUnit();
                    }

                    // The money of all gains follows "/￥", formatted to two decimals.
                    summaryRow = summaryRow + "/￥" + MathCalculateUtil.RoundAsStringWithDecimalExactly(rmoney, 2);
                    summaryRow += "<LineBreak/>";
                }

                // The loss line mirrors the gain line, using ck and jk.
                if (ck != null || jk != null)
                {
                    summaryRow += "盘亏:";
                    if (ck != null)
                    {
                        summaryRow = summaryRow + Math.Abs(ck.GetValueOrDefault()) + "件";
                        if (jk != null)
                        {
                            summaryRow = summaryRow + "/" + MathCalculateUtil.Round(Math.Abs(jk.GetValueOrDefault()), 2) +
                                TenantConfig.GetProductWeightUnit();
                        }
                    }
                    else
                    {
                        summaryRow = summaryRow + MathCalculateUtil.Round(Math.Abs(jk.GetValueOrDefault()), 2) +
                                TenantConfig.GetProductWeightUnit();
                    }
                    // The negated lmoney is printed, so a loss money sum of -40 shows as 40 with
                    // two decimals.
                    summaryRow = summaryRow + "/￥" + MathCalculateUtil.RoundAsStringWithDecimalExactly(-lmoney, 2);
                    summaryRow += "<LineBreak/>";
                }
                // The closing amount comes from inventory.InventoryMoney itself, not from rmoney
                // and lmoney. It is printed even when no item was counted.
                summaryRow = summaryRow + "盈亏金额:<Run FontSize='#{LargeFontSize}'>" + MathCalculateUtil.RoundAsStringWithDecimalExactly(inventory.InventoryMoney.GetValueOrDefault(), 2) + "</Run></Paragraph>";

                template = template.Replace("#{Summary}", summaryRow);

                //商户备注
                summaryRow = "";
                // summaryRow is reused for the remark paragraph; a null or whitespace-only
                // description leaves it empty, so the placeholder is removed.
                var description = inventory.Description;
                if (!string.IsNullOrWhiteSpace(description))
                {
                    summaryRow = summaryRow + "<Paragraph BorderBrush='#666' BorderThickness='0 1 0 0' Margin='0 5 0 0' Padding='0 5 0 0' TextAlignment='Left'>备注:" + SecurityElement.Escape(description) + "</Paragraph>";
                }
                //追加文本
                template = template.Replace("#{Description}", summaryRow);

                // Applies the general MakeTenantInfo step, not the supply-balance version used by
                // the other two methods.
                template = PrintTemplate.MakeTenantInfo(template, false);

                // Passes a fixed "PD" document type and true as the third argument, whereas the
                // supply methods pass their DocumentType and false.
                DoPrint(printDialog, PrintTemplate.MakeFlowDocument("PD", template, true));
            }
            catch (Exception ex)
            {
                // Failures are logged with message and stack trace and then swallowed, as in the
                // other print paths.
                App.log.Error(ex.Message);
                App.log.Error(ex.StackTrace);
            }
        }
    }
}
