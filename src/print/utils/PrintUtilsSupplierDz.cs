/*
 * Builds printable XAML FlowDocument strings that list a supplier's balance entries with money
 * totals. There are three variants, each as a narrow one-column slip and as a wide bordered table.
 * Each public method copies a template and fills its #{...} placeholders with header text. It then
 * builds the entry rows through the private helpers, substitutes #{Content}, and hands the result
 * to PrintTemplate.MakeTenantInfo or MakeTenantInfoWide. The mode tags Sqzd and Qbzd travel as
 * djlx and decide which extra lines or columns the helpers emit. Wide methods also return an
 * estimated document height summed from the public height fields.
 */
using System;
using System.Collections.Generic;
using ValriRa.common.model;
using ValriRa.supplier.model;
using ValriRa.supply.model;

namespace ValriRa.print.utils
{
    /// <summary>
    /// All members are static. Apart from the two templates and the two mode tags, the only shared
    /// values are the public height fields, which every wide height estimate reads.
    /// </summary>
    public class PrintUtilsSupplierDz
    {
        /// <summary>
        /// Mode tag passed as djlx to select the supplier-bill variant. It adds an 应结货款 line to
        /// each narrow batch footer and to the narrow subtotal, and one extra column to wide rows
        /// and totals. Comparisons are plain string equality, so any other value, string.Empty
        /// included, falls back to the default layout.
        /// </summary>
        private const String Sqzd = "SQZD";
        /// <summary>
        /// Mode tag for the all-bills variant. In the narrow layout only MakeSubtotal sees it, and
        /// there it behaves like any value other than Sqzd. In the wide layout it adds two columns,
        /// MinusMoney and the running balance, to batch rows, GS rows and the total row.
        /// </summary>
        private const String Qbzd = "QBZD";
        /// <summary>
        /// Part of every wide height estimate that does not depend on the rows; each wide method
        /// adds it once to the summed row estimates. It is public and mutable, so changing it
        /// shifts every docHeight returned afterwards.
        /// </summary>
        public static double WideBasicHeight = 110;
        /// <summary>
        /// Estimated height of one single-line row in the wide table. MakeSupplyProductWide charges
        /// it per product plus one for the batch row, MakeJsWide charges it per emitted row, and
        /// MakeTotalWide charges it once.
        /// </summary>
        public static double WideRowHeight = 24.11;
        /// <summary>
        /// Extra height charged per wrapped line, 17.1 in total. MakeSupplyProductWide multiplies
        /// it by a counter that starts at 1 and grows for each car number or product name longer
        /// than its character limit.
        /// </summary>
        public static double WideRowWrapHeight = 17 + 0.1;

        /// <summary>
        /// Narrow receipt template. Its #{...} placeholders are filled by string Replace; the data
        /// values are XML-escaped before they are inserted.
        /// </summary>
        private static String Template = @"<FlowDocument xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'
              FontFamily='宋体' FontSize='#{FontSize}' ColumnWidth='#{ColumnWidth}'
              PagePadding='0 0 0 0'>
    <FlowDocument.Resources>
        <Style TargetType='TableCell'>
            <Setter Property='Padding' Value='0'/>
        </Style>
        <Style TargetType='Table'>
            <Setter Property='Margin' Value='0'/>
            <Setter Property='Padding' Value='0'/>
            <Setter Property='CellSpacing' Value='0'/>
        </Style>
        <Style TargetType='Paragraph'>
            <Setter Property='Margin' Value='0'/>
            <Setter Property='Padding' Value='0'/>
        </Style>
    </FlowDocument.Resources>
    <Table>
        <Table.Columns>
            <TableColumn Width='#{ColumnWidth}'></TableColumn>
        </Table.Columns>
        <TableRowGroup>
            <TableRow>
                <TableCell>
                    #{TenantName}
                    #{Header}
                    #{Content}
                </TableCell>
            </TableRow>
        </TableRowGroup>
    </Table>
</FlowDocument>";

        /// <summary>
        /// Wide template: an outer one-column table holds a centered title, a three-column header
        /// table and a bordered content table whose columns (#{TableColumns}) and rows (#{Content})
        /// each wide method supplies. The header table puts the supplier line across all three
        /// columns, then start, end and print time side by side. The tenant footer from
        /// PrintTemplate.TenantInfoBottomWide is joined in before the closing tag, so it is already
        /// part of the string before any Replace runs.
        /// </summary>
        private static String WideTemplate = @"<FlowDocument xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'
              ColumnWidth='#{ColumnWidth}' FontSize='#{FontSize}' FontFamily='宋体'
              xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml' PagePadding='0'>
    <FlowDocument.Resources>
        <Style TargetType='Table' x:Key='BorderedTable1'>
            <Setter Property='CellSpacing' Value='0' />
            <Setter Property='BorderThickness' Value='1' />
            <Setter Property='BorderBrush' Value='#666' />
        </Style>
        <Style TargetType='Table' x:Key='BorderedTable'>
            <Setter Property='CellSpacing' Value='0' />
            <Setter Property='BorderThickness' Value='1 1 0 0' />
            <Setter Property='BorderBrush' Value='#000' />
        </Style>
        <Style TargetType='TableCell' x:Key='BorderedCell'>
            <Setter Property='BorderThickness' Value='0 0 1 1' />
            <Setter Property='BorderBrush' Value='#000' />
            <Setter Property='Padding' Value='3' />
        </Style>
    </FlowDocument.Resources>
    <Table Margin='0'>
        <Table.Columns>
            <TableColumn Width='#{ColumnWidth}' />
        </Table.Columns>
        <TableRowGroup>
            <TableRow>
                <TableCell Padding='0 5'>
                    <Paragraph FontSize='#{TitleFontSize}' TextAlignment='Center'>
                        #{TenantName}
                    </Paragraph>
                    <Table FontSize='#{HeaderFontSize}' Margin='0'>
                        <Table.Columns>
                            <TableColumn Width='#{HeaderColumn1Width}' />
                            <TableColumn Width='#{HeaderColumn2Width}' />
                            <TableColumn Width='Auto' />
                        </Table.Columns>
                        <TableRowGroup>
                            <TableRow>
                                <TableCell ColumnSpan='3'>
                                    <Paragraph xml:space='preserve'>#{SupplierName}</Paragraph>
                                </TableCell>
                            </TableRow>
                            <TableRow>
                                <TableCell>
                                    <Paragraph>#{StartTime}</Paragraph>
                                </TableCell>
                                <TableCell>
                                    <Paragraph>#{EndTime}</Paragraph>
                                </TableCell>
                                <TableCell>
                                    <Paragraph TextAlignment='Right'>#{PrintTime}</Paragraph>
                                </TableCell>
                            </TableRow>
                        </TableRowGroup>
                    </Table>
                    <Table Style='{StaticResource BorderedTable}' Margin='0 0 0 0'>
                        #{TableColumns}
                        <TableRowGroup>
                                      #{Content}                        </TableRowGroup>
                    </Table>
                </TableCell>
            </TableRow>
        </TableRowGroup>
    </Table>
" + PrintTemplate.TenantInfoBottomWide + "</FlowDocument>\n";
        /// <summary>
        /// Builds the narrow slip for one SupplierPay: title, a header with the pay record's time,
        /// code and supplier, one table per balance entry from MakeProductList, and a closing line
        /// with the count. It does not go through MakeSubtotal, so no money total is printed at the
        /// bottom, unlike the other two narrow methods.
        /// </summary>
        public static String MakeJshs(
            List<SupplierDz<SupplyBalanceProduct>> supplyBalanceList, DzSummaryInfo dzSummaryInfo,
            SupplierPay supplyBalance)
        {
            // Strings are immutable, so every Replace below works on this local copy and the
            // shared Template stays intact for the next call.
            var xaml = Template;
            // A null or whitespace-only tenant name is swapped for the fixed fallback text, so the
            // title line always has a name; the chosen name is escaped because it goes into
            // markup.
            var tenantName = string.IsNullOrWhiteSpace(ValriRa.common.cache.TenantInfoCache.TenantInfo.TenantName) ? "未设置店铺名称" : ValriRa.common.cache.TenantInfoCache.TenantInfo.TenantName;
            // The inserted paragraph carries the #{FontSizeTitle} placeholder. This class never
            // replaces it, nor the template's #{FontSize} and #{ColumnWidth}, so all three are
            // still present in the string handed to PrintTemplate.MakeTenantInfo.
            xaml = xaml.Replace("#{TenantName}",
                "<Paragraph TextAlignment='Center' FontSize='#{FontSizeTitle}'>" + System.Security.SecurityElement.Escape(tenantName) + "(结算-批次单明细)</Paragraph>");
            // RecordedTime falls back to DateTime's default when null, which prints as 0001-01-01
            // 00:00:00. The three values are separated by LineBreak elements inside one
            // left-aligned paragraph.
            var Header =
                "<Paragraph Margin='0 5 0 0' TextAlignment='Left'>时间:" +
                supplyBalance.RecordedTime.GetValueOrDefault().ToString("yyyy-MM-dd HH:mm:ss")
                + "<LineBreak/>结算单号:" +
                System.Security.SecurityElement.Escape(supplyBalance.PayCode)
                + "<LineBreak/>货主:" +
                System.Security.SecurityElement.Escape(supplyBalance.SupplierName) + "</Paragraph>";

            xaml = xaml.Replace("#{Header}",
                Header);

            // MakeProductList appends to the string it is given and returns the result, so
            // starting from string.Empty yields just the per-entry tables.
            string Content = string.Empty;
            // Passing string.Empty as the mode means each batch footer shows only the 核算货款 row and
            // never the 应结货款 row.
            Content = MakeProductList(supplyBalanceList, Content, string.Empty);
            // Top border, margin and padding separate the count line from the last entry table.
            Content += "<Paragraph BorderBrush='#666' BorderThickness='0 1 0 0' Margin='0 5 0 0' Padding='0 5 0 0' TextAlignment='Left'>";
            // The count comes from the summary object; it is not computed from supplyBalanceList.
            Content += "单数:" + dzSummaryInfo.Count;
            Content += "</Paragraph>";

            // #{Content} is filled after #{TenantName} and #{Header}. The tenant block is then
            // applied by PrintTemplate.MakeTenantInfo, called with false as in every narrow
            // method.
            xaml = xaml.Replace("#{Content}",
                Content);
            xaml = PrintTemplate.MakeTenantInfo(xaml, false);
            return xaml;
        }

        /// <summary>
        /// Narrow all-bills statement for one supplier. The list must hold at least one entry: the
        /// header reads index 0 as the start time and the last index as the end time, so an empty
        /// list throws ArgumentOutOfRangeException. The list is taken as already in time order;
        /// nothing here sorts it.
        /// </summary>
        public static String MakeQbzd(List<SupplierDz<SupplyBalanceProduct>> supplyBalanceList, Supplier supplier,
            DzSummaryInfo dzSummaryInfo)
        {
            var xaml = Template;
            var tenantName = string.IsNullOrWhiteSpace(ValriRa.common.cache.TenantInfoCache.TenantInfo.TenantName) ? "未设置店铺名称" : ValriRa.common.cache.TenantInfoCache.TenantInfo.TenantName;
            xaml = xaml.Replace("#{TenantName}",
                "<Paragraph TextAlignment='Center' FontSize='#{FontSizeTitle}'>" + System.Security.SecurityElement.Escape(tenantName) + "(全部账单)</Paragraph>");
            // Supplier name comes from the Supplier argument, not from the entries; this variant
            // prints no print-time line, unlike MakeSqzd.
            var Header =
                "<Paragraph Margin='0 5 0 0' TextAlignment='Left'>货主:" +
                System.Security.SecurityElement.Escape(supplier.SupplierName)
                + "<LineBreak/>开始时间:" +
                supplyBalanceList[0].CreatedTime.GetValueOrDefault().ToString("yyyy-MM-dd HH:mm:ss")
                + "<LineBreak/>结束时间:" +
                supplyBalanceList[supplyBalanceList.Count - 1].CreatedTime.GetValueOrDefault()
                    .ToString("yyyy-MM-dd HH:mm:ss")
                + "</Paragraph>";

            xaml = xaml.Replace("#{Header}",
                Header);

            string Content = string.Empty;
            // Same per-entry tables as MakeJshs, built with an empty mode so no batch shows an
            // 应结货款 row.
            Content = MakeProductList(supplyBalanceList, Content, string.Empty);
            // MakeSubtotal appends the count and, because Qbzd is not Sqzd, the summary's HsMoney,
            // and it performs the #{Content} replacement itself, returning the updated template.
            xaml = MakeSubtotal(Content, xaml, dzSummaryInfo, Qbzd);
            xaml = PrintTemplate.MakeTenantInfo(xaml, false);
            return xaml;
        }

        /// <summary>
        /// Narrow supplier-bill statement with the same structure as MakeQbzd. The header adds the
        /// current print time. Sqzd is passed to MakeProductList, which adds an 应结货款 row per batch,
        /// and to MakeSubtotal, which totals QkMoney instead of HsMoney.
        /// </summary>
        public static String MakeSqzd(List<SupplierDz<SupplyBalanceProduct>> supplyBalanceList, Supplier supplier,
            DzSummaryInfo dzSummaryInfo)
        {
            var xaml = Template;
            var tenantName = string.IsNullOrWhiteSpace(ValriRa.common.cache.TenantInfoCache.TenantInfo.TenantName) ? "未设置店铺名称" : ValriRa.common.cache.TenantInfoCache.TenantInfo.TenantName;
            xaml = xaml.Replace("#{TenantName}",
                "<Paragraph TextAlignment='Center' FontSize='#{FontSizeTitle}'>" + System.Security.SecurityElement.Escape(tenantName) + "(货主账单)</Paragraph>");
            // Start and end times again come from the first and last list entries, so an empty
            // list throws here as well.
            var Header =
                "<Paragraph Margin='0 5 0 0' TextAlignment='Left'>货主:" +
                System.Security.SecurityElement.Escape(supplier.SupplierName)
                + "<LineBreak/>开始时间:" +
                supplyBalanceList[0].CreatedTime.GetValueOrDefault().ToString("yyyy-MM-dd HH:mm:ss")
                + "<LineBreak/>结束时间:" +
                supplyBalanceList[supplyBalanceList.Count - 1].CreatedTime.GetValueOrDefault()
                    .ToString("yyyy-MM-dd HH:mm:ss")
                + "<LineBreak/>打印时间:" +
                common.TimeInterval.GetInstance().CurrentTime().ToString("yyyy-MM-dd HH:mm:ss")

                + "</Paragraph>";

            xaml = xaml.Replace("#{Header}",
                Header);

            string Content = string.Empty;
            // Passing Sqzd here is what makes MakeProductFooter add the per-batch outstanding
            // amount.
            Content = MakeProductList(supplyBalanceList, Content, Sqzd);
            
            xaml = MakeSubtotal(Content, xaml, dzSummaryInfo, Sqzd);
            xaml = PrintTemplate.MakeTenantInfo(xaml, false);
            return xaml;
        }

        /// <summary>
        /// Appends one 8-column table per entry to p and returns the grown string. DXHS and DXHSFJ
        /// entries get header, SaleRealMoney, SzMoney, DxMoney and footer rows in that order. GSJS,
        /// GSXDJS, GSYF and GSTK entries get an amount row, an optional 抹零 row and a row labelled
        /// with ZFFS. An entry of any other type still adds a table, with an empty row group.
        /// </summary>
        private static string MakeProductList(List<SupplierDz<SupplyBalanceProduct>> supplyBalanceList, string p,
            string djlx)
        {
            foreach (var supplyBalance in supplyBalanceList)
            {
                var content = string.Empty;
                // The code is mapped through DocumentTypeEnum so both branches compare enum values
                // and can use type.Name, while the wide methods compare the raw code strings.
                var type = common.byenum.DocumentTypeEnum.FromCode(supplyBalance.DocumentType);
                if (type == common.byenum.DocumentTypeEnum.DXHS || type == common.byenum.DocumentTypeEnum.DXHSFJ)
                {
                    // MakeProductHeader takes content and returns it extended, whereas the helpers
                    // below return only their own rows, which are added with +=.
                    content = MakeProductHeader(content, supplyBalance);

                    content += MakeProduct(supplyBalance);
                    //费用支出
                    content += MakeSzMoney(supplyBalance);

                    //代销费
                    content += MakeDxMoney(supplyBalance);
                    content = MakeProductFooter(content, supplyBalance, djlx);
                }
                else if (type == common.byenum.DocumentTypeEnum.GSJS || type == common.byenum.DocumentTypeEnum.GSXDJS || type == common.byenum.DocumentTypeEnum.GSYF || type == common.byenum.DocumentTypeEnum.GSTK)
                {
                    // The head amount is PayMoney plus MlMoney, nulls as 0. Example: PayMoney 300
                    // and MlMoney 0.5 show 300.5 here, then a 抹零 row with 0.5 and a ZFFS row with
                    // 300, so the two detail rows add up to the head amount.
                    var money = supplyBalance.PayMoney.GetValueOrDefault() + supplyBalance.MlMoney.GetValueOrDefault();
                    var jsMoney = common.utils.MathCalculateUtil.RoundAsStringWithDecimalExactly(money, 2);

                    // GSXDJS is labelled with the fixed text 结算; every other type in this branch
                    // uses the enum's Name.
                    var name = type == common.byenum.DocumentTypeEnum.GSXDJS
                            ? "结算"
                            : type.Name;
                    // Cells span 5 + 3 = 8, matching the eight TableColumn entries of the table
                    // that wraps this content.
                    content += @"<TableRow>
                                <TableCell ColumnSpan='5'>
                                    <Paragraph TextAlignment='Left' Margin='0 5 0 0' >" +
                                name + " " + supplyBalance.CreatedTime.GetValueOrDefault().ToString("MM-dd HH:mm:ss")+
                                @"</Paragraph>
                                </TableCell>
                                <TableCell ColumnSpan='3'>
                                    <Paragraph TextAlignment='Right' Margin='0 5 0 0' >" +
                               jsMoney
                               + @"</Paragraph>
                                </TableCell>
                            </TableRow>
";

                    // The 抹零 row appears only when MlMoney is nonzero; a null MlMoney counts as 0
                    // and is left out.
                    if (supplyBalance.MlMoney.GetValueOrDefault() != 0)
                    {
                        content += @"<TableRow>
                                <TableCell></TableCell>
                                <TableCell ColumnSpan='3'>
                                    <Paragraph>抹零:</Paragraph>
                                </TableCell>
                                <TableCell ColumnSpan='4'>
                                    <Paragraph TextAlignment='Right'>" +
                               common.utils.MathCalculateUtil.RoundAsStringWithDecimalExactly(
                                   supplyBalance.MlMoney.GetValueOrDefault(), 2) + @"</Paragraph>
                                </TableCell>
                            </TableRow>
";

                    }

                    // This row is always added for these types, labelled with the ZFFS value and a
                    // colon, and shows PayMoney even when it is 0.
                    content += @"<TableRow>
                                <TableCell></TableCell>
                                <TableCell ColumnSpan='3'>
                                    <Paragraph>" +
                               supplyBalance.ZFFS + @":</Paragraph>
                                </TableCell>
                                <TableCell ColumnSpan='4'>
                                    <Paragraph TextAlignment='Right'>" +
                               common.utils.MathCalculateUtil.RoundAsStringWithDecimalExactly(
                                   supplyBalance.PayMoney.GetValueOrDefault(), 2) + @"</Paragraph>
                                </TableCell>
                            </TableRow>
";

                }

                // Every entry is wrapped in its own table with a top border and a top margin of 5,
                // so consecutive entries are separated by a rule. The eight equal-share columns
                // are what the ColumnSpan values rely on: 8, 4+4, 5+3, 1+3+4 and 1+7 each fill one
                // row exactly.
                p += @"<Table BorderBrush='#666' BorderThickness='0 1 0 0' Margin='0 5 0 0'>
        <Table.Columns>
            <TableColumn />
            <TableColumn />
            <TableColumn />
            <TableColumn />
            <TableColumn />
            <TableColumn />
            <TableColumn />
            <TableColumn />
        </Table.Columns>
        <TableRowGroup>
" + content + @"        </TableRowGroup>
    </Table>";
            }
            return p;
        }

        /// <summary>
        /// Adds two full-width rows: the batch time without year, then the batch code and car
        /// number. CarNo must not be null, since Replace is called on it directly; every space is
        /// removed first, so "A 12 34" prints as "A1234".
        /// </summary>
        private static string MakeProductHeader(string p1, SupplierDz<SupplyBalanceProduct> supplyBalance)
        {
            var mesCard = supplyBalance.CarNo.Replace(" ", "");
            p1 += @"<TableRow>
                                <TableCell ColumnSpan='8'>
                                    <Paragraph TextAlignment='Left' >批次 " + supplyBalance.CreatedTime.GetValueOrDefault().ToString("MM-dd HH:mm:ss") + @"</Paragraph>
                                </TableCell>
                            </TableRow>
                            <TableRow>
                                <TableCell ColumnSpan='8'>
                                    <Paragraph TextAlignment='Left' >批次:" + System.Security.SecurityElement.Escape(supplyBalance.SupplyBatchCode) + " 车号:" + System.Security.SecurityElement.Escape(mesCard) + @"</Paragraph>
                                </TableCell>
                            </TableRow>
";
            return p1;
        }

        /// <summary>
        /// Appends the 核算货款 row and, only in Sqzd mode, an 应结货款 row. djlx must not be null because
        /// Equals is called on it; the callers of MakeProductList pass string.Empty or Sqzd.
        /// </summary>
        private static string MakeProductFooter(string p1, SupplierDz<SupplyBalanceProduct> supplyBalance, string djlx)
        {
            var hsStr = common.utils.MathCalculateUtil.RoundAsStringWithDecimalExactly(supplyBalance.HsMoney.GetValueOrDefault(), 2);
            p1 += @"<TableRow>
                                <TableCell ColumnSpan='4'>
                                    <Paragraph TextAlignment='Left' Margin='0 5 0 0' >核算货款:</Paragraph>
                                </TableCell>
                                <TableCell  ColumnSpan='4'>
                                    <Paragraph TextAlignment='Right' Margin='0 5 0 0' >" + hsStr + @"</Paragraph>
                                </TableCell>
                            </TableRow>
";
            if (djlx.Equals(Sqzd))
            {
                // The outstanding amount is QkMoney minus QkPaidMoney with nulls as 0, so 800 and
                // 300 print 500. Unlike the wide Sqzd cell in MakeSupplyProductWide, the
                // subtraction happens here even when QkMoney is 0 or negative.
                var qkStr = common.utils.MathCalculateUtil.RoundAsStringWithDecimalExactly(supplyBalance.QkMoney.GetValueOrDefault() - supplyBalance.QkPaidMoney.GetValueOrDefault(), 2);
                p1 += @"<TableRow>
                                <TableCell ColumnSpan='4'>
                                    <Paragraph TextAlignment='Left' Margin='0 5 0 0' >应结货款:</Paragraph>
                                </TableCell>
                                <TableCell  ColumnSpan='4'>
                                    <Paragraph TextAlignment='Right' Margin='0 5 0 0' >" + qkStr + @"</Paragraph>
                                </TableCell>
                            </TableRow>
";
            }

            return p1;
        }

        /// <summary>
        /// Closes the narrow body: appends a bordered paragraph with the count and one money total
        /// to p, then puts all of p into the template's #{Content} and returns the template rather
        /// than p. Sqzd prints the summary's QkMoney; every other mode, Qbzd included, prints
        /// HsMoney.
        /// </summary>
        private static string MakeSubtotal(string p, string template, DzSummaryInfo dzSummaryInfo, string djlx)
        {
            p += "<Paragraph BorderBrush='#666' BorderThickness='0 1 0 0' Margin='0 5 0 0' Padding='0 5 0 0' TextAlignment='Left'>";
            p += "单数:" + dzSummaryInfo.Count;
            if (djlx == Sqzd)
            {
                p += "<LineBreak/>应结货款:" +
                     common.utils.MathCalculateUtil.RoundAsStringWithDecimalExactly(dzSummaryInfo.QkMoney, 2);
            }
            else
            {
                p += "<LineBreak/>核算货款:" +
                     common.utils.MathCalculateUtil.RoundAsStringWithDecimalExactly(dzSummaryInfo.HsMoney, 2);
            }
            p += "</Paragraph>";

            template = template.Replace("#{Content}",
                p);
            return template;
        }

        /// <summary>
        /// SaleRealMoney block for one batch: a total row, then, when ProductList has items, one
        /// indented row listing each product name with its own SaleRealMoney. A null entry yields
        /// an empty string, and a null or empty ProductList yields only the total row.
        /// </summary>
        private static string MakeProduct(SupplierDz<SupplyBalanceProduct> supplyBalance)
        {
            String content = string.Empty;
            if (supplyBalance != null)
            {
                content += @"                            <TableRow>
                                <TableCell ColumnSpan='4'>
                                    <Paragraph TextAlignment='Left' >货款金额:</Paragraph>
                                </TableCell>
                                <TableCell ColumnSpan='4'>
                                    <Paragraph TextAlignment='Right' >" + common.utils.MathCalculateUtil.RoundAsStringWithDecimalExactly(supplyBalance.SaleRealMoney.GetValueOrDefault(), 2) + @"</Paragraph>
                                </TableCell>
                            </TableRow>
";
                if (supplyBalance.ProductList != null && supplyBalance.ProductList.Count > 0)
                {
                    String productStr = "<Paragraph>";
                    // The counter only decides whether a LineBreak goes before a name: the first
                    // product opens the paragraph and each later one is preceded by a break, so
                    // three products give two breaks and none trailing.
                    var i = 0;
                    foreach (SupplyBalanceProduct p in supplyBalance.ProductList)
                    {
                        if (0 == i)
                            productStr += System.Security.SecurityElement.Escape(p.ProductName) + ":" +
                                          common.utils.MathCalculateUtil.RoundAsStringWithDecimalExactly(
                                              p.SaleRealMoney.GetValueOrDefault(), 2);
                        else
                            productStr += "<LineBreak/>" + System.Security.SecurityElement.Escape(p.ProductName) + ":" +
                                          common.utils.MathCalculateUtil.RoundAsStringWithDecimalExactly(
                                              p.SaleRealMoney.GetValueOrDefault(), 2);

                        i++;
                    }
                    productStr += "</Paragraph>\n";
                    // The empty first cell plus ColumnSpan 7 indents the product list by one of
                    // the table's eight columns.
                    content += @"<TableRow>
                                <TableCell></TableCell>
                                <TableCell  ColumnSpan='7' TextAlignment='Left' >
" + productStr + @"                                </TableCell>
                            </TableRow>
";
                }
            }

            return content;
        }

        /// <summary>
        /// DxMoney block: a non-null entry always gets the total row, even when DxMoney is 0 or
        /// null, followed by the per-product DxMoney list under the same indentation as
        /// MakeProduct.
        /// </summary>
        private static string MakeDxMoney(SupplierDz<SupplyBalanceProduct> supplyBalance)
        {
            String content = string.Empty;
            if (supplyBalance != null)
            {
                content += @"                            <TableRow>
                                <TableCell ColumnSpan='4'>
                                    <Paragraph TextAlignment='Left' Margin='0 5 0 0' >代销费:</Paragraph>
                                </TableCell>
                                <TableCell ColumnSpan='4'>
                                    <Paragraph TextAlignment='Right' Margin='0 5 0 0' >" + common.utils.MathCalculateUtil.RoundAsStringWithDecimalExactly(supplyBalance.DxMoney.GetValueOrDefault(), 2) + @"</Paragraph>
                                </TableCell>
                            </TableRow>
";

                // When HsType is 1 only the total row is returned and the per-product list is
                // skipped; MakeSupplyProductWide likewise leaves per-product DxMoney blank for
                // HsType 1.
                if (supplyBalance.HsType != null && supplyBalance.HsType == 1)
                {
                    return content;
                }

                if (supplyBalance.ProductList != null && supplyBalance.ProductList.Count > 0)
                {
                    String productStr = "<Paragraph>";
                    var i = 0;
                    foreach (SupplyBalanceProduct p in supplyBalance.ProductList)
                    {
                        if (0 == i)
                            productStr += System.Security.SecurityElement.Escape(p.ProductName) + ":" +
                                          common.utils.MathCalculateUtil.RoundAsStringWithDecimalExactly(
                                              p.DxMoney.GetValueOrDefault(), 2);
                        else
                            productStr += "<LineBreak/>" + System.Security.SecurityElement.Escape(p.ProductName) + ":" +
                                          common.utils.MathCalculateUtil.RoundAsStringWithDecimalExactly(
                                              p.DxMoney.GetValueOrDefault(), 2);

                        i++;
                    }
                    productStr += "</Paragraph>\n";
                    content += @"<TableRow>
                                <TableCell></TableCell>
                                <TableCell ColumnSpan='7' TextAlignment='Left'>
" + productStr + @"                                </TableCell>
                            </TableRow>
";
                }
            }

            return content;
        }


        /// <summary>
        /// SzMoney block, built only when SzMoney is greater than 0: a null, zero or negative value
        /// returns an empty string, so no row appears at all. Otherwise a total row follows, then
        /// each SzList item's SzTypeName with its PayMoney, one per line.
        /// </summary>
        private static string MakeSzMoney(SupplierDz<SupplyBalanceProduct> supplyBalance)
        {
            String content = string.Empty;
            if (supplyBalance != null && supplyBalance.SzMoney.GetValueOrDefault() > 0)
            {
                content += @"                            <TableRow>
                                <TableCell ColumnSpan='4'>
                                    <Paragraph TextAlignment='Left' Margin='0 5 0 0' >费用支出:</Paragraph>
                                </TableCell>
                                <TableCell ColumnSpan='4'>
                                    <Paragraph TextAlignment='Right' Margin='0 5 0 0' >" + common.utils.MathCalculateUtil.RoundAsStringWithDecimalExactly(supplyBalance.SzMoney.GetValueOrDefault(), 2) + @"</Paragraph>
                                </TableCell>
                            </TableRow>
";
                if (supplyBalance.SzList != null && supplyBalance.SzList.Count > 0)
                {
                    String productStr = "<Paragraph>";
                    var i = 0;
                    foreach (SupplyBalanceSz p in supplyBalance.SzList)
                    {
                        if (0 == i)
                            productStr += System.Security.SecurityElement.Escape(p.SzTypeName) + ":" +
                                          common.utils.MathCalculateUtil.RoundAsStringWithDecimalExactly(
                                              p.PayMoney.GetValueOrDefault(), 2);
                        else
                            productStr += "<LineBreak/>" + System.Security.SecurityElement.Escape(p.SzTypeName) + ":" +
                                          common.utils.MathCalculateUtil.RoundAsStringWithDecimalExactly(
                                              p.PayMoney.GetValueOrDefault(), 2);

                        i++;
                    }
                    productStr += "</Paragraph>\n";
                    content += @"<TableRow>
                                <TableCell></TableCell>
                                <TableCell ColumnSpan='7' TextAlignment='Left'>
" + productStr + @"                                </TableCell>
                            </TableRow>
";
                }
            }

            return content;
        }

        /// <summary>
        /// Wide counterpart of MakeJshs. Only DXHS and DXHSFJ entries produce rows; other entries
        /// are neither printed nor counted in the height. docHeight is WideBasicHeight plus each
        /// batch estimate plus one WideRowHeight for the count row. Example: one batch with two
        /// short product names and a short car number adds 3 × 24.11 + 1 × 17.1 = 89.43, so
        /// docHeight = 110 + 89.43 + 24.11 = 223.54.
        /// </summary>
        public static String MakeJshsWide(
            List<SupplierDz<SupplyBalanceProduct>> supplyBalanceList, DzSummaryInfo dzSummaryInfo,
            SupplierPay supplyPay, out double docHeight)
        {
            var xaml = WideTemplate;
            var tenantName = string.IsNullOrWhiteSpace(ValriRa.common.cache.TenantInfoCache.TenantInfo.TenantName) ? "未设置店铺名称" : ValriRa.common.cache.TenantInfoCache.TenantInfo.TenantName;
            // Widths of the six fixed columns; a seventh Auto column takes the rest. The defaults
            // total 640 and the print_wide_size "17" set totals 415. The table must keep seven
            // columns because the header row and every row MakeSupplyProductWide emits in empty
            // mode have seven cells.
            var col1Width = "60";
            var col2Width = "90";
            var col3Width = "160";
            var col4Width = "110";
            var col5Width = "110";
            var col6Width = "110";
            // The config value is compared as a string with "17"; any other value, including null,
            // keeps the default widths.
            if (ValriRa.print.model.PrintConfig.Get("print_wide_size") == "17")
            {
                col1Width = "45";
                col2Width = "65";
                col3Width = "90";
                col4Width = "75";
                col5Width = "70";
                col6Width = "70";
            }
            // Each header placeholder is filled once. Start and end times come from the first and
            // last entries of the whole list, whatever their type, so the list must not be empty.
            // The pay code and supplier are separated by three spaces, which survive because the
            // template sets xml:space preserve on that paragraph.
            xaml = xaml.Replace("#{TenantName}",
                    System.Security.SecurityElement.Escape(tenantName) + "(结算-批次单明细)")
                .Replace("#{SupplierName}",
                    "结算编号:" + System.Security.SecurityElement.Escape(supplyPay.PayCode) + "   货主:" + System.Security.SecurityElement.Escape(supplyPay.SupplierName))
                .Replace("#{StartTime}",
                    "开始时间:" +
                    supplyBalanceList[0].CreatedTime.GetValueOrDefault().ToString("yyyy-MM-dd HH:mm:ss"))
                .Replace("#{EndTime}",
                    "结束时间:" +
                    supplyBalanceList[supplyBalanceList.Count - 1].CreatedTime.GetValueOrDefault()
                        .ToString("yyyy-MM-dd HH:mm:ss"))
                .Replace("#{PrintTime}",
                    "打印时间:" +
                    common.TimeInterval.GetInstance().CurrentTime().ToString("yyyy-MM-dd HH:mm:ss"))
                .Replace("#{TableColumns}",
                    "                        <Table.Columns>\n" +
                    "                            <TableColumn Width='" + col1Width + "' />\n" +
                    "                            <TableColumn Width='" + col2Width + "' />\n" +
                    "                            <TableColumn Width='" + col3Width + "' />\n" +

                    "                            <TableColumn Width='" + col4Width + "' />\n" +
                    "                            <TableColumn Width='" + col5Width + "' />\n" +
                    "                            <TableColumn Width='" + col6Width + "' />\n" +
                    "                            <TableColumn Width='Auto' />\n" +
                    "                        </Table.Columns>\n")
                ;

            // Bold header row with one cell per declared column; the batch rows and the count row
            // are appended to this same string, which finally replaces #{Content}.
            var thead = @"                            <TableRow FontWeight='Bold'>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>日期</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>单据类型</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>商品名称</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>销售货款</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>费用支出</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>代销费</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>核算货款</Paragraph>
                                </TableCell>
                            </TableRow>
";
            // Running sum of row estimates; x receives each helper's out value and is added right
            // after the call.
            double docHeight2 = 0;
            double x;
            foreach (SupplierDz<SupplyBalanceProduct> s in supplyBalanceList)
            {
                // The wide layouts compare raw document codes; as in the narrow layout, both DXHS
                // and DXHSFJ batches are listed and counted in the height estimates.
                if (s.DocumentType == "DXHS" || s.DocumentType == "DXHSFJ")
                {
                    thead += MakeSupplyProductWide(s, string.Empty, out x);
                    docHeight2 += x;
                }
            }
            // The count row spans all seven columns; its height is added as one WideRowHeight on
            // the next step.
            thead +=
                "                            <TableRow>\n" +
                "                                <TableCell Style='{StaticResource BorderedCell}' ColumnSpan='7'>\n" +
                "                                    <Paragraph TextAlignment='Left'>  单数:" +
                dzSummaryInfo.Count +
                "</Paragraph>\n" +
                "                                </TableCell>\n" +
                "                            </TableRow>\n";

            docHeight2 += WideRowHeight;
            xaml = xaml.Replace("#{Content}",
                thead);

            // Called after every placeholder this class fills has been replaced; all three wide
            // methods pass 0.
            xaml = PrintTemplate.MakeTenantInfoWide(xaml, 0);
            docHeight = WideBasicHeight + docHeight2;
            return xaml;
        }

        /// <summary>
        /// Wide all-bills statement: DXHS and DXHSFJ batch rows and GSJS, GSXDJS, GSYF and GSTK
        /// rows from MakeJsWide are interleaved in list order, then a total row follows. The table
        /// has nine columns, eight fixed plus Auto, and each row generator emits nine cells in Qbzd
        /// mode. Entries of any other type are skipped. It writes LjMoney into the caller's summary
        /// object.
        /// </summary>
        public static String MakeQbzdWide(List<SupplierDz<SupplyBalanceProduct>> supplyBalanceList, Supplier supplier,
            DzSummaryInfo dzSummaryInfo, out double docHeight)
        {
            var xaml = WideTemplate;
            var tenantName = string.IsNullOrWhiteSpace(ValriRa.common.cache.TenantInfoCache.TenantInfo.TenantName) ? "未设置店铺名称" : ValriRa.common.cache.TenantInfoCache.TenantInfo.TenantName;
            // The defaults total 660 and the "17" set totals 450. Adding or removing a column here
            // needs a matching cell in the header row below, in MakeSupplyProductWide and
            // MakeTotalWide for Qbzd, and in MakeJsWide.
            var col1Width = "60";
            var col2Width = "80";
            var col3Width = "160";
            var col4Width = "80";
            var col5Width = "65";
            var col6Width = "65";
            var col7Width = "70";
            var col8Width = "80";
            if (ValriRa.print.model.PrintConfig.Get("print_wide_size") == "17")
            {
                col1Width = "40";
                col2Width = "60";
                col3Width = "80";
                col4Width = "60";
                col5Width = "45";
                col6Width = "45";
                col7Width = "60";
                col8Width = "60";
            }

            xaml = xaml.Replace("#{TenantName}",
                    System.Security.SecurityElement.Escape(tenantName) + "(全部账单)")
                .Replace("#{SupplierName}",
                    "货主:" + System.Security.SecurityElement.Escape(supplier.SupplierName))
                .Replace("#{StartTime}",
                    "开始时间:" +
                    supplyBalanceList[0].CreatedTime.GetValueOrDefault().ToString("yyyy-MM-dd HH:mm:ss"))
                .Replace("#{EndTime}",
                    "结束时间:" +
                    supplyBalanceList[supplyBalanceList.Count - 1].CreatedTime.GetValueOrDefault()
                        .ToString("yyyy-MM-dd HH:mm:ss"))
                .Replace("#{PrintTime}",
                    "打印时间:" +
                    common.TimeInterval.GetInstance().CurrentTime().ToString("yyyy-MM-dd HH:mm:ss"))
                .Replace("#{TableColumns}",
                    "                        <Table.Columns>\n" +
                    "                            <TableColumn Width='" + col1Width + "' />\n" +
                    "                            <TableColumn Width='" + col2Width + "' />\n" +
                    "                            <TableColumn Width='" + col3Width + "' />\n" +

                    "                            <TableColumn Width='" + col4Width + "' />\n" +
                    "                            <TableColumn Width='" + col5Width + "' />\n" +
                    "                            <TableColumn Width='" + col6Width + "' />\n" +
                    "                            <TableColumn Width='" + col7Width + "' />\n" +
                    "                            <TableColumn Width='" + col8Width + "' />\n" +
                    "                            <TableColumn Width='Auto' />\n" +
                    "                        </Table.Columns>\n")
                ;

            var thead = @"                            <TableRow FontWeight='Bold'>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>日期</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>单据类型</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>商品名称</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>货款金额</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>支出</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>代销费</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>核算货款</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>结算金额</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>应结变动</Paragraph>
                                </TableCell>
                            </TableRow>
";
            double docHeight2 = 0;
            double x;
            foreach (SupplierDz<SupplyBalanceProduct> s in supplyBalanceList)
            {
                // The two code sets are disjoint, so each entry yields at most one block and its
                // height is counted once.
                if (s.DocumentType == "DXHS" || s.DocumentType == "DXHSFJ")
                {
                    thead += MakeSupplyProductWide(s, Qbzd, out x);
                    docHeight2 += x;
                }

                if (s.DocumentType == "GSJS" || s.DocumentType == "GSXDJS" || s.DocumentType == "GSYF" ||
                    s.DocumentType == "GSTK")
                {
                    thead += MakeJsWide(s, out x);
                    docHeight2 += x;
                }
            }

            // The total row's last column shows the BalanceAfter of the final list entry, stored
            // in the caller's summary object. It must be set before MakeTotalWide on the next line
            // reads LjMoney; a null BalanceAfter stores 0.
            dzSummaryInfo.LjMoney = supplyBalanceList[supplyBalanceList.Count - 1].BalanceAfter.GetValueOrDefault();
            thead += MakeTotalWide(dzSummaryInfo, Qbzd, out x);
            docHeight2 += x;
            xaml = xaml.Replace("#{Content}",
                thead);

            xaml = PrintTemplate.MakeTenantInfoWide(xaml, 0);
            docHeight = WideBasicHeight + docHeight2;
            return xaml;
        }

        /// <summary>
        /// Wide supplier-bill statement: only DXHS and DXHSFJ entries appear, each with an extra
        /// outstanding-amount cell, then a Sqzd total row, for eight columns in all. The summary
        /// parameter comes before the supplier here, the reverse of MakeQbzdWide.
        /// </summary>
        public static String MakeSqzdWide(List<SupplierDz<SupplyBalanceProduct>> supplyBalanceList, DzSummaryInfo dzSummaryInfo, Supplier supplier, out double docHeight)
        {
            var xaml = WideTemplate;
            var tenantName = string.IsNullOrWhiteSpace(ValriRa.common.cache.TenantInfoCache.TenantInfo.TenantName) ? "未设置店铺名称" : ValriRa.common.cache.TenantInfoCache.TenantInfo.TenantName;
            // The defaults total 650 and the "17" set totals 440; the seven fixed columns plus
            // Auto give the eight cells every Sqzd row carries.
            var col1Width = "60";
            var col2Width = "80";
            var col3Width = "160";
            var col4Width = "95";
            var col5Width = "75";
            var col6Width = "85";
            var col7Width = "95";
            if (ValriRa.print.model.PrintConfig.Get("print_wide_size") == "17")
            {
                col1Width = "45";
                col2Width = "65";
                col3Width = "90";
                col4Width = "65";
                col5Width = "55";
                col6Width = "55";
                col7Width = "65";
            }

            xaml = xaml.Replace("#{TenantName}",
                    System.Security.SecurityElement.Escape(tenantName) + "(货主账单)")
                .Replace("#{SupplierName}",
                    "货主:" + System.Security.SecurityElement.Escape(supplier.SupplierName))
                .Replace("#{StartTime}",
                    "开始时间:" +
                    supplyBalanceList[0].CreatedTime.GetValueOrDefault().ToString("yyyy-MM-dd HH:mm:ss"))
                .Replace("#{EndTime}",
                    "结束时间:" +
                    supplyBalanceList[supplyBalanceList.Count - 1].CreatedTime.GetValueOrDefault()
                        .ToString("yyyy-MM-dd HH:mm:ss"))
                .Replace("#{PrintTime}",
                    "打印时间:" +
                    common.TimeInterval.GetInstance().CurrentTime().ToString("yyyy-MM-dd HH:mm:ss"))

                .Replace("#{TableColumns}",
                    "                        <Table.Columns>\n" +
                    "                            <TableColumn Width='" + col1Width + "' />\n" +
                    "                            <TableColumn Width='" + col2Width + "' />\n" +
                    "                            <TableColumn Width='" + col3Width + "' />\n" +

                    "                            <TableColumn Width='" + col4Width + "' />\n" +
                    "                            <TableColumn Width='" + col5Width + "' />\n" +
                    "                            <TableColumn Width='" + col6Width + "' />\n" +
                    "                            <TableColumn Width='" + col7Width + "' />\n" +
                    "                            <TableColumn Width='Auto' />\n" +
                    "                        </Table.Columns>\n")
                ;

            var thead = @"                            <TableRow FontWeight='Bold'>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>日期</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>单据类型</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>商品名称</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>货款金额</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>支出</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>代销费</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>核算货款</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>应结货款</Paragraph>
                                </TableCell>
                            </TableRow>
";
            double docHeight2 = 0;
            double x;
            foreach (SupplierDz<SupplyBalanceProduct> s in supplyBalanceList)
            {
                if (s.DocumentType == "DXHS" || s.DocumentType == "DXHSFJ")
                {
                    thead += MakeSupplyProductWide(s, Sqzd, out x);
                    docHeight2 += x;
                }
            }


            // The Sqzd total row adds the summary's QkMoney as its eighth cell and exactly one
            // WideRowHeight to the estimate.
            thead += MakeTotalWide(dzSummaryInfo, Sqzd, out x);
            docHeight2 += x;
            xaml = xaml.Replace("#{Content}",
                thead);

            xaml = PrintTemplate.MakeTenantInfoWide(xaml, 0);
            docHeight = WideBasicHeight + docHeight2;
            return xaml;
        }
        /// <summary>
        /// Emits one batch row plus one row per product for the wide table and reports their
        /// estimated height through rowHeight. The batch row always starts with seven cells. Qbzd
        /// adds MinusMoney and BalanceAfter cells, Sqzd adds an outstanding-amount cell, and any
        /// other djlx adds none. Product rows get the same number of cells, mostly blank, so they
        /// line up under the batch row.
        /// </summary>
        private static string MakeSupplyProductWide(SupplierDz<SupplyBalanceProduct> supplyBalance, string djlx, out double rowHeight)
        {
            // The date is printed as month and day only; the document type name gets the suffix 单.
            var date = supplyBalance.CreatedTime.GetValueOrDefault().ToString("MM-dd");
            var type = common.byenum.DocumentTypeEnum.FromCode(supplyBalance.DocumentType);
            var documentName = type.Name + "单";

            var content = "";
            // Counts wrapped lines for the height estimate. It starts at 1 for the batch row and
            // grows by one for a long car number and for each long product name.
            var row = 1;
            // Character limit beyond which a car number or product name is counted as wrapping: 9
            // at default width, 6 when print_wide_size is "17", where the third column narrows
            // from 160 or 80 down to 90 or 80 depending on the variant.
            int carLength = 9;
            if (ValriRa.print.model.PrintConfig.Get("print_wide_size") == "17")
            {
                carLength = 6;
            }
            // The third cell stacks batch code and car number with a LineBreak and carries the
            // text FontSize='#{FontSize}', a placeholder this class never replaces. Unlike the
            // narrow header, spaces in CarNo are kept.
            content +=     @"                            <TableRow>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>" + date + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>" + documentName + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center' FontSize='#{FontSize}'>" + System.Security.SecurityElement.Escape(supplyBalance.SupplyBatchCode) + @"<LineBreak/>"+ System.Security.SecurityElement.Escape(supplyBalance.CarNo)+@"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>" +
                common.utils.MathCalculateUtil.RoundAsStringWithDecimalExactly(supplyBalance.SaleRealMoney.GetValueOrDefault(), 2) +
                @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>" +
                common.utils.MathCalculateUtil.RoundAsStringWithDecimalExactly(supplyBalance.SzMoney.GetValueOrDefault(), 2) + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>" +
                common.utils.MathCalculateUtil.RoundAsStringWithDecimalExactly(supplyBalance.DxMoney.GetValueOrDefault(), 2) + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>" +
                common.utils.MathCalculateUtil.RoundAsStringWithDecimalExactly(supplyBalance.HsMoney.GetValueOrDefault(), 2) + @"</Paragraph>
                                </TableCell>
" ;
            // MinusMoney is left blank when it is 0 or null, so only nonzero amounts show;
            // BalanceAfter is always printed, with null as 0.
            if (djlx == Qbzd)
            {
                var minusMoney = string.Empty;
                if (supplyBalance.MinusMoney.GetValueOrDefault() != 0)
                {
                    minusMoney = common.utils.MathCalculateUtil.RoundAsStringWithDecimalExactly(supplyBalance.MinusMoney.GetValueOrDefault(), 2);
                }
                content += @"                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>" + minusMoney + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>" + common.utils.MathCalculateUtil.RoundAsStringWithDecimalExactly(supplyBalance.BalanceAfter.GetValueOrDefault(), 2) + @"</Paragraph>
                                </TableCell>
";
            }

            if (djlx == Sqzd)
            {
                // Only a positive QkMoney has QkPaidMoney subtracted. Example: QkMoney 800 and
                // QkPaidMoney 300 print 500; QkMoney -50 prints -50 and ignores QkPaidMoney; a
                // null QkMoney prints 0.
                var qdMoney = supplyBalance.QkMoney.GetValueOrDefault();
                if (supplyBalance.QkMoney.GetValueOrDefault() >
                    0)
                {
                    qdMoney = supplyBalance.QkMoney.GetValueOrDefault() - supplyBalance.QkPaidMoney.GetValueOrDefault();
                }
                content += @"                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>" + common.utils.MathCalculateUtil.RoundAsStringWithDecimalExactly(qdMoney, 2) + @"</Paragraph>
                                </TableCell>
";
            }
            content += @"                            </TableRow>
";
            // CarNo must not be null here, since Length is read directly; the length includes any
            // spaces.
            if (supplyBalance.CarNo.Length > carLength)
            {
                row++;
            }

            // productCnt counts single-line rows: the products plus the batch row, or 0 when there
            // are no products, in which case the batch row is charged only through the wrap
            // counter.
            var productCnt = 0;
            if (supplyBalance.ProductList != null && supplyBalance.ProductList.Count > 0)
            {
                productCnt = supplyBalance.ProductList.Count + 1;
                foreach (SupplyBalanceProduct product in supplyBalance.ProductList)
                {
                    // The product name sits in the third column and its SaleRealMoney in the
                    // fourth. The SzMoney and HsMoney columns stay empty, and DxMoney is blank
                    // when HsType is 1.
                    content += @"                            <TableRow>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>" + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>" + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>" + System.Security.SecurityElement.Escape(product.ProductName) + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>" +
                            common.utils.MathCalculateUtil.RoundAsStringWithDecimalExactly(product.SaleRealMoney.GetValueOrDefault(), 2) +
                            @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'></Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>" +
                            (supplyBalance.HsType != null && supplyBalance.HsType == 1 ? string.Empty :common.utils.MathCalculateUtil.RoundAsStringWithDecimalExactly(product.DxMoney.GetValueOrDefault(), 2)) + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'></Paragraph>
                                </TableCell>
";
                    // Padding cells give product rows as many cells as the batch row: one for
                    // Sqzd, two for Qbzd below.
                    if (djlx == Sqzd)
                    {
                        content += @"                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'></Paragraph>
                                </TableCell>
";
                    }
                    if (djlx == Qbzd)
                    {
                        content += @"                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'></Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'></Paragraph>
                                </TableCell>
";
                    }
                    content += @"                            </TableRow>
";

                    // ProductName must not be null, since Length is read directly; each name over
                    // the limit adds one wrap line.
                    if (product.ProductName.Length > carLength)
                    {
                        row++;
                    }
                }
            }

            // Example at default width: two products, a 10-character CarNo and one 12-character
            // product name give row = 3 and productCnt = 3, so rowHeight = 3 × 24.11 + 3 × 17.1 =
            // 123.63. With no products and a short car number the result is 1 × 17.1 = 17.1.
            rowHeight = productCnt * WideRowHeight + row * WideRowWrapHeight;

            return content;
        }

        /// <summary>
        /// Builds the rows for one GSJS, GSXDJS, GSYF or GSTK entry in the nine-column Qbzd table:
        /// an optional 抹零 row and a ZFFS row. Each row shows its amount in the eighth column and a
        /// running balance in the ninth, which starts at BalanceBefore and has each row's amount
        /// subtracted in order. Example: BalanceBefore 500, MlMoney 0.5 and PayMoney 300 give
        /// 499.5, then 199.5, and a height of 2 × 24.11 = 48.22.
        /// </summary>
        private static string MakeJsWide(SupplierDz<SupplyBalanceProduct> supplyBalance, out double height)
        {
            var date = supplyBalance.CreatedTime.GetValueOrDefault().ToString("MM-dd");
            var type = common.byenum.DocumentTypeEnum.FromCode(supplyBalance.DocumentType);
            var documentName = type.Name + "单";
            int row = 1;
            // GSXDJS gets the fixed label 结算单 instead of its enum name, in line with the narrow
            // layout's 结算.
            if (supplyBalance.DocumentType == "GSXDJS")
            {
                documentName = "结算单";
            }
            List<ValriRa.print.model.WideItem> list = new List<print.model.WideItem>();
            decimal dzOld = supplyBalance.BalanceBefore.GetValueOrDefault();

            // The 抹零 row is built first so its amount is subtracted before PayMoney. It is skipped
            // when MlMoney is zero or null, leaving one row and a height of 24.11.
            if (supplyBalance.MlMoney.GetValueOrDefault() != 0)
            {
                ValriRa.print.model.WideItem item2 = new print.model.WideItem()
                {
                    CreatedTime = date,
                    DocumentType = documentName,
                    ProductName = "抹零",
                    JsMoney = common.utils.MathCalculateUtil.RoundAsStringWithDecimalExactly(supplyBalance.MlMoney.GetValueOrDefault(), 2),

                };
                dzOld = dzOld - supplyBalance.MlMoney.GetValueOrDefault();
                item2.Lj = common.utils.MathCalculateUtil.RoundAsStringWithDecimalExactly(dzOld, 2);
                list.Add(item2);
                row++;
            }
            ValriRa.print.model.WideItem item1 = new print.model.WideItem()
            {
                CreatedTime = date,
                DocumentType = documentName,
                ProductName = supplyBalance.ZFFS,
                JsMoney = common.utils.MathCalculateUtil.RoundAsStringWithDecimalExactly(supplyBalance.PayMoney.GetValueOrDefault(), 2),

            };
            // The ZFFS row is always added; its balance continues from the value left by the 抹零
            // row, or from BalanceBefore when there was none.
            dzOld = dzOld - supplyBalance.PayMoney.GetValueOrDefault();
            item1.Lj = common.utils.MathCalculateUtil.RoundAsStringWithDecimalExactly(dzOld, 2);
            list.Add(item1);
            int i = 1;
            var str = "";
            // Each item becomes nine cells: date, type, ZFFS or 抹零 text, four blanks under the
            // money columns, the amount and the running balance.
            foreach (ValriRa.print.model.WideItem item in list)
            {
                str += @"                            <TableRow>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>" + item.CreatedTime + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>" + item.DocumentType + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>" + item.ProductName + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'></Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'></Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'></Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'></Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>" + item.JsMoney + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>" + item.Lj + @"</Paragraph>
                                </TableCell>
";

                str += @"                            </TableRow>
";

                i++;
            }

            // Height assumes every row fits on one line; unlike MakeSupplyProductWide, no wrap
            // allowance is added.
            height = row  * WideRowHeight;

            return str;
        }

        /// <summary>
        /// Total row from the summary: SaleMoney, SzMoney, DxMoney and HsMoney fill columns four to
        /// seven. Sqzd then adds QkMoney, Qbzd adds a blank cell and LjMoney, and any other djlx
        /// stops at seven cells. djlx must not be null because Equals is called on it.
        /// </summary>
        private static string MakeTotalWide(DzSummaryInfo dzSummaryInfo, string djlx, out double height)
        {
            var row = 0;
            var content = @"                            <TableRow>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'></Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>合计</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'></Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>" +
                          common.utils.MathCalculateUtil.RoundAsStringWithDecimalExactly(dzSummaryInfo.SaleMoney, 2) + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>" +
                          common.utils.MathCalculateUtil.RoundAsStringWithDecimalExactly(dzSummaryInfo.SzMoney, 2) + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>" +
                          common.utils.MathCalculateUtil.RoundAsStringWithDecimalExactly(dzSummaryInfo.DxMoney, 2) + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>" +
                          common.utils.MathCalculateUtil.RoundAsStringWithDecimalExactly(dzSummaryInfo.HsMoney, 2) + @"</Paragraph>
                                </TableCell>
";
            if (djlx.Equals(Sqzd))
            {
                content += @"                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>" +
                           common.utils.MathCalculateUtil.RoundAsStringWithDecimalExactly(dzSummaryInfo.QkMoney, 2) + @"</Paragraph>
                                </TableCell>
";
            }
            if (djlx.Equals(Qbzd))
            {
                content += @"                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'></Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>" +
                           common.utils.MathCalculateUtil.RoundAsStringWithDecimalExactly(dzSummaryInfo.LjMoney, 2) + @"</Paragraph>
                                </TableCell>
";
            }
            content += @"                            </TableRow>
";

            // The row counter always ends at 1, so the height is one WideRowHeight, 24.11 at the
            // default value.
            row++;
            height = row * WideRowHeight;
            return content;
        }
    }
}
