/*
 * Builds WPF FlowDocument XAML text for printing supplier statements in three forms: a settlement
 * with its receipt documents, a full statement and an outstanding-credit statement. Each form has
 * a narrow receipt layout and a wide tabular layout. Every public builder copies a template
 * string, fills the title and header placeholders by string replacement, and renders one block of
 * rows per statement entry through the private row builders. It then appends a summary,
 * substitutes everything for #{Content} and hands the text to PrintTemplate for tenant details.
 * The SQZD, QBZD and JSJH mode strings decide which optional columns, headers and totals the
 * shared builders emit. The wide builders also return, through an out parameter, a height summed
 * from the base and per-row height fields.
 */
using System.Collections.Generic;
using System.Security;
using ValriRa.common.byenum;
using ValriRa.common.cache;
using ValriRa.common.model;
using ValriRa.common.utils;
using ValriRa.print.model;
using ValriRa.product.model;
using ValriRa.supplier.model;
using ValriRa.supply.model;
using ValriRa.tenant.model;
using ValriRa.common;

namespace ValriRa.print.utils
{
    /// <summary>
    /// 工商打印工具类
    /// </summary>
    public static class PrintUtilsGsDz
    {
        /// <summary>
        /// Mode codes passed down as djlx. The builders compare them by value with == or Equals, so
        /// the three strings must stay distinct.
        /// </summary>
        private const string Sqzd = "SQZD";
        private const string Qbzd = "QBZD";
        private const string Jsjh = "JSJH";


        /// <summary>
        /// Narrow layout: a single-column table whose one cell receives the title, the header and
        /// the content, in that order. The styles zero every margin, padding and cell spacing, so
        /// the printed width follows #{ColumnWidth} alone. #{FontSize}, #{ColumnWidth},
        /// #{FontSizeTitle} and the #{Cw1}–#{Cw4} placeholders that MakeProductList inserts are not
        /// replaced anywhere in this class. The field is only read here, and string.Replace returns
        /// new strings, so the shared text is unchanged between prints.
        /// </summary>
        private static string Template = @"<FlowDocument xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'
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
        /// 生成结算上架单打印信息
        /// </summary>
        /// <param name="supplierDzList">打印对象集合</param>
        /// <param name="dzSummaryInfo">合计</param>
        /// <param name="supply">结算单</param>
        /// <returns></returns>
        public static string MakeJsjh(List<SupplierDz<Product>> supplierDzList, DzSummaryInfo dzSummaryInfo, SupplierPay supply)
        {
            // Works on a local reference. Each Replace below produces a new string and leaves the
            // shared Template field as it was.
            var template = Template;

            // A null, empty or whitespace-only tenant name falls back to a fixed title, so the
            // heading is never blank. The next statement runs the name through
            // SecurityElement.Escape, which turns &, <, >, quotes and apostrophes into entities,
            // so a name containing them cannot break the XAML. The #{FontSizeTitle} it inserts is
            // left for later replacement.
            var tenantName = string.IsNullOrWhiteSpace(TenantInfoCache.TenantInfo.TenantName)
                ? "未设置店铺名称"
                : TenantInfoCache.TenantInfo.TenantName;

            // ReSharper disable once UseStringInterpolation
            template = template.Replace("#{TenantName}",
                "<Paragraph TextAlignment='Center' FontSize='#{FontSizeTitle}'>" + SecurityElement.Escape(tenantName) +
                "(结算-上架单明细)</Paragraph>");

            // The header carries the settlement's RecordedTime, pay code and supplier name, with
            // both texts escaped. A null RecordedTime prints as 0001-01-01 00:00:00, because
            // GetValueOrDefault yields DateTime.MinValue.
            var content = $@"<Paragraph Margin='0 5 0 0' TextAlignment='Left'>时间:{
                    supply.RecordedTime.GetValueOrDefault().ToString("yyyy-MM-dd HH:mm:ss")
                }<LineBreak/>结算单号:{
                    SecurityElement.Escape(supply.PayCode)
                }<LineBreak/>供商:{
                    SecurityElement.Escape(supply.SupplierName)
                }</Paragraph>";
            // #{Header} appears once in Template, so this fills exactly the slot between the title
            // and the content.
            template = template.Replace("#{Header}", content);

            // An empty mode string means each JH or JT block header shows the document's RealMoney
            // and gets no subtotal row. Settlement-type entries in the list are still rendered
            // here as payment rows.
            var pList = MakeProductList(supplierDzList, string.Empty);

            // This summary carries only the document count, with no piece count, weight or money.
            // That is why MakeSubtotal is not used and the paragraph is built by hand.
            pList +=
                "<Paragraph BorderBrush='#666' BorderThickness='0 1 0 0' Margin='0 5 0 0' Padding='0 5 0 0' TextAlignment='Left'>";

            // Count is appended through default string conversion, with no rounding or formatting.
            pList = pList + "单数:" + dzSummaryInfo.Count;

            // Closes the only paragraph opened above, which keeps the XAML well formed before it
            // goes into #{Content}.
            pList += "</Paragraph>";

            // 添加租户信息
            template = template.Replace("#{Content}", pList);
            // Jsjh holds "JSJH", so the comparison is false and MakeTenantInfo receives false. The
            // outstanding-credit builder passes the same value directly.
            template = PrintTemplate.MakeTenantInfo(template, Jsjh == "SQZD");
            return template;
        }

        /// <summary>
        /// 生成全部账单
        /// </summary>
        /// <param name="supplierDzList">打印对象集合</param>
        /// <param name="supplier">供商对象</param>
        /// <param name="dzSummaryInfo">合计</param>
        /// <returns></returns>
        public static string MakeQbzd(List<SupplierDz<Product>> supplierDzList, Supplier supplier,
            DzSummaryInfo dzSummaryInfo)
        {
            // Same copy-and-replace pattern as the settlement builder: the shared Template field
            // is never changed.
            var template = Template;

            // Blank tenant names fall back to the fixed title, and the name is escaped before it
            // goes into the XAML.
            var tenantName = string.IsNullOrWhiteSpace(TenantInfoCache.TenantInfo.TenantName)
                ? "未设置店铺名称"
                : TenantInfoCache.TenantInfo.TenantName;

            // ReSharper disable once UseStringInterpolation
            template = template.Replace("#{TenantName}",
                "<Paragraph TextAlignment='Center' FontSize='#{FontSizeTitle}'>" + SecurityElement.Escape(tenantName) + "(全部账单)</Paragraph>");

            // Start and end times are the CreatedTime of the first and last entries. The list must
            // therefore be non-empty, since indexing [0] on an empty list throws
            // ArgumentOutOfRangeException. Nothing here sorts the list, so the caller's order
            // decides which times print.
            var content =
                $@"<Paragraph Margin='0 5 0 0' TextAlignment='Left'>供商:{SecurityElement.Escape(supplier.SupplierName)
                    }<LineBreak/>开始时间:{
                        supplierDzList[0].CreatedTime.GetValueOrDefault().ToString("yyyy-MM-dd HH:mm:ss")
                    }<LineBreak/>结束时间:{
                        supplierDzList[supplierDzList.Count - 1].CreatedTime.GetValueOrDefault().ToString("yyyy-MM-dd HH:mm:ss")
                    }</Paragraph>";
            // Replaces the header slot; the product list goes in later through MakeSubtotal.
            template = template.Replace("#{Header}", content);

            // An empty mode string gives each JH or JT block the RealMoney header and no subtotal
            // row, the same as the settlement builder.
            var pList = MakeProductList(supplierDzList, string.Empty);

            // MakeSubtotal both appends the summary and performs the #{Content} replacement, so no
            // separate Replace follows. The template must still hold #{Content} at this point.
            template = MakeSubtotal(pList, template, dzSummaryInfo, Qbzd);

            // 添加租户信息
            template = PrintTemplate.MakeTenantInfo(template, Qbzd == "SQZD");
            return template;
        }

        /// <summary>
        /// 生成赊欠账单
        /// </summary>
        /// <param name="supplierDzList">打印对象集合</param>
        /// <param name="supplier">供商对象</param>
        /// <param name="dzSummaryInfo">合计</param>
        /// <returns></returns>
        public static string MakeSqzd(List<SupplierDz<Product>> supplierDzList, Supplier supplier,
            DzSummaryInfo dzSummaryInfo)
        {
            // Copies the shared template reference; all later edits create new strings.
            var template = Template;

            // Falls back to the fixed title when the tenant name is blank.
            var tenantName = string.IsNullOrWhiteSpace(TenantInfoCache.TenantInfo.TenantName)
                ? "未设置店铺名称"
                : TenantInfoCache.TenantInfo.TenantName;

            // ReSharper disable once UseStringInterpolation
            template = template.Replace("#{TenantName}",
                "<Paragraph TextAlignment='Center' FontSize='#{FontSizeTitle}'>" + SecurityElement.Escape(tenantName) +
                "(赊欠账单)</Paragraph>");
            
            // Same first-and-last-entry time span as the full statement, so an empty list throws
            // here too. A print time from TimeInterval's CurrentTime is added as a fourth line.
            var content =
                $@"<Paragraph Margin='0 5 0 0' TextAlignment='Left'>供商:{SecurityElement.Escape(supplier.SupplierName)
                    }<LineBreak/>开始时间:{
                        supplierDzList[0].CreatedTime.GetValueOrDefault().ToString("yyyy-MM-dd HH:mm:ss")
                    }<LineBreak/>结束时间:{
                        supplierDzList[supplierDzList.Count - 1].CreatedTime.GetValueOrDefault().ToString("yyyy-MM-dd HH:mm:ss")
                    }<LineBreak/>打印时间:{
                    TimeInterval.GetInstance().CurrentTime().ToString("yyyy-MM-dd HH:mm:ss")
                    }</Paragraph>";
            // Fills the header slot before the content is produced.
            template = template.Replace("#{Header}", content);

            // Sqzd mode makes every JH and JT block header show the outstanding amount instead of
            // RealMoney. It also closes each block with a 小计 row.
            var pList = MakeProductList(supplierDzList, Sqzd);

            // In Sqzd mode the summary splits into a count paragraph and an outstanding-amount
            // paragraph. The method replaces #{Content} itself, and MakeTenantInfo then receives a
            // literal false.
            template = MakeSubtotal(pList, template, dzSummaryInfo, Sqzd);

            // 添加租户信息
            template = PrintTemplate.MakeTenantInfo(template, false);
            return template;
        }

        /// <summary>
        /// Renders statement entries into narrow XAML blocks, concatenated in list order. JH and JT
        /// entries get a two-column header table (type name, MM-dd date, amount) followed by a
        /// four-column body of product rows. GSJS, GSXDJS, GSYF and GSTK entries get a header with
        /// the payment total and body rows for the write-off and the payment method. Any other type
        /// adds an empty four-column table. djlx must not be null, because Equals is called on it.
        /// </summary>
        private static string MakeProductList(List<SupplierDz<Product>> supplierDzList, string djlx)
        {
            // Accumulates all blocks; an empty list yields an empty string.
            var template = string.Empty;
            foreach (var dz in supplierDzList)
            {
                // pstr collects body rows and hstr the header table for the current entry. Both
                // start empty for each entry, so blocks never share rows.
                var pstr = string.Empty;
                var hstr = string.Empty;
                // The entry's code string is mapped to its enum instance, and the branches below
                // compare against that instance.
                var documentTypeEnum = DocumentTypeEnum.FromCode(dz.DocumentType);
                if (documentTypeEnum==DocumentTypeEnum.JH || documentTypeEnum==DocumentTypeEnum.JT)
                {
                    // pstr is still empty here, so the header's row list starts fresh. The return
                    // value is a complete table, not a row fragment.
                    hstr = MakeProductHeader(pstr, documentTypeEnum, dz, djlx);
                    // ProductList is enumerated without a null check on this path, so JH and JT
                    // entries must carry a list, even an empty one.
                    foreach (var pl in dz.ProductList)
                    {
                        pstr += MakeProduct(pl);
                    }
                    // Only in Sqzd mode does a 小计 row with RealMoney close the product rows.
                    if (djlx.Equals(Sqzd)) pstr = MakeProductFooter(pstr, dz);
                }
                else if (documentTypeEnum == DocumentTypeEnum.GSJS ||
                         documentTypeEnum == DocumentTypeEnum.GSXDJS ||
                         documentTypeEnum == DocumentTypeEnum.GSYF ||
                         documentTypeEnum == DocumentTypeEnum.GSTK)
                {
                    // The header amount is PayMoney plus MlMoney. Paying 95 with a write-off of 5
                    // gives 100 as the entry total, with the 5 and the 95 listed as separate rows
                    // below. Null amounts count as zero.
                    var t1 = MathCalculateUtil.RoundAsStringWithDecimalExactly(dz.PayMoney.GetValueOrDefault() + dz.MlMoney.GetValueOrDefault(), 2);
                    // GSXDJS prints under the plain label 结算; the other settlement types use their
                    // enum Name.
                    var name = documentTypeEnum==DocumentTypeEnum.GSXDJS?"结算":documentTypeEnum.Name;
                    // hstr is empty at this point, so it becomes just this header table, placed
                    // above the body table added after the branch.
                    hstr = hstr + "<Table BorderBrush='#666' BorderThickness='0 1 0 0' Margin='0 5 0 0'>" +
                        @"
        <Table.Columns>
            <TableColumn/>
            <TableColumn/>
        </Table.Columns>
        <TableRowGroup>
<TableRow>
                                <TableCell ColumnSpan='3'>
                                    <Paragraph TextAlignment='Left' Margin='0 5 0 0' >"+ name+" "+dz.CreatedTime.GetValueOrDefault().ToString("MM-dd")+@"</Paragraph>
                                </TableCell>
                                <TableCell ColumnSpan='1'>
                                    <Paragraph TextAlignment='Right' Margin='0 5 0 0' >"+ t1 + @"</Paragraph>
                                </TableCell>
                            </TableRow>
        </TableRowGroup>
    </Table>";
                    // The write-off row appears only when MlMoney is nonzero, and a null MlMoney
                    // counts as zero.
                    if (dz.MlMoney.GetValueOrDefault() != decimal.Zero)
                    {
                        pstr = pstr + @"<TableRow>
                                <TableCell>
                                    <Paragraph TextAlignment='Left'>抹零</Paragraph>
                                </TableCell>
                                <TableCell ColumnSpan='3'>
                                    <Paragraph TextAlignment='Right'>" +
                                MathCalculateUtil.RoundAsStringWithDecimalExactly(dz.MlMoney.GetValueOrDefault(), 2) + @"</Paragraph>
                                </TableCell>
                            </TableRow>
";
                    }
                    // The payment row is always added. It is labelled with the entry's ZFFS text
                    // and shows PayMoney.
                    pstr = pstr + @"<TableRow>
                                <TableCell>
                                    <Paragraph TextAlignment='Left'>" + dz.ZFFS + @"</Paragraph>
                                </TableCell>
                                <TableCell ColumnSpan='3'>
                                    <Paragraph TextAlignment='Right'>" + MathCalculateUtil.RoundAsStringWithDecimalExactly(dz.PayMoney.GetValueOrDefault(), 2) + @"</Paragraph>
                                </TableCell>
                            </TableRow>
";
                }
                // Each entry, including types matched by neither branch, is wrapped in a
                // four-column table whose widths are the #{Cw1}–#{Cw4} placeholders. Rows from
                // MakeProduct carry exactly four cells to match.
                template = template + hstr + "<Table BorderBrush='#666' >" +
                    @"
        <Table.Columns>
            <TableColumn Width='#{Cw1}' />
            <TableColumn Width='#{Cw2}' />
            <TableColumn Width='#{Cw3}' />
            <TableColumn Width='#{Cw4}' />
        </Table.Columns>
        <TableRowGroup>
" + pstr + @"        </TableRowGroup>
    </Table>";
            }
            // Returns the concatenated blocks. The caller decides where they go and which summary
            // follows.
            return template;
        }

        /// <summary>
        /// Builds a standalone two-column table with one row: document type name and MM-dd date on
        /// the left, an amount on the right. The row is appended to p1, which every caller passes
        /// empty.
        /// </summary>
        private static string MakeProductHeader(string p1, DocumentTypeEnum documentTypeEnum,
            SupplierDz<Product> supply, string djlx)
        {
            // RealMoney is the default amount and is what the full and settlement statements
            // print.
            var t1 = MathCalculateUtil.RoundAsStringWithDecimalExactly(supply.RealMoney.GetValueOrDefault(), 2);
            if (djlx.Equals(Sqzd))
            {
                // In Sqzd mode the amount becomes 赊欠 followed by QkMoney minus QkPaidMoney. For
                // example, 300 owed with 120 already paid gives 180 after the prefix.
                t1 = "赊欠" + MathCalculateUtil.RoundAsStringWithDecimalExactly(supply.QkMoney.GetValueOrDefault()-supply.QkPaidMoney.GetValueOrDefault(), 2);
            }
            p1 = p1 +
                    @"<TableRow>
                                <TableCell>
                                    <Paragraph TextAlignment='Left' Margin='0 5 0 0' >" + documentTypeEnum.Name + " " +
                    supply.CreatedTime.GetValueOrDefault().ToString("MM-dd") + @"</Paragraph>
                                </TableCell>
                                <TableCell>
                                    <Paragraph TextAlignment='Right' Margin='0 5 0 0' >" + t1 + @"</Paragraph>
                                </TableCell>
                            </TableRow>
";
            // Wraps the row in a table with a top border and a 5-unit top margin, which separates
            // consecutive entries on the receipt.
            return "<Table BorderBrush='#666' BorderThickness='0 1 0 0' Margin='0 5 0 0'>" +
                   @"
        <Table.Columns>
            <TableColumn/>
            <TableColumn/>
        </Table.Columns>
        <TableRowGroup>
" + p1 + @"        </TableRowGroup>
    </Table>";
        }

        /// <summary>
        /// Appends one row spanning all four body columns, holding 小计 and the entry's RealMoney.
        /// Only the Sqzd path calls it, after the product rows.
        /// </summary>
        private static string MakeProductFooter(string p1, SupplierDz<Product> supply)
        {
            p1 = p1 + @"<TableRow>
                                <TableCell ColumnSpan='4'>
                                    <Paragraph TextAlignment='Right' Margin='0 5 0 0' >小计:" +
                    MathCalculateUtil.RoundAsStringWithDecimalExactly(supply.RealMoney.GetValueOrDefault(), 2) +
                    @"</Paragraph>
                                </TableCell>
                            </TableRow>
";
            // Returns the extended row list, which the caller keeps as its body rows.
            return p1;
        }

        /// <summary>
        /// Appends the statement summary to the rendered product list p and substitutes the result
        /// for #{Content} in template. The djlx mode decides whether money or outstanding credit is
        /// totalled.
        /// </summary>
        private static string MakeSubtotal(string p, string template, DzSummaryInfo dzSummaryInfo, string djlx)
        {
            // Opens a paragraph with a top border, visually closing the entry blocks above it.
            p = p +
                "<Paragraph BorderBrush='#666' BorderThickness='0 1 0 0' Margin='0 5 0 0' Padding='0 5 0 0' TextAlignment='Left'>";

            // The count and the preformatted piece-count and weight strings are inserted as given,
            // so null strings simply print nothing.
            p = p + "单数:" + dzSummaryInfo.Count + "<LineBreak/>件数:" + dzSummaryInfo.ProductCountAsString +
                "  重量:" + dzSummaryInfo.ProductWeightAsString;

            // Sqzd closes the count paragraph and opens a second bordered paragraph just for the
            // outstanding total, which prints it under its own rule line.
            if (djlx == Sqzd)
            {
                p += "</Paragraph>";

                p += "<Paragraph " +
                     @"BorderBrush='#666' BorderThickness='0 1 0 0' Margin='0 5 0 0' Padding='0 5 0 0' TextAlignment='Left'>";
                // Shows the summary's QkMoney, not a sum recomputed from the blocks above.
                p = p + "赊欠金额:" + MathCalculateUtil.RoundAsStringWithDecimalExactly(dzSummaryInfo.QkMoney, 2);
            }
            else
            {
                // Other modes keep the product money on a new line of the same paragraph.
                p = p + "<LineBreak/>金额:" + MathCalculateUtil.RoundAsStringWithDecimalExactly(dzSummaryInfo.ProductMoney, 2);
            }
            // This closing tag ends whichever paragraph is open, the second one in Sqzd mode, so
            // the tags stay balanced in both branches.
            p +=
                "</Paragraph>";
            // #{Content} appears once in the template, so this single replacement places the whole
            // body.
            template = template.Replace("#{Content}", p);
            return template;
        }

        /// <summary>
        /// Formats one product as a four-cell row: escaped name, quantity text, price and real
        /// money.
        /// </summary>
        private static string MakeProduct(Product product)
        {
            // cw builds the quantity cell. A nonzero count goes first. A nonzero weight is then
            // joined with a slash and no unit, so 3 and 12.5 give 3/12.5. When the count is zero,
            // the weight prints alone with the tenant's weight unit. With zero weight the piece
            // marker 件 is appended instead: 3 gives 3件, and zero for both gives just 件.
            var cw = string.Empty;
            // 数量
            if (product.SupplyCount.GetValueOrDefault() != decimal.Zero) cw = cw + MathCalculateUtil.ToString(product.SupplyCount.GetValueOrDefault(), "0.####");
            // 重量
            if (product.SupplyWeight.GetValueOrDefault() != decimal.Zero)
            {
                // cw can only be non-empty if the count step wrote to it, so this test stands for
                // a nonzero count.
                if (!string.IsNullOrWhiteSpace(cw))
                {
                    cw = cw + "/" + MathCalculateUtil.ToString(product.SupplyWeight.GetValueOrDefault(), "0.####");
                }
                else
                {
                    // The weight unit is added only when weight is the sole quantity. A
                    // count-and-weight pair stays unitless to save width.
                    cw = cw + MathCalculateUtil.ToString(product.SupplyWeight.GetValueOrDefault(), "0.####") +
                        TenantConfig.GetProductWeightUnit();
                }
            }
            else
            {
                // Reached whenever weight is zero or null, whether or not a count was written.
                cw = cw + "件";
            }

            // Price and money are null-safe through GetValueOrDefault and are passed to
            // RoundAsStringWithDecimalExactly with 2 decimals.
            var t2 = MathCalculateUtil.RoundAsStringWithDecimalExactly(product.SupplyPrice.GetValueOrDefault(), 2);
            var t3 = MathCalculateUtil.RoundAsStringWithDecimalExactly(product.SupplyRealMoney.GetValueOrDefault(), 2);
            
                       // Only the product name is escaped. The other cells are built from numbers
                       // plus the fixed marker and the configured unit.
                       var pstr = @"<TableRow>
                                <TableCell>
                                    <Paragraph TextAlignment='Left'>" + SecurityElement.Escape(product.ProductName) + @"</Paragraph>
                                </TableCell>
                                <TableCell>
                                    <Paragraph TextAlignment='Right'>" + (cw) + @"</Paragraph>
                                </TableCell>
                                <TableCell >
                                    <Paragraph TextAlignment='Right'>" + t2 + @"</Paragraph>
                                </TableCell>
                                <TableCell >
                                    <Paragraph TextAlignment='Right'>" + t3 + @"</Paragraph>
                                </TableCell>
                            </TableRow>
";
                       // Returns a row fragment meant to sit inside the four-column table built by
                       // MakeProductList.
                       return pstr;
        }

        /// <summary>
        /// Used by the wide builders so that zero counts and weights print as empty cells rather
        /// than 0. With the flag false, a zero goes through the 0.#### pattern like any other
        /// value.
        /// </summary>
        private static string DecimalToString(decimal d, bool returnNullIf0)
        {
            if (returnNullIf0)
            {
                // Compares exactly with zero, so a tiny nonzero value is still formatted.
                if (d == 0M) return "";
            }
            return MathCalculateUtil.ToString(d, "0.####");
        }

        /// <summary>
        /// 生成结算上架单打印信息
        /// </summary>
        /// <param name="supplierDzList">打印对象集合</param>
        /// <param name="dzSummaryInfo">合计</param>
        /// <param name="docHeight">打印区域尺寸</param>
        /// <returns></returns>
        public static string MakeJsjhWide(List<SupplierDz<Product>> supplierDzList, DzSummaryInfo dzSummaryInfo, SupplierPay supplyPay, out double docHeight)
        {
            // Copies the wide template reference; the shared field stays unchanged by the Replace
            // calls.
            var template = WideTemplate;
            // A blank tenant name falls back to the fixed title, and it is escaped when inserted
            // below.
            var tenantName = string.IsNullOrWhiteSpace(TenantInfoCache.TenantInfo.TenantName)
              ? "未设置店铺名称"
              : TenantInfoCache.TenantInfo.TenantName;

            // Widths for the six fixed columns; a seventh Auto column takes the rest. Seven
            // columns match the seven header cells and the seven cells each Jsjh-mode row and the
            // count row provide.
            string col1Width = "70";
            string col2Width = "80";
            string col3Width = "160";
            string col4Width = "100";
            string col5Width = "110";
            string col6Width = "110";
            // When print_wide_size is "17", every fixed column is narrowed. Any other value keeps
            // the defaults.
            if (PrintConfig.Get("print_wide_size") == "17")
            {
                //17厘米的小票尺寸小了10mm左右，用这样的具体数值来调整
                col1Width = "45";
                col2Width = "65";
                col3Width = "90";
                col4Width = "70";
                col5Width = "75";
                col6Width = "75";
            }

            // #{SupplierName} holds the pay code and the supplier joined by three spaces, which
            // survive because the template's paragraph uses xml:space='preserve'. Start and end
            // times come from the first and last entries, so the list must be non-empty. Font-size
            // and header-width placeholders are not filled here.
            template = template.Replace("#{TenantName}", SecurityElement.Escape(tenantName) + "(结算-上架单明细)")
                .Replace("#{SupplierName}", "结算编号:" + SecurityElement.Escape(supplyPay.PayCode) + "   供商:" + SecurityElement.Escape(supplyPay.SupplierName))
                .Replace("#{StartTime}",
                    "开始时间:" + supplierDzList[0].CreatedTime.GetValueOrDefault().ToString("yyyy-MM-dd HH:mm:ss"))
                .Replace("#{EndTime}",
                    "结束时间:" + supplierDzList[supplierDzList.Count - 1].CreatedTime.GetValueOrDefault().ToString("yyyy-MM-dd HH:mm:ss"))
                .Replace("#{PrintTime}", "打印时间:" + TimeInterval.GetInstance().CurrentTime().ToString("yyyy-MM-dd HH:mm:ss"))

                .Replace("#{TableColumns}", @"                        <Table.Columns>
                            <TableColumn Width='" + col1Width + @"' />
                            <TableColumn Width='" + col2Width + @"' />
                            <TableColumn Width='" + col3Width + @"' />
                            <TableColumn Width='" + col4Width + @"' />
                            <TableColumn Width='" + col5Width + @"' />
                            <TableColumn Width='" + col6Width + @"' />
                            <TableColumn Width='Auto' />
                        </Table.Columns>
")

                ;




            // Bold header row. It adds nothing to totalHeight, which counts only body rows and the
            // count row. BorderedCell draws right and bottom edges while the table style draws top
            // and left, so adjacent cells share single lines.
            var pListMain =
              @"                            <TableRow FontWeight='Bold'>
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
                                    <Paragraph TextAlignment='Center'>件数</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>重量</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>单价</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>金额</Paragraph>
                                </TableCell>
                            </TableRow>
";
            // totalHeight sums the heights each row builder reports; sonHeight receives each
            // builder's out value.
            double totalHeight = 0;
            double sonHeight = 0;
            // Only JH and JT entries are printed, matched on the raw DocumentType code.
            // Settlement-type entries are skipped in this layout, but the count row still shows
            // dzSummaryInfo.Count as the caller supplied it.
            foreach (var dz in supplierDzList)
            {
                if (dz.DocumentType == "JH")
                {
                    // Jsjh mode adds neither the outstanding column nor the balance columns, so
                    // each row has seven cells.
                    pListMain += MakeSupplyProductWide(dz, Jsjh, out sonHeight);
                    totalHeight += sonHeight;
                }
                else if (dz.DocumentType == "JT")
                {
                    pListMain += MakeSupplyProductWide(dz, Jsjh, out sonHeight);
                    totalHeight += sonHeight;
                }
            }

            // The count row spans all seven columns and is the only summary in this layout.
            pListMain = pListMain + @"                            <TableRow>
                                <TableCell Style='{StaticResource BorderedCell}' ColumnSpan='7'>
                                    <Paragraph TextAlignment='Left'>  单数:"+ dzSummaryInfo.Count + @"</Paragraph>
                                </TableCell>
                            </TableRow>
";
            // Accounts for the count row, which has no builder of its own.
            totalHeight += WideRowHeight;

            // #{Content} sits inside the bordered row group of WideTemplate.
            template = template.Replace("#{Content}", pListMain);

            // 添加租户信息
            template = PrintTemplate.MakeTenantInfoWide(template, 0d);

            // Example: two entries with three and two products add 5 × 24.11 = 120.55, and the
            // count row adds 24.11. docHeight is then 110 + 144.66 = 254.66.
            docHeight = WideBasicHeight + totalHeight;
            return template;
        }

        /// <summary>
        /// 生成全部账单
        /// </summary>
        /// <param name="supplierDzList">打印对象集合</param>
        /// <param name="supplier">供商对象</param>
        /// <param name="dzSummaryInfo">合计</param>
        /// <param name="docHeight"> </param>
        /// <returns></returns>
        public static string MakeQbzdWide(List<SupplierDz<Product>> supplierDzList, Supplier supplier, DzSummaryInfo dzSummaryInfo, out double docHeight)
        {
            // Copies the wide template reference before the replacements.
            var template = WideTemplate;
            var tenantName = string.IsNullOrWhiteSpace(TenantInfoCache.TenantInfo.TenantName)
              ? "未设置店铺名称"
              : TenantInfoCache.TenantInfo.TenantName;

            // Eight fixed widths plus Auto give nine columns. They match the nine header cells,
            // the nine cells of Qbzd-mode product rows, the MakeJsWide rows and the Qbzd total
            // row.
            string col1Width = "60";
            string col2Width = "90";
            string col3Width = "110";
            string col4Width = "65";
            string col5Width = "75";
            string col6Width = "75";
            string col7Width = "85";
            string col8Width = "85";
            // The 17 size narrows every fixed column; other values keep the defaults.
            if (PrintConfig.Get("print_wide_size") == "17")
            {
                //17厘米的小票尺寸小了10mm左右，用这样的具体数值来调整
                col1Width = "50";
                col2Width = "60";
                col3Width = "90";
                col4Width = "45";
                col5Width = "50";
                col6Width = "45";
                col7Width = "55";
                col8Width = "55";
            }

            // Same header replacements as the other wide builders, without a pay code, and the
            // list must be non-empty.
            template = template.Replace("#{TenantName}", SecurityElement.Escape(tenantName) + "(全部账单)")
                .Replace("#{SupplierName}", "供商:" + SecurityElement.Escape(supplier.SupplierName))
                .Replace("#{StartTime}",
                    "开始时间:" + supplierDzList[0].CreatedTime.GetValueOrDefault().ToString("yyyy-MM-dd HH:mm:ss"))
                .Replace("#{EndTime}",
                    "结束时间:" + supplierDzList[supplierDzList.Count - 1].CreatedTime.GetValueOrDefault().ToString("yyyy-MM-dd HH:mm:ss"))
                .Replace("#{PrintTime}", "打印时间:" + TimeInterval.GetInstance().CurrentTime().ToString("yyyy-MM-dd HH:mm:ss"))
                .Replace("#{TableColumns}", @"                        <Table.Columns>
                            <TableColumn Width='" + col1Width + @"' />
                            <TableColumn Width='" + col2Width + @"' />
                            <TableColumn Width='" + col3Width + @"' />
                            <TableColumn Width='" + col4Width + @"' />
                            <TableColumn Width='" + col5Width + @"' />
                            <TableColumn Width='" + col6Width + @"' />
                            <TableColumn Width='" + col7Width + @"' />
                            <TableColumn Width='" + col8Width + @"' />
                            <TableColumn Width='Auto' />
                        </Table.Columns>
")

                ;

            // Nine-cell header; the last two columns hold the settlement amount and the running
            // balance.
            var pListMain =
              @"                            <TableRow FontWeight='Bold'>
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
                                    <Paragraph TextAlignment='Center'>件数</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>重量</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>单价</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>金额</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>结算金额</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>赊欠变动</Paragraph>
                                </TableCell>
                            </TableRow>
";
            // Heights accumulate per entry and for the total row.
            double totalHeight = 0;
            double sonHeight = 0;
            // Product documents and the four settlement types are rendered; any other type is
            // dropped without a row.
            foreach (var dz in supplierDzList)
            {
                if (dz.DocumentType == "JH")
                {
                    // Qbzd mode adds the settlement and running-balance cells to every product
                    // row.
                    pListMain += MakeSupplyProductWide(dz, Qbzd, out sonHeight);
                    totalHeight += sonHeight;
                }
                else if (dz.DocumentType == "JT")
                {
                    pListMain += MakeSupplyProductWide(dz, Qbzd, out sonHeight);
                    totalHeight += sonHeight;
                }
                else if (dz.DocumentType == "GSJS" || dz.DocumentType == "GSXDJS" || dz.DocumentType == "GSYF" || dz.DocumentType == "GSTK")
                {
                    // Settlement entries produce one or two rows that reduce the running balance.
                    pListMain += MakeJsWide(dz, out sonHeight);
                    totalHeight += sonHeight;
                }
            }

            // The total row's balance is the BalanceAfter of the last list entry, even if that
            // entry's type was skipped above. It is written into the caller's dzSummaryInfo before
            // MakeTotalWide reads it, so the passed object is changed. A null BalanceAfter gives
            // 0.
            dzSummaryInfo.LjMoney = supplierDzList[supplierDzList.Count - 1].BalanceAfter.GetValueOrDefault();
            // Adds the single total row and its one-row height.
            pListMain += MakeTotalWide(dzSummaryInfo, Qbzd, out sonHeight);
            totalHeight += sonHeight;

            // Places the header, body and total rows in the bordered table.
            template = template.Replace("#{Content}", pListMain);


            // 添加租户信息
            template = PrintTemplate.MakeTenantInfoWide(template, 0d);

            // Base height plus every counted row; the column header row is not included in the
            // sum.
            docHeight = WideBasicHeight + totalHeight;
            return template;
        }

        /// <summary>
        /// 生成赊欠账单
        /// </summary>
        /// <param name="supplierDzList">打印对象集合</param>
        /// <param name="dzSummaryInfo">合计</param>
        /// <param name="supplier">供商对象</param>
        /// <param name="docHeight"></param>
        /// <returns></returns>
        public static string MakeSqzdWide(List<SupplierDz<Product>> supplierDzList, DzSummaryInfo dzSummaryInfo, Supplier supplier,out double docHeight)
        {
            // Note the parameter order here: the summary comes before the supplier, unlike in the
            // full-statement builder.
            var template = WideTemplate;

            // Falls back to the fixed title for blank tenant names.
            var tenantName = string.IsNullOrWhiteSpace(TenantInfoCache.TenantInfo.TenantName)
              ? "未设置店铺名称"
              : TenantInfoCache.TenantInfo.TenantName;
            // Seven fixed widths plus Auto give eight columns. They match the eight header cells,
            // the eight cells of Sqzd-mode product rows and the Sqzd total row.
            string col1Width = "70";
            string col2Width = "80";
            string col3Width = "110";
            string col4Width = "90";
            string col5Width = "90";
            string col6Width = "90";
            string col7Width = "100";
            // The 17 size narrows every fixed column.
            if (PrintConfig.Get("print_wide_size") == "17")
            {
                //17厘米的小票尺寸小了10mm左右，用这样的具体数值来调整
                col1Width = "55";
                col2Width = "65";
                col3Width = "100";
                col4Width = "50";
                col5Width = "55";
                col6Width = "55";
                col7Width = "60";
            }

            // Header replacements identical to the full statement apart from the title suffix. An
            // empty list throws on the first-entry index.
            template = template.Replace("#{TenantName}", SecurityElement.Escape(tenantName) + "(赊欠账单)")
                .Replace("#{SupplierName}", "供商:" + SecurityElement.Escape(supplier.SupplierName))
                .Replace("#{StartTime}",
                    "开始时间:" + supplierDzList[0].CreatedTime.GetValueOrDefault().ToString("yyyy-MM-dd HH:mm:ss"))
                .Replace("#{EndTime}",
                    "结束时间:" + supplierDzList[supplierDzList.Count - 1].CreatedTime.GetValueOrDefault().ToString("yyyy-MM-dd HH:mm:ss"))
                .Replace("#{PrintTime}", "打印时间:" + TimeInterval.GetInstance().CurrentTime().ToString("yyyy-MM-dd HH:mm:ss"))
                .Replace("#{TableColumns}", @"                        <Table.Columns>
                            <TableColumn Width='" + col1Width + @"' />
                            <TableColumn Width='" + col2Width + @"' />
                            <TableColumn Width='" + col3Width + @"' />
                            <TableColumn Width='" + col4Width + @"' />
                            <TableColumn Width='" + col5Width + @"' />
                            <TableColumn Width='" + col6Width + @"' />
                            <TableColumn Width='" + col7Width + @"' />
                            <TableColumn Width='Auto' />
                        </Table.Columns>
")
                ;

            // Eight-cell header ending with the outstanding-amount column.
            var pListMain =
              @"                            <TableRow FontWeight='Bold'>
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
                                    <Paragraph TextAlignment='Center'>件数</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>重量</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>单价</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>金额</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>赊欠金额</Paragraph>
                                </TableCell>
                            </TableRow>
";
            // Summed row heights for docHeight.
            double totalheight = 0;
            double sonHeight = 0;
            // Only JH and JT entries print; settlement entries are left out of the outstanding
            // statement.
            foreach (var dz in supplierDzList)
            {
                if (dz.DocumentType == "JH")
                {
                    // Sqzd mode adds one outstanding-amount cell per row, filled only on each
                    // document's first row.
                    pListMain += MakeSupplyProductWide(dz, Sqzd, out sonHeight);
                    totalheight += sonHeight;
                }
                else if (dz.DocumentType == "JT")
                {
                    pListMain += MakeSupplyProductWide(dz, Sqzd, out sonHeight);
                    totalheight += sonHeight;
                }
            }
            // LjMoney is not set here, and the Sqzd total row does not read it.
            pListMain += MakeTotalWide(dzSummaryInfo, Sqzd, out sonHeight);
            totalheight += sonHeight;
            // Inserts all rows into the bordered table.
            template = template.Replace("#{Content}", pListMain);


            // 添加租户信息
            template = PrintTemplate.MakeTenantInfoWide(template, 0d);

            // Base height plus product rows plus one total row.
            docHeight = WideBasicHeight + totalheight;
            return template;
        }

        /// <summary>
        /// 生成供商进货单内容信息
        /// </summary>
        /// <param name="supply">打印对象</param>
        /// <param name="djlx">单据类型</param>
        /// <param name="rowHeight">行高度</param>
        /// <returns></returns>
        private static string MakeSupplyProductWide(SupplierDz<Product> supply, string djlx,out double rowHeight)
        {
            // The document date is shortened to MM-dd and repeated on every product row of the
            // document.
            var createTime = supply.CreatedTime.GetValueOrDefault().ToString("MM-dd");
            var docType = DocumentTypeEnum.FromCode(supply.DocumentType);
            // Appends 单 to the enum Name, so the label reads as a document type.
            var docName = docType.Name+"单";
            string pListProduct = "";
            // nCol is never raised here, so the wrap term in rowHeight stays zero and the height
            // is one WideRowHeight per product.
            int nCol = 0;
            var itemlist = new List<WideItem>();
            // The running balance starts from the balance before this document and is used only in
            // Qbzd mode.
            decimal lj = supply.BalanceBefore.GetValueOrDefault();
            // A null ProductList yields no rows and a height of zero.
            if (supply.ProductList!=null)
            {
                foreach (var p in supply.ProductList)
                {
                    // Null money counts as zero in both the money cell and the running balance.
                    decimal realmoney = p.SupplyRealMoney.GetValueOrDefault();
                    // QkMoney is the document's outstanding amount, QkMoney minus QkPaidMoney, and
                    // is the same on every item. Count and weight print blank when zero.
                    WideItem item = new WideItem
                    {
                        CreatedTime = createTime,
                        DocumentType = docName,
                        ProductName = p.ProductName,
                        ProductCount = DecimalToString(p.SupplyCount.GetValueOrDefault(), true),
                        ProductWeight = DecimalToString(p.SupplyWeight.GetValueOrDefault(), true),
                        ProductPrice = MathCalculateUtil.RoundAsStringWithDecimalExactly(p.SupplyPrice.GetValueOrDefault(), 2),
                        ProductMoney = MathCalculateUtil.RoundAsStringWithDecimalExactly(realmoney, 2),
                        QkMoney = MathCalculateUtil.RoundAsStringWithDecimalExactly(supply.QkMoney.GetValueOrDefault() - supply.QkPaidMoney.GetValueOrDefault(), 2)
                    };
                    // Qbzd keeps a running balance. Starting from a BalanceBefore of 1000,
                    // products of 200 and 300 give 1200 on the first row and a computed 1500 for
                    // the second, before the last row is overridden below.
                    if (djlx == Qbzd)
                    {
                        lj += realmoney;
                        item.JsMoney = "";
                        item.Lj = MathCalculateUtil.RoundAsStringWithDecimalExactly(lj, 2);

                    }
                    itemlist.Add(item);
                }
            }
          

            // The last row of a Qbzd block shows the document's MinusMoney in the settlement
            // column, blank when zero. It also shows the stored BalanceAfter, replacing the
            // computed total, so each block ends on the recorded balance.
            if (djlx == Qbzd && itemlist.Count > 0)
            {
                itemlist[itemlist.Count - 1].JsMoney = supply.MinusMoney.GetValueOrDefault() == 0 ? string.Empty : 
                    MathCalculateUtil.RoundAsStringWithDecimalExactly(supply.MinusMoney.GetValueOrDefault(), 2);
                itemlist[itemlist.Count - 1].Lj = MathCalculateUtil.RoundAsStringWithDecimalExactly(supply.BalanceAfter.GetValueOrDefault(), 2);
            }
            
            // i marks the first row, which alone receives the outstanding amount in Sqzd mode.
            var i = 1;
            foreach (var item in itemlist)
            {
                // Seven base cells common to every mode; only the product name is escaped.
                pListProduct = pListProduct + @"                            <TableRow>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>"+item.CreatedTime+ @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>" + item.DocumentType + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>" + SecurityElement.Escape(item.ProductName) + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>" + item.ProductCount + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>" + item.ProductWeight + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>" + item.ProductPrice + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>" + item.ProductMoney + @"</Paragraph>
                                </TableCell>
";
                // Later rows get an empty cell, which keeps the eight-cell width the Sqzd table's
                // columns expect.
                if (djlx == Sqzd)
                {
                    if (i == 1)
                    {
                        pListProduct = pListProduct + @"                        <TableCell Style='{StaticResource BorderedCell}' >
                                    <Paragraph TextAlignment='Right'>" + item.QkMoney + @"</Paragraph>
                                </TableCell>
";
                    }
                    else
                    {
                        pListProduct = pListProduct + @"                         <TableCell Style='{StaticResource BorderedCell}' >
                                </TableCell>
";
                    }
                }
                // Adds the settlement and balance cells, reaching the nine columns of the full
                // statement.
                if (djlx == Qbzd)
                {
                    pListProduct = pListProduct + @"                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>" + item.JsMoney + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>" + item.Lj + @"</Paragraph>
                                </TableCell>
";
                }

                // Closes the row after any mode-specific cells.
                pListProduct += @"                            </TableRow>
";
                // Advances the position so only the first row counts as first.
                i = i + 1;
            }
            
            // Example: three products give 3 × 24.11 = 72.33.
            rowHeight = itemlist.Count* WideRowHeight+nCol*WideRowWrapHeight;
            return pListProduct;
        }

        /// <summary>
        /// 生成结算单
        /// </summary>
        /// <param name="supply">打印对象</param>
        /// <param name="height">目标高度</param>
        /// <returns></returns>
        private static string MakeJsWide(SupplierDz<Product> supply, out double height)
        {
            // Renders a settlement-type entry for the full statement as one or two nine-cell rows:
            // an optional write-off row and a payment row. Each row leaves count, weight, price
            // and amount empty and fills only the settlement amount and the running balance.
            var createTime = supply.CreatedTime.GetValueOrDefault().ToString("MM-dd");
            var docType = DocumentTypeEnum.FromCode(supply.DocumentType);
            string pListProduct = string.Empty;
            // nCol starts at 1 for the payment row and counts rows, so the height equals the
            // number of rows × WideRowHeight.
            int nCol = 1;
            string docName = docType.Name+"单";
            // GSXDJS prints as 结算单 instead of its enum Name plus 单.
            if (supply.DocumentType == "GSXDJS")
            {
                docName = "结算单";
            }
            var itemlist = new List<WideItem>();
            // The running balance starts at BalanceBefore and each row subtracts its amount.
            // BalanceBefore 1000, MlMoney 5 and PayMoney 495 give 995 on the write-off row and 500
            // on the payment row.
            decimal lj = supply.BalanceBefore.GetValueOrDefault();
            
            // The write-off row is added only for a nonzero MlMoney and raises the row count to
            // two.
            if (supply.MlMoney.GetValueOrDefault() != decimal.Zero)
            {
                WideItem item = new WideItem
                {
                    CreatedTime = createTime,
                    DocumentType = docName,
                    ProductName = "抹零",
                    JsMoney = MathCalculateUtil.RoundAsStringWithDecimalExactly(supply.MlMoney.GetValueOrDefault(), 2)
                };
                lj = lj - supply.MlMoney.GetValueOrDefault();
                item.Lj = MathCalculateUtil.RoundAsStringWithDecimalExactly(lj, 2);
                itemlist.Add(item);
                nCol = nCol + 1;
            }
            // The payment row is always present and labelled with the entry's ZFFS text.
            WideItem item1 = new WideItem
            {
                CreatedTime = createTime,
                DocumentType = docName,
                ProductName = supply.ZFFS,
                JsMoney = MathCalculateUtil.RoundAsStringWithDecimalExactly(supply.PayMoney.GetValueOrDefault(), 2)
            };
                // Subtracting the payment after the write-off keeps the rows in the order they
                // reduce the balance.
                lj = lj - supply.PayMoney.GetValueOrDefault();
                item1.Lj = MathCalculateUtil.RoundAsStringWithDecimalExactly(lj, 2);
                itemlist.Add(item1);
            
            int i = 1;
            
            foreach (var item in itemlist)
            {
                // The four product columns stay empty so the amounts line up under the settlement
                // and balance headers.
                pListProduct = pListProduct + @"                            <TableRow>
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
                            </TableRow>
";
                i = i + 1;
            }
            // One or two rows' height.
            height = nCol * WideRowHeight;

            // Returns the rows for the full statement's table.
            return pListProduct;
            }

        /// <summary>
        /// 生成合计行内容信息
        /// </summary>
        /// <param name="dzSummaryInfo">打印对象</param>
        /// <param name="djlx">单据类型</param>
        /// <param name="height">目标高度</param>
        /// <returns></returns>
        private static string MakeTotalWide(DzSummaryInfo dzSummaryInfo, string djlx, out double height)
        {
            // nCol is raised once for the single total row, so the height is always one
            // WideRowHeight.
            var nCol = 0;
            var pList = string.Empty;
            // Null or whitespace summary strings become empty cells.
            var totalCount = string.IsNullOrWhiteSpace(dzSummaryInfo.ProductCountAsString)
                ? string.Empty
                : dzSummaryInfo.ProductCountAsString;
            var totalWeight = string.IsNullOrWhiteSpace(dzSummaryInfo.ProductWeightAsString)
                ? string.Empty
                : dzSummaryInfo.ProductWeightAsString;
            // Product money total from the summary, passed with 2 decimals.
            var totalMoney = MathCalculateUtil.RoundAsStringWithDecimalExactly(dzSummaryInfo.ProductMoney, 2);
            // ljMoney goes through as a decimal and is printed only in Qbzd mode. qkMoney is
            // formatted here and printed only in Sqzd mode.
            var totalRow = MakeTotalRowWide(totalCount, totalWeight, totalMoney, dzSummaryInfo.LjMoney,
                MathCalculateUtil.RoundAsStringWithDecimalExactly(dzSummaryInfo.QkMoney, 2), djlx);

            nCol = nCol + 1;
            pList = pList + totalRow;
            height = nCol * WideRowHeight;
            return pList;
        }

        /// <summary>
        /// 生成合计行
        /// </summary>
        /// <param name="totalCount"></param>
        /// <param name="totalWeight"></param>
        /// <param name="totalMoney"></param>
        /// <param name="ljMoney">累计金额</param>
        /// <param name="qkMoney">赊欠金额</param>
        /// <param name="djlx"></param>
        /// <returns></returns>
        private static string MakeTotalRowWide(string totalCount, string totalWeight, string totalMoney, decimal ljMoney, string qkMoney, string djlx)
        {
            // Seven base cells: blank, 合计, blank, count, weight, blank price and money. Sqzd adds
            // the outstanding cell for eight. Qbzd adds a blank settlement cell and the balance
            // for nine. Any other mode leaves seven.
            string pListTotalProduct =
                @"                            <TableRow>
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
                                    <Paragraph TextAlignment='Right'>" + totalCount + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>" + totalWeight + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'></Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>" + totalMoney + @"</Paragraph>
                                </TableCell>
";
            // Adds the outstanding total under the Sqzd table's last column.
            if (djlx == Sqzd)
            {
                pListTotalProduct = pListTotalProduct + @"                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>" + qkMoney + @"</Paragraph>
                                </TableCell>
";
            }

            // Equals is called on djlx, so djlx must not be null; both callers pass a constant.
            if (djlx.Equals(Qbzd))
            {
                pListTotalProduct = pListTotalProduct + @"                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'></Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>" + MathCalculateUtil.RoundAsStringWithDecimalExactly(ljMoney, 2) + @"</Paragraph>
                                </TableCell>
";
            }
                 // Closes the row after the mode-specific cells.
                 pListTotalProduct =  pListTotalProduct + @"                            </TableRow>
";

            // Returns a single row fragment for the caller's row group.
            return pListTotalProduct;
        }
        /// <summary>
        /// 打印区域基准高度
        /// </summary>
        public static double WideBasicHeight = 110;

        /// <summary>
        /// 打印行高度
        /// </summary>
        public static double WideRowHeight = 24.11;

        /// <summary>
        /// 打印行增加高度
        /// </summary>
        public static double WideRowWrapHeight = 17.1;


        /// <summary>
        /// 普通宽打印模板
        /// </summary>
        private static string WideTemplate = @"<FlowDocument xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'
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
" +
                  PrintTemplate.TenantInfoBottomWide +
                    @"</FlowDocument>
";
    }
}
