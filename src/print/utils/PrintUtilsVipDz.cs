/*
 * Builds WPF FlowDocument XAML strings for printing a customer's account statements in three
 * forms: a settlement sales list, a full bill and a credit bill, each in a narrow and a wide
 * layout. The narrow builders fill the shared Template's placeholders by text replacement and pass
 * the entries through MakeProductList, which dispatches each entry by document type to row
 * builders, then append summary lines. The wide builders fill WideTemplate, emit bordered table
 * rows through per-type helpers, and sum fixed row heights into an out docHeight. The Sqzd, Qbzd
 * and Jsxs tags select which extra columns and totals are written.
 */
using System;
using System.Collections.Generic;
using System.Security;
using ValriRa.basket.model;
using ValriRa.common;
using ValriRa.common.byenum;
using ValriRa.common.cache;
using ValriRa.common.model;
using ValriRa.common.utils;
using ValriRa.print.model;
using ValriRa.sale.model;
using ValriRa.tenant.model;
using ValriRa.vip.model;

namespace ValriRa.print.utils {
    /// <summary>
    /// All members are static. The only shared state is the two template strings and three public
    /// height fields; the height fields are writable, so a change to them alters every later
    /// docHeight computed here.
    /// </summary>
    public static class PrintUtilsVipDz {
        /// <summary>
        /// Mode tag passed as djlx. Sqzd makes headers show the unpaid credit, adds a per-entry
        /// subtotal row in the narrow list, and adds one credit column to the wide table.
        /// </summary>
        private const String Sqzd = "SQZD";
        /// <summary>
        /// Qbzd adds two wide columns, settlement amount and running balance, and turns on the
        /// running-balance arithmetic in the wide row builders.
        /// </summary>
        private const String Qbzd = "QBZD";
        /// <summary>
        /// Only MakeJsxsWide passes Jsxs. The wide helpers test only for Sqzd and Qbzd, so this tag
        /// yields rows with the seven base cells and no extra columns.
        /// </summary>
        private const String Jsxs = "JSXS";

        /// <summary>
        /// Narrow settlement sales list. The header comes from the VipPay record (recorded time,
        /// pay code, customer), and the entries are rendered with no mode, so no credit amounts or
        /// subtotal rows appear. A single paragraph with the entry count closes it. Unlike the
        /// other two narrow builders it skips MakeSubtotal, so no quantity, weight or money totals
        /// are printed.
        /// </summary>
        public static string MakeJsxs(List<VipDz> vipDzList, DzSummaryInfo dzSummaryInfo, VipPay vipPay) {
            var template = Template;
            // A blank or whitespace tenant name falls back to a fixed placeholder title, so the
            // heading is never empty. The name is escaped before it enters the XAML.
            var gsName = string.IsNullOrWhiteSpace(TenantInfoCache.TenantInfo.TenantName) ? "未设置店铺名称" : TenantInfoCache.TenantInfo.TenantName;
            // The replacement text itself carries #{FontSizeTitle}, which no method in this class
            // fills, so that token stays in the returned markup.
            template = template.Replace("#{TenantName}",
                "<Paragraph TextAlignment='Center' FontSize='#{FontSizeTitle}'>" + SecurityElement.Escape(gsName) + "(结算-销售单明细)</Paragraph>");
            // GetValueOrDefault makes a missing RecordedTime print as 0001-01-01 00:00:00 instead
            // of throwing. PayCode and VipName are escaped so that characters such as < or &
            // cannot break the XAML parse.
            var paragraph = "<Paragraph Margin='0 5 0 0' TextAlignment='Left'>时间:" + vipPay.RecordedTime.GetValueOrDefault().ToString("yyyy-MM-dd HH:mm:ss") +
                            "<LineBreak/>结算单号:" + SecurityElement.Escape(vipPay.PayCode) +
                            "<LineBreak/>客户:" + SecurityElement.Escape(vipPay.VipName) + "</Paragraph>";

            // The template orders #{TenantName}, #{Header} and #{Content} inside one cell, so this
            // paragraph always prints between the title and the entries.
            template = template.Replace("#{Header}", paragraph);

            // An empty mode string makes MakeProductHeader show TotalRealMoney and keeps
            // MakeProductFooter off. It must be empty, not null, because Equals is called on it.
            var p = MakeProductList(vipDzList, string.Empty);

            // The top border separates the last entry table from the count line.
            p += "<Paragraph BorderBrush='#666' BorderThickness='0 1 0 0' Margin='0 5 0 0' Padding='0 5 0 0' TextAlignment='Left'>";
            p += "单数:" + dzSummaryInfo.Count;
            p += "</Paragraph>";

            // #{Content} is replaced only once, after the body is complete; a second Replace would
            // find no placeholder left.
            template = template.Replace("#{Content}", p);

            // Called last so that it receives the template with all of this method's placeholders
            // already filled.
            template = PrintTemplate.MakeTenantInfo(template, false);


            return template;
        }


        /// <summary>
        /// Narrow full bill. The start and end times are read from the first and last entries, so
        /// vipDzList must hold at least one entry (index 0 on an empty list throws). The list must
        /// already be in print order, since nothing here sorts it. The body is rendered without a
        /// mode, then MakeSubtotal appends count, quantity, weight, product money and the optional
        /// extra lines.
        /// </summary>
        public static string MakeQbzd(List<VipDz> vipDzList, Vip vip, DzSummaryInfo dzSummaryInfo) {
            var template = Template;
            var gsName = string.IsNullOrWhiteSpace(TenantInfoCache.TenantInfo.TenantName) ? "未设置店铺名称" : TenantInfoCache.TenantInfo.TenantName;
            template = template.Replace("#{TenantName}",
                "<Paragraph TextAlignment='Center' FontSize='#{FontSizeTitle}'>" + SecurityElement.Escape(gsName) + "(全部账单)</Paragraph>");
            // The customer name comes from the Vip argument here, whereas MakeJsxs takes it from
            // the pay record.
            var paragraph = "<Paragraph Margin='0 5 0 0' TextAlignment='Left'>客户:" + SecurityElement.Escape(vip.VipName) +
                            "<LineBreak/>开始时间:" +
                            vipDzList[0].CreatedTime.GetValueOrDefault().ToString("yyyy-MM-dd HH:mm:ss") +
                            "<LineBreak/>结束时间:" +
                            vipDzList[vipDzList.Count - 1].CreatedTime.GetValueOrDefault().ToString("yyyy-MM-dd HH:mm:ss") + "</Paragraph>";
            template = template.Replace("#{Header}", paragraph);
            var p = MakeProductList(vipDzList, string.Empty);
            // MakeSubtotal both appends the summary and performs the #{Content} replacement, so
            // the template must still hold that placeholder when it is called.
            template = MakeSubtotal(p, template, dzSummaryInfo, Qbzd);
            template = PrintTemplate.MakeTenantInfo(template, false);
            return template;
        }

        /// <summary>
        /// Narrow credit bill. The header matches MakeQbzd's plus the current print time from
        /// TimeInterval. Entries are rendered in Sqzd mode, so each header shows the outstanding
        /// credit and sale entries get a subtotal row. The summary ends with the total credit
        /// amount instead of the money and extra lines.
        /// </summary>
        public static string MakeSqzd(List<VipDz> vipDzList, Vip vip, DzSummaryInfo dzSummaryInfo) {
            var template = Template;
            var gsName = string.IsNullOrWhiteSpace(TenantInfoCache.TenantInfo.TenantName) ? "未设置店铺名称" : TenantInfoCache.TenantInfo.TenantName;
            template = template.Replace("#{TenantName}",
                "<Paragraph TextAlignment='Center' FontSize='#{FontSizeTitle}'>" + SecurityElement.Escape(gsName) + "(赊欠账单)</Paragraph>");
            // The list must be non-empty here too, because its first and last CreatedTime values
            // bound the period.
            var paragraph = "<Paragraph Margin='0 5 0 0' TextAlignment='Left'>客户:" + SecurityElement.Escape(vip.VipName) + "<LineBreak/>开始时间:" +
                            vipDzList[0].CreatedTime.GetValueOrDefault().ToString("yyyy-MM-dd HH:mm:ss") + "<LineBreak/>结束时间:" +
                            vipDzList[vipDzList.Count - 1].CreatedTime.GetValueOrDefault().ToString("yyyy-MM-dd HH:mm:ss") +
                            "<LineBreak/>打印时间:" + TimeInterval.GetInstance().CurrentTime().ToString("yyyy-MM-dd HH:mm:ss") + "</Paragraph>";

            template = template.Replace("#{Header}", paragraph);

            // Passing Sqzd is what switches MakeProductHeader to the credit figure and turns on
            // MakeProductFooter for sale entries.
            var p = MakeProductList(vipDzList, Sqzd);

            // In Sqzd mode MakeSubtotal takes its credit branch, which prints
            // dzSummaryInfo.QkMoney in place of product money and totals.
            template = MakeSubtotal(p, template, dzSummaryInfo, Sqzd);

            template = PrintTemplate.MakeTenantInfo(template, false);

            return template;
        }

        /// <summary>
        /// For each entry, builds a header table h and a body of rows p, then wraps p in a
        /// four-column table whose widths are the #{Cw1} to #{Cw4} tokens, which no method in this
        /// class fills. The wrapping step runs for every entry, so an entry whose type matches no
        /// branch still emits an empty four-column table. The result concatenates all entries in
        /// list order.
        /// </summary>
        private static string MakeProductList(List<VipDz> vipDzList, string djlx) {
            string tbody = string.Empty;
            foreach (var vipDz in vipDzList) {
                string p = string.Empty;
                var h = string.Empty;
                // FromCode maps the stored type code to a DocumentTypeEnum value, and the branches
                // below compare it with the static members.
                var documentTypeEnum = DocumentTypeEnum.FromCode(vipDz.DocumentType);
                // Sale and sale-return entries: a header with the amount, one or more rows per
                // product, then basket rows not tied to a product and expense rows.
                if (documentTypeEnum == DocumentTypeEnum.XS || documentTypeEnum == DocumentTypeEnum.XT) {
                    // p is still empty at this point, so the header table holds only the title row
                    // built inside MakeProductHeader.
                    h = MakeProductHeader(p, documentTypeEnum, vipDz, djlx);
                    var bsktTitle = "押筐";
                    // The label is chosen from the raw code string. XT or XTFJ prints the return
                    // label on per-product basket lines; any other code reaching this branch
                    // prints the deposit label.
                    if (vipDz.DocumentType == "XT" || vipDz.DocumentType == "XTFJ") {
                        bsktTitle = "退筐";
                    }
                    // Count, price and money are always printed here, because the three true flags
                    // keep MakeProduct from masking them with ***.
                    foreach (var saleProduct in vipDz.ProductList) {
                        p += MakeProduct(saleProduct, bsktTitle, true, true, true);
                    }

                    // Product-free basket rows and then expense rows follow the product rows in
                    // the same four-column body table.
                    p += MakeSaleTy(vipDz);
                    p += MakeSaleZc(vipDz);
                    // Only credit-bill mode appends a per-entry subtotal row, and it comes after
                    // all product, basket and expense rows.
                    if (djlx.Equals(Sqzd)) {
                        p = MakeProductFooter(p, vipDz);
                    }
                } else if (documentTypeEnum == DocumentTypeEnum.SY || documentTypeEnum == DocumentTypeEnum.TY) {
                    // h is empty at this point, so += gives the same result as the plain
                    // assignment used in the other branches.
                    h += MakeProductHeader(p, documentTypeEnum, vipDz, djlx);
                    // BasketItemList is iterated without a null check, so these entries need a
                    // non-null list.
                    foreach (var basketItem in vipDz.BasketItemList) {
                        p += MakeBasket(basketItem, documentTypeEnum, true, true, true);
                    }
                } else if (documentTypeEnum == DocumentTypeEnum.HYJS || documentTypeEnum == DocumentTypeEnum.HYXDJS || documentTypeEnum == DocumentTypeEnum.HYCZ || documentTypeEnum == DocumentTypeEnum.HYTK) {
                    // The header total adds the round-off (MlMoney) back onto the paid amount. For
                    // example, PayMoney 98.00 and MlMoney 2.00 print 100.00.
                    var totalMoney = MathCalculateUtil.RoundAsStringWithDecimalExactly(vipDz.PayMoney.GetValueOrDefault() + vipDz.MlMoney.GetValueOrDefault(), 2);
                    var title = documentTypeEnum == DocumentTypeEnum.GSXDJS ? "结算" : documentTypeEnum.Name;
                    // Because this header is built inline and not through MakeProductHeader, it
                    // never switches to the credit figure, even in Sqzd mode.
                    h = h + @"<Table BorderBrush='#666' BorderThickness='0 1 0 0' Margin='0 5 0 0'>
        <Table.Columns>
            <TableColumn/>
            <TableColumn/>
        </Table.Columns>
        <TableRowGroup>
       <TableRow>
                                <TableCell ColumnSpan='3'>
                                    <Paragraph TextAlignment='Left' Margin='0 5 0 0' >" + title + " " +
                        vipDz.CreatedTime.GetValueOrDefault().ToString("MM-dd") + @"</Paragraph>
                                </TableCell>
                                <TableCell ColumnSpan='1'>
                                    <Paragraph TextAlignment='Right' Margin='0 5 0 0' >" + totalMoney +
                        @"</Paragraph>
                                </TableCell>
                            </TableRow>
        </TableRowGroup>
    </Table>";

                    // The discount row appears only when a non-zero round-off exists, and it shows
                    // that round-off rounded to two decimals.
                    if (vipDz.MlMoney.GetValueOrDefault() != 0) {
                        p = p + @"<TableRow>
                                <TableCell>
                                    <Paragraph TextAlignment='Left'>优惠</Paragraph>
                                </TableCell>
                                <TableCell ColumnSpan='3'>
                                    <Paragraph TextAlignment='Right'>" +
                            MathCalculateUtil.RoundAsStringWithDecimalExactly(vipDz.MlMoney.GetValueOrDefault(), 2) +
                            @"</Paragraph>
                                </TableCell>
                            </TableRow>
";
                    }

                    // The pay row is always added for these types, even when the paid amount is
                    // zero.
                    p = p + @"<TableRow>
                                <TableCell>
                                    <Paragraph TextAlignment='Left'>" + vipDz.PayModesAsString +
                        @"</Paragraph>
                                </TableCell>
                                <TableCell ColumnSpan='3'>
                                    <Paragraph TextAlignment='Right'>" + vipDz.PayMoneyAsString +
                        @"</Paragraph>
                                </TableCell>
                            </TableRow>
";
                } else if (documentTypeEnum == DocumentTypeEnum.HYZC) {
                    // Expense entries: a header with the amount, then one row per expense item
                    // with its escaped type name and money. VipSzItemList must be non-null here
                    // because it is iterated directly.
                    h = MakeProductHeader(p, documentTypeEnum, vipDz, djlx);
                    foreach (var vipSzItem in vipDz.VipSzItemList) {
                        p = p + @"<TableRow>
                                <TableCell>
                                    <Paragraph TextAlignment='Left'>" + SecurityElement.Escape(vipSzItem.SzTypeName) +
                            @"</Paragraph>
                                </TableCell>
                                <TableCell ColumnSpan='3'>
                                    <Paragraph TextAlignment='Right'>" + vipSzItem.SzMoneyAsString +
                            @"</Paragraph>
                                </TableCell>
                            </TableRow>
";
                    }
                }
                // The header table comes first and the body table second. Both are appended for
                // every entry, including ones whose type matched no branch.
                tbody = tbody + h + @"<Table BorderBrush='#666' >
        <Table.Columns>
            <TableColumn Width='#{Cw1}' />
            <TableColumn Width='#{Cw2}' />
            <TableColumn Width='#{Cw3}' />
            <TableColumn Width='#{Cw4}' />
        </Table.Columns>
        <TableRowGroup>
" +
                         p +
                         @"        </TableRowGroup>
    </Table>";
            }
            return tbody;
        }

        /// <summary>
        /// Returns a two-column table holding one title row: the document type name with the MM-dd
        /// date on the left and an amount on the right. p1 lets a caller prepend rows, but every
        /// call here passes an empty string.
        /// </summary>
        private static string MakeProductHeader(string p1, DocumentTypeEnum documentTypeEnum, VipDz vipDz, string djlx) {
            // The default amount is the entry's TotalRealMoney rounded to two decimals, and it is
            // used in every mode except Sqzd.
            var money = MathCalculateUtil.RoundAsStringWithDecimalExactly(vipDz.TotalRealMoney.GetValueOrDefault(), 2);
            // Credit-bill mode replaces the amount with the still-unpaid part, QkMoney minus
            // QkPaidMoney. For example, 300.00 owed and 120.00 paid print the credit label
            // followed by 180.00. djlx must not be null because Equals is called on it.
            if (djlx.Equals(Sqzd)) {
                money = "赊欠" + (MathCalculateUtil.RoundAsStringWithDecimalExactly(vipDz.QkMoney.GetValueOrDefault() - vipDz.QkPaidMoney.GetValueOrDefault(), 2));
            }
            p1 = p1 + @"<TableRow>
                                <TableCell>
                                    <Paragraph TextAlignment='Left' Margin='0 5 0 0' >" + documentTypeEnum.Name + " " +
                 vipDz.CreatedTime.GetValueOrDefault().ToString("MM-dd") + @"</Paragraph>
                                </TableCell>
                                <TableCell>
                                    <Paragraph TextAlignment='Right' Margin='0 5 0 0' >" + money + @"</Paragraph>
                                </TableCell>
                            </TableRow>
";
            return @"<Table BorderBrush='#666' BorderThickness='0 1 0 0' Margin='0 5 0 0'>
        <Table.Columns>
            <TableColumn/>
            <TableColumn/>
        </Table.Columns>
        <TableRowGroup>
" +
                   p1 +
                   @"        </TableRowGroup>
    </Table>";
        }

        /// <summary>
        /// Appends one right-aligned subtotal row spanning all four columns with the entry's
        /// TotalRealMoney. MakeProductList calls it only in Sqzd mode, after the entry's other
        /// rows.
        /// </summary>
        private static string MakeProductFooter(string p1, VipDz vipDz) {
            p1 = p1 + @"<TableRow>
                                <TableCell ColumnSpan='4'>
                                    <Paragraph TextAlignment='Right' Margin='0 5 0 0' >小计:" +
                 MathCalculateUtil.RoundAsStringWithDecimalExactly(vipDz.TotalRealMoney.GetValueOrDefault(), 2) +
                 @"</Paragraph>
                                </TableCell>
                            </TableRow>
";
            return p1;
        }

        /// <summary>
        /// Closes the body with a bordered summary paragraph, then writes the result into
        /// #{Content}. In Sqzd mode the paragraph ends with the total credit. Otherwise it shows
        /// product money and adds optional lines for the extra charge, basket deposit, basket
        /// return and expenses; when any of those exist, a second paragraph with the grand total
        /// follows.
        /// </summary>
        private static string MakeSubtotal(string p, string template, DzSummaryInfo dzSummaryInfo, string djlx) {
            p += "<Paragraph BorderBrush='#666' BorderThickness='0 1 0 0' Margin='0 5 0 0' Padding='0 5 0 0' TextAlignment='Left'>";
            // The count and the preformatted quantity and weight strings are printed exactly as
            // DzSummaryInfo supplies them.
            p += "单数:" + dzSummaryInfo.Count +
                 "<LineBreak/>件数:" + dzSummaryInfo.ProductCountAsString +
                 "  重量:" + dzSummaryInfo.ProductWeightAsString;
            if (djlx == Sqzd) {
                // The credit branch closes the paragraph right after the credit line, so no extras
                // or grand total appear in Sqzd mode.
                p = p + "<LineBreak/>赊欠金额:" + MathCalculateUtil.RoundAsStringWithDecimalExactly(dzSummaryInfo.QkMoney, 2);
                p += "</Paragraph>";
            }
            else {
                p = p + "<LineBreak/>金额:" + MathCalculateUtil.RoundAsStringWithDecimalExactly(dzSummaryInfo.ProductMoney, 2);
                // tail collects only the optional lines. When none of the four extra amounts
                // applies, tail stays empty and the grand total paragraph is omitted.
                var tail = "";
                // The extra charge line is printed only for a non-zero amount, using ExtraName
                // from the summary as its label.
                if (dzSummaryInfo.ExtraMoney != 0) {
                    tail += @"<LineBreak/>" + dzSummaryInfo.ExtraName + ":" + MathCalculateUtil.RoundAsStringWithDecimalExactly(dzSummaryInfo.ExtraMoney, 2);
                }
                if (!String.IsNullOrWhiteSpace(dzSummaryInfo.SyInfo)) {
                    tail += @"<LineBreak/>押筐:" + dzSummaryInfo.SyInfo;
                }
                if (!String.IsNullOrWhiteSpace(dzSummaryInfo.TyInfo)) {
                    tail += @"<LineBreak/>退筐:" + dzSummaryInfo.TyInfo;
                }
                if (dzSummaryInfo.ZcMoney != 0) {
                    tail += @"<LineBreak/>支出:" + MathCalculateUtil.RoundAsStringWithDecimalExactly(dzSummaryInfo.ZcMoney, 2);
                }

                // The whitespace test on tail is reliable because every appended piece starts with
                // a LineBreak tag followed by a label.
                if (!String.IsNullOrWhiteSpace(tail)) {
                    p = p + tail + "</Paragraph>";
                    // The grand total goes in its own bordered paragraph, after the optional
                    // lines.
                    p = p + "<Paragraph BorderBrush='#666' BorderThickness='0 1 0 0' Margin='0 5 0 0' Padding='0 5 0 0' TextAlignment='Left'>总额:"
                        + MathCalculateUtil.RoundAsStringWithDecimalExactly(dzSummaryInfo.TotalMoney, 2) + "</Paragraph>";
                    template = template.Replace("#{PayInfo}", p);
                }
                else {
                    p += "</Paragraph>";
                }
            }
            // The replacement runs on every path, so the template always leaves this method with
            // #{Content} filled.
            template = template.Replace("#{Content}", p);
            return template;
        }
        
        /// <summary>
        /// Emits one full-width row for each basket item that has no ProductId, formatted as count
        /// × |price| = money, but only when the entry's BasketInCount is non-zero; otherwise it
        /// returns an empty string. Items that carry a ProductId are skipped.
        /// </summary>
        private static string MakeSaleTy(VipDz vipDz) {
            var tyString = "";
            if (vipDz.BasketInCount.GetValueOrDefault() != 0) {
                //退押筐
                var tailTy = "";
                if (vipDz.BasketItemList != null && vipDz.BasketItemList.Count > 0) {
                    foreach (var basketItem in vipDz.BasketItemList) {
                        if (basketItem.ProductId != null) {
                            continue;
                        }
                        // The price is shown as its absolute value while the money keeps its sign.
                        // For example, 3 baskets at -5.00 with money -15.00 print 3×5.00=-15.00.
                        tailTy = "退筐:" + basketItem.BasketCount.GetValueOrDefault()
                                 + "×" + MathCalculateUtil.RoundAsStringWithDecimalExactly(Math.Abs(basketItem.BasketPrice.GetValueOrDefault()), 2)
                                 + "=" + MathCalculateUtil.RoundAsStringWithDecimalExactly(basketItem.BasketMoney.GetValueOrDefault(), 2);
                        tyString = tyString + @"<TableRow>
                                <TableCell ColumnSpan='4'>
                                    <Paragraph TextAlignment='Left'>" + tailTy + @"</Paragraph>
                                </TableCell>
                            </TableRow>
";
                    }
                }
            }
            return tyString;
        }

        /// <summary>
        /// Emits one full-width row per expense item: the escaped type name and the absolute money.
        /// A null or empty list gives an empty string.
        /// </summary>
        private static string MakeSaleZc(VipDz vipDz) {
            var zcString = "";
            if (vipDz.VipSzItemList != null && vipDz.VipSzItemList.Count > 0) {
                foreach (var vipSzItem in vipDz.VipSzItemList) {
                    var tailZc = SecurityElement.Escape(vipSzItem.SzTypeName) + ":" + MathCalculateUtil.RoundAsStringWithDecimalExactly(Math.Abs(vipSzItem.SzMoney.GetValueOrDefault()), 2);
                    zcString = zcString + @"<TableRow>
                                <TableCell ColumnSpan='4'>
                                    <Paragraph TextAlignment='Left'>" + tailZc + @"</Paragraph>
                                </TableCell>
                            </TableRow>
";
                }
            }
            return zcString;
        }

        /// <summary>
        /// Builds the rows for one sold product: a main row with name, quantity, price and money,
        /// then optional rows for an extra charge and a basket charge. When PeelFlag is 1, the name
        /// goes on its own row with gross and tare weights and the figures move to a second row.
        /// Each of the three flags replaces count, price or money with *** when false; every call
        /// here passes true.
        /// </summary>
        private static string MakeProduct(SaleProduct saleProduct,
            string basketTitle,
            bool isPrintCount,
            bool isPrintPrice,
            bool isPrintMoney) {
            var tailPrint = string.Empty;
            var tailSale = string.Empty;
            var saleCount = string.Empty;
            // The extra-charge line uses the tenant's configured extra label and prints count ×
            // |price| = |money|.
            if (saleProduct.ExtraCount.GetValueOrDefault() != 0) {
                    if (!string.IsNullOrWhiteSpace(tailPrint)) {
                        tailPrint = tailPrint + "<LineBreak/>";
                    }
                    tailPrint = tailPrint + TenantConfig.GetExtraName() + ":" + saleProduct.ExtraCount.GetValueOrDefault()
                                + "×" + MathCalculateUtil.RoundAsStringWithDecimalExactly(Math.Abs(saleProduct.ExtraPrice.GetValueOrDefault()), 2)
                                + "=" + MathCalculateUtil.RoundAsStringWithDecimalExactly(Math.Abs(saleProduct.ExtraMoney.GetValueOrDefault()), 2);
            }

            // The basket line uses the title passed in (deposit or return) and prints count ×
            // |price| = signed money.
            if (saleProduct.BasketCount.GetValueOrDefault() != 0) {
                if (!string.IsNullOrWhiteSpace(tailSale)) {
                    tailSale = tailSale + "<LineBreak/>";
                }
                tailSale = tailSale + basketTitle + ":" + saleProduct.BasketCount.GetValueOrDefault()
                           + "×" + MathCalculateUtil.RoundAsStringWithDecimalExactly(Math.Abs(saleProduct.BasketPrice.GetValueOrDefault()), 2)
                           + "=" + MathCalculateUtil.RoundAsStringWithDecimalExactly(saleProduct.BasketMoney.GetValueOrDefault(), 2);
            }

            // The quantity text combines count and weight. 3 pieces and weight 12.5 give 3/12.5;
            // weight alone gives 12.5 plus the configured weight unit; count alone gives 3
            // followed by the piece character; neither gives the piece character alone.
            if (isPrintCount) {
                if (saleProduct.ProductCount.GetValueOrDefault() != 0)
                    saleCount += MathCalculateUtil.ToString(saleProduct.ProductCount.GetValueOrDefault(), "0.####");
                if (saleProduct.ProductWeight.GetValueOrDefault() != 0) {
                    if (!string.IsNullOrWhiteSpace(saleCount)) {
                        saleCount = saleCount + "/" + MathCalculateUtil.ToString(saleProduct.ProductWeight.GetValueOrDefault(), "0.####");
                    }
                    else {
                        saleCount = saleCount + MathCalculateUtil.ToString(saleProduct.ProductWeight.GetValueOrDefault(), "0.####") + TenantConfig.GetProductWeightUnit();
                    }
                }
                else {
                    saleCount = saleCount + "件";
                }
            }
            else {
                saleCount = "***";
            }

            // Price and money are rounded to exactly two decimals. The printed money is RealMoney,
            // not count times price.
            var productPrice = isPrintPrice ? MathCalculateUtil.RoundAsStringWithDecimalExactly(saleProduct.ProductPrice.GetValueOrDefault(), 2) : "***";
            var productMoney = isPrintMoney ? MathCalculateUtil.RoundAsStringWithDecimalExactly(saleProduct.RealMoney.GetValueOrDefault(), 2) : "***";

            string t = string.Empty;
            // With peel weighing, the gross weight is the absolute value of tare plus net. For
            // example, net 10 and tare 2 print gross 12 and tare 2.
            if (saleProduct.PeelFlag.GetValueOrDefault() == 1) {
                var weight = " 毛重:" + (isPrintCount ? MathCalculateUtil.ToString(Math.Abs(saleProduct.PeelWeight.GetValueOrDefault() + saleProduct.ProductWeight.GetValueOrDefault()), "0.####") : "***") +
                             " 皮重:" + (isPrintCount ? MathCalculateUtil.ToString(Math.Abs(saleProduct.PeelWeight.GetValueOrDefault()), "0.####") : "***");
                t = t + @"<TableRow>
                                <TableCell ColumnSpan='4'>
                                    <Paragraph TextAlignment='Left'>" + SecurityElement.Escape(saleProduct.ProductName) + weight + @"</Paragraph>
                                </TableCell>
                            </TableRow>
";
                // In the second row the quantity spans the first two columns, because the name
                // already has its own row above.
                t = t + @"<TableRow>
                                <TableCell ColumnSpan='2'>
                                    <Paragraph TextAlignment='Right'>" + saleCount + @"</Paragraph>
                                </TableCell>
                                <TableCell >
                                    <Paragraph TextAlignment='Right'>" + productPrice + @"</Paragraph>
                                </TableCell>
                                <TableCell >
                                    <Paragraph TextAlignment='Right'>" + productMoney + @"</Paragraph>
                                </TableCell>
                            </TableRow>
";
            }
            else {
                // The non-peel layout puts all four values in one row, matching the four columns
                // of the body table.
                t = t + @"<TableRow>
                                <TableCell>
                                    <Paragraph TextAlignment='Left'>" + SecurityElement.Escape(saleProduct.ProductName) + @"</Paragraph>
                                </TableCell>
                                <TableCell>
                                    <Paragraph TextAlignment='Right'>" + saleCount + @"</Paragraph>
                                </TableCell>
                                <TableCell >
                                    <Paragraph TextAlignment='Right'>" + productPrice + @"</Paragraph>
                                </TableCell>
                                <TableCell >
                                    <Paragraph TextAlignment='Right'>" + productMoney + @"</Paragraph>
                                </TableCell>
                            </TableRow>
";
            }


            // The extra-charge row comes after the main row or rows and spans all four columns.
            if (!string.IsNullOrWhiteSpace(tailPrint)) {
                t = t + @"<TableRow>
                                <TableCell ColumnSpan='4'>
                                    <Paragraph TextAlignment='Left'>" + tailPrint + @"</Paragraph>
                                </TableCell>
                            </TableRow>
";
            }

            // The basket row comes last, also spanning all four columns.
            if (!string.IsNullOrWhiteSpace(tailSale)) {
                t = t + @"<TableRow>
                                <TableCell ColumnSpan='4'>
                                    <Paragraph TextAlignment='Left'>" + tailSale + @"</Paragraph>
                                </TableCell>
                            </TableRow>
";
            }

            return t;
        }

        /// <summary>
        /// Returns one four-column row for a basket deposit or return item: the entry type name,
        /// the count, and the price and money as stored, with their signs kept.
        /// </summary>
        private static string MakeBasket(BasketItem basketItem, DocumentTypeEnum documentTypeEnum, bool isPrintCount, bool isPrintPrice, bool isPrintMoney) {
            return @"<TableRow>
                                <TableCell>
                                    <Paragraph TextAlignment='Left'>" + documentTypeEnum.Name + @"</Paragraph>
                                </TableCell>
                                <TableCell>
                                    <Paragraph TextAlignment='Right'>" + basketItem.BasketCount.GetValueOrDefault() + @"</Paragraph>
                                </TableCell>
                                <TableCell >
                                    <Paragraph TextAlignment='Right'>" +
                   MathCalculateUtil.RoundAsStringWithDecimalExactly(basketItem.BasketPrice.GetValueOrDefault(), 2) + @"</Paragraph>
                                </TableCell>
                                <TableCell >
                                    <Paragraph TextAlignment='Right'>" +
                   MathCalculateUtil.RoundAsStringWithDecimalExactly(basketItem.BasketMoney.GetValueOrDefault(), 2) + @"</Paragraph>
                                </TableCell>
                            </TableRow>
";
        }

        /// <summary>
        /// Formats a value with up to four decimals. When the flag is set, zero becomes an empty
        /// string, so a blank cell prints instead of 0; the wide rows use this for counts and
        /// weights.
        /// </summary>
        private static string DecimalToString(decimal d, bool returnNullIf0) {
            if (returnNullIf0) {
                if (d == 0) return "";
            }
            return MathCalculateUtil.ToString(d, "0.####");
        }

        /// <summary>
        /// The height estimate is docHeight = WideBasicHeight + WideRowHeight per table row +
        /// WideRowWrapHeight per row expected to wrap.
        /// </summary>
        public static double WideBasicHeight = 110;
        public static double WideRowHeight = 24.11;
        public static double WideRowWrapHeight = 17.1;

        /// <summary>
        /// Narrow layout: one single-column outer table whose cell receives the title, header and
        /// content in that order. The styles zero the margins and padding of cells, tables and
        /// paragraphs, so the only spacing comes from the explicit Margin and Padding attributes in
        /// the generated markup. #{FontSize} and #{ColumnWidth} are not replaced anywhere in this
        /// class.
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
        /// Wide layout: a title paragraph, a three-column header table for the customer and times,
        /// then a bordered table whose columns arrive through #{TableColumns} and whose rows arrive
        /// through #{Content}. BorderedTable draws the top and left edges and BorderedCell draws
        /// the right and bottom edges, so together they give every cell a full grid. The tenant
        /// footer from PrintTemplate is appended once, when this static field is initialized.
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
                                    <Paragraph xml:space='preserve'>#{VipName}</Paragraph>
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
" + PrintTemplate.TenantInfoBottomWide + @"</FlowDocument>
";

        /// <summary>
        /// Wide settlement sales list. The header comes from the VipPay record and from the first
        /// and last entries, so the list must be non-empty. Only XS, XT, SY, TY and HYZC entries
        /// produce rows; other types add neither rows nor height. A final row spans all seven
        /// columns with the entry count, and docHeight is the base height plus every row height
        /// added.
        /// </summary>
        public static string MakeJsxsWide(List<VipDz> vipDzList, DzSummaryInfo dzSummaryInfo, VipPay vipPay, out double docHeight) {
            var template = WideTemplate;
            var title = string.IsNullOrWhiteSpace(TenantInfoCache.TenantInfo.TenantName) ? "未设置店铺名称" : TenantInfoCache.TenantInfo.TenantName;
            // Six fixed widths plus one Auto column give seven columns, matching the seven header
            // cells and the base cells each row builder writes in Jsxs mode.
            string c1 = "70", c2 = "80", c3 = "160", c4 = "100", c5 = "110", c6 = "110";
            // A configured print_wide_size of "17" swaps in narrower widths; any other value keeps
            // the defaults.
            if (PrintConfig.Get("print_wide_size") == "17") {
                c1 = "55"; c2 = "65"; c3 = "100"; c4 = "70"; c5 = "75"; c6 = "55";
            }
            template = template.Replace("#{TenantName}", SecurityElement.Escape(title) + "(结算-销售单明细)");
            template = template.Replace("#{VipName}", "结算编号:" + SecurityElement.Escape(vipPay.PayCode) + "   客户:" + SecurityElement.Escape(vipPay.VipName));
            template = template.Replace("#{StartTime}", "开始时间:" + vipDzList[0].CreatedTime.GetValueOrDefault().ToString("yyyy-MM-dd HH:mm:ss"));
            template = template.Replace("#{EndTime}", "结束时间:" + vipDzList[vipDzList.Count - 1].CreatedTime.GetValueOrDefault().ToString("yyyy-MM-dd HH:mm:ss"));
            template = template.Replace("#{PrintTime}", "打印时间:" + TimeInterval.GetInstance().CurrentTime().ToString("yyyy-MM-dd HH:mm:ss"));
            // The column definitions are injected as text, so each wide layout gets its own column
            // count from the same WideTemplate.
            template = template.Replace("#{TableColumns}", "                        <Table.Columns>\n                            <TableColumn Width='" + c1 + "' />\n                            <TableColumn Width='" + c2 + "' />\n                            <TableColumn Width='" + c3 + "' />\n                            <TableColumn Width='" + c4 + "' />\n                            <TableColumn Width='" + c5 + "' />\n                            <TableColumn Width='" + c6 + "' />\n                            <TableColumn Width='Auto' />\n                        </Table.Columns>\n");
            // The bold header row adds nothing to height. Only the rows from the loop and the
            // closing count row are summed.
            var tbody =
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
            // height accumulates the row estimates, and rowHeight is reused as the out target of
            // each sale call.
            double height = 0;
            double rowHeight = 0;
            // Dispatch is on the raw code string. Sale and return entries report their own height;
            // basket and expense entries each add one WideRowHeight.
            foreach (var vipDz in vipDzList) {
                if (vipDz.DocumentType == "XS") {
                    tbody += MakeSaleProductWide(vipDz, Jsxs, out rowHeight);
                    height += rowHeight;
                }
                else if (vipDz.DocumentType == "XT") {
                    tbody += MakeSaleProductWide(vipDz, Jsxs, out rowHeight);
                    height += rowHeight;
                }
                else if (vipDz.DocumentType == "SY") {
                    tbody += MakeBasketWide(vipDz, Jsxs);
                    height += WideRowHeight;
                }
                else if (vipDz.DocumentType == "TY") {
                    tbody += MakeBasketWide(vipDz, Jsxs);
                    height += WideRowHeight;
                }
                else if (vipDz.DocumentType == "HYZC") {
                    tbody += MakeVipZcWide(vipDz, Jsxs);
                    height += WideRowHeight;
                }
            }
            // The count row spans all seven columns and adds one more WideRowHeight.
            tbody += @"                            <TableRow>
                                <TableCell Style='{StaticResource BorderedCell}' ColumnSpan='7'>
                                    <Paragraph TextAlignment='Left'>  单数:" + dzSummaryInfo.Count + @"</Paragraph>
                                </TableCell>
                            </TableRow>
";
            height += WideRowHeight;
            template = template.Replace("#{Content}", tbody);
            template = PrintTemplate.MakeTenantInfoWide(template, 0);
            // Example: two sale entries of 3 rows each, one basket entry and the count row make 8
            // rows, so docHeight = 110 + 8×24.11 = 302.88.
            docHeight = WideBasicHeight + height;
            return template;
        }

        /// <summary>
        /// Wide full bill with nine columns: the seven base ones plus the settlement amount and the
        /// running balance. Besides sale, basket and expense entries, it also renders settlement,
        /// recharge and refund types through MakeJsWide. After the rows, it stores the closing
        /// balance in dzSummaryInfo.LjMoney, which changes the caller's object, and appends the
        /// totals block from MakeTotalWide.
        /// </summary>
        public static string MakeQbzdWide(List<VipDz> vipDzList, Vip vip, DzSummaryInfo dzSummaryInfo, out double docHeight) {
            var template = WideTemplate;
            var title = string.IsNullOrWhiteSpace(TenantInfoCache.TenantInfo.TenantName) ? "未设置店铺名称" : TenantInfoCache.TenantInfo.TenantName;
            // Eight fixed widths plus Auto give nine columns, matching the nine header cells and
            // the nine cells each Qbzd row writes.
            string c1 = "60", c2 = "90", c3 = "110", c4 = "65", c5 = "75", c6 = "75", c7 = "85", c8 = "85";
            if (PrintConfig.Get("print_wide_size") == "17") {
                c1 = "50"; c2 = "60"; c3 = "90"; c4 = "45"; c5 = "50"; c6 = "45"; c7 = "55"; c8 = "55";
            }
            template = template.Replace("#{TenantName}", SecurityElement.Escape(title) + "(全部账单)");
            template = template.Replace("#{VipName}", "客户:" + SecurityElement.Escape(vip.VipName));
            template = template.Replace("#{StartTime}", "开始时间:" + vipDzList[0].CreatedTime.GetValueOrDefault().ToString("yyyy-MM-dd HH:mm:ss"));
            template = template.Replace("#{EndTime}", "结束时间:" + vipDzList[vipDzList.Count - 1].CreatedTime.GetValueOrDefault().ToString("yyyy-MM-dd HH:mm:ss"));
            template = template.Replace("#{PrintTime}", "打印时间:" + TimeInterval.GetInstance().CurrentTime().ToString("yyyy-MM-dd HH:mm:ss"));
            template = template.Replace("#{TableColumns}", "                        <Table.Columns>\n                            <TableColumn Width='" + c1 + "' />\n                            <TableColumn Width='" + c2 + "' />\n                            <TableColumn Width='" + c3 + "' />\n                            <TableColumn Width='" + c4 + "' />\n                            <TableColumn Width='" + c5 + "' />\n                            <TableColumn Width='" + c6 + "' />\n                            <TableColumn Width='" + c7 + "' />\n                            <TableColumn Width='" + c8 + "' />\n                            <TableColumn Width='Auto' />\n                        </Table.Columns>\n");
            var tbody =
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
            double height = 0;
            double rowHeight = 0;
            foreach (var vipDz in vipDzList) {
                if (vipDz.DocumentType == "XS") {
                    tbody += MakeSaleProductWide(vipDz, Qbzd, out rowHeight);
                    height += rowHeight;
                }
                else if (vipDz.DocumentType == "XT") {
                    tbody += MakeSaleProductWide(vipDz, Qbzd, out rowHeight);
                    height += rowHeight;
                }
                else if (vipDz.DocumentType == "SY") {
                    tbody += MakeBasketWide(vipDz, Qbzd);
                    height += WideRowHeight;
                }
                else if (vipDz.DocumentType == "TY") {
                    tbody += MakeBasketWide(vipDz, Qbzd);
                    height += WideRowHeight;
                }
                else if (vipDz.DocumentType == "HYZC") {
                    tbody += MakeVipZcWide(vipDz, Qbzd);
                    height += WideRowHeight;
                }
                else if (vipDz.DocumentType == "HYJS" || vipDz.DocumentType == "HYXDJS" || vipDz.DocumentType == "HYCZ" || vipDz.DocumentType == "HYTK") {
                    // Settlement-type entries report one or two rows through rowHeight, depending
                    // on whether a round-off row exists.
                    tbody += MakeJsWide(vipDz, out rowHeight);
                    height += rowHeight;
                }
            }
            // The closing balance is the last entry's BalanceAfter with its sign flipped; for
            // example, BalanceAfter -250.00 sets LjMoney to 250.00. It must be set before
            // MakeTotalWide reads it for the grand total row.
            dzSummaryInfo.LjMoney = -(vipDzList[vipDzList.Count - 1].BalanceAfter.GetValueOrDefault());
            // MakeTotalWide reports its row count through rowHeight, reusing the variable the loop
            // used.
            tbody += MakeTotalWide(dzSummaryInfo, Qbzd, out rowHeight);
            height += rowHeight;
            template = template.Replace("#{Content}", tbody);
            template = PrintTemplate.MakeTenantInfoWide(template, 0);
            docHeight = WideBasicHeight + height;
            return template;
        }

        /// <summary>
        /// Wide credit bill with eight columns: the seven base ones plus the outstanding credit.
        /// The rows come from the same helpers in Sqzd mode, which write each entry's credit
        /// figure. It ends with a totals row showing quantity, weight, total money and total credit
        /// from dzSummaryInfo.
        /// </summary>
        public static string MakeSqzdWide(List<VipDz> vipDzList, Vip vip, DzSummaryInfo dzSummaryInfo, out double docHeight) {
            var template = WideTemplate;
            var title = string.IsNullOrWhiteSpace(TenantInfoCache.TenantInfo.TenantName) ? "未设置店铺名称" : TenantInfoCache.TenantInfo.TenantName;
            // Seven fixed widths plus Auto give the eight columns that the header and the Sqzd
            // rows use.
            string c1 = "70", c2 = "80", c3 = "110", c4 = "90", c5 = "90", c6 = "90", c7 = "100";
            if (PrintConfig.Get("print_wide_size") == "17") {
                c1 = "55"; c2 = "65"; c3 = "100"; c4 = "50"; c5 = "55"; c6 = "55"; c7 = "60";
            }
            template = template.Replace("#{TenantName}", SecurityElement.Escape(title) + "(赊欠账单)");
            template = template.Replace("#{VipName}", "客户:" + SecurityElement.Escape(vip.VipName));
            template = template.Replace("#{StartTime}", "开始时间:" + vipDzList[0].CreatedTime.GetValueOrDefault().ToString("yyyy-MM-dd HH:mm:ss"));
            template = template.Replace("#{EndTime}", "结束时间:" + vipDzList[vipDzList.Count - 1].CreatedTime.GetValueOrDefault().ToString("yyyy-MM-dd HH:mm:ss"));
            template = template.Replace("#{PrintTime}", "打印时间:" + TimeInterval.GetInstance().CurrentTime().ToString("yyyy-MM-dd HH:mm:ss"));
            template = template.Replace("#{TableColumns}", "                        <Table.Columns>\n                            <TableColumn Width='" + c1 + "' />\n                            <TableColumn Width='" + c2 + "' />\n                            <TableColumn Width='" + c3 + "' />\n                            <TableColumn Width='" + c4 + "' />\n                            <TableColumn Width='" + c5 + "' />\n                            <TableColumn Width='" + c6 + "' />\n                            <TableColumn Width='" + c7 + "' />\n                            <TableColumn Width='Auto' />\n                        </Table.Columns>\n");
            var tbody =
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
            double height = 0;
            double rowHeight = 0;
            foreach (var vipDz in vipDzList) {
                if (vipDz.DocumentType == "XS") {
                    tbody += MakeSaleProductWide(vipDz, Sqzd, out rowHeight);
                    height += rowHeight;
                }
                else if (vipDz.DocumentType == "XT") {
                    tbody += MakeSaleProductWide(vipDz, Sqzd, out rowHeight);
                    height += rowHeight;
                }
                else if (vipDz.DocumentType == "SY") {
                    tbody += MakeBasketWide(vipDz, Sqzd);
                    height += WideRowHeight;
                }
                else if (vipDz.DocumentType == "TY") {
                    tbody += MakeBasketWide(vipDz, Sqzd);
                    height += WideRowHeight;
                }
                else if (vipDz.DocumentType == "HYZC") {
                    tbody += MakeVipZcWide(vipDz, Sqzd);
                    height += WideRowHeight;
                }
            }
            // The totals row has eight cells, with empty cells wherever a total does not apply, so
            // it stays aligned with the grid.
            tbody += @"                            <TableRow>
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
                                    <Paragraph TextAlignment='Right'>" + dzSummaryInfo.ProductCountAsString + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>" + dzSummaryInfo.ProductWeightAsString + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'></Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>" + MathCalculateUtil.RoundAsStringWithDecimalExactly(dzSummaryInfo.TotalMoney, 2) + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>" + MathCalculateUtil.RoundAsStringWithDecimalExactly(dzSummaryInfo.QkMoney, 2) + @"</Paragraph>
                                </TableCell>
                            </TableRow>
";
            height += WideRowHeight;
            template = template.Replace("#{Content}", tbody);
            template = PrintTemplate.MakeTenantInfoWide(template, 0);
            docHeight = WideBasicHeight + height;
            return template;
        }
        /// <summary>
        /// Flattens one sale or return entry into WideItem rows. Each product gives a main row, an
        /// optional extra-charge row and an optional basket row; these are followed by basket items
        /// without a product and then expense items. In Qbzd mode a running balance is carried
        /// across these rows. The rows are then rendered with mode-specific trailing cells, and
        /// their estimated height is reported through rowHeight.
        /// </summary>
        private static string MakeSaleProductWide(VipDz vipDz, string djlx, out double rowHeight) {
            var day = vipDz.CreatedTime.GetValueOrDefault().ToString("MM-dd");
            var documentTypeEnum = DocumentTypeEnum.FromCode(vipDz.DocumentType);
            var docName = documentTypeEnum.Name + "单";

            // Return entries label their per-product basket rows as returns; every other type uses
            // the deposit label.
            var bt = "押筐";
            if (documentTypeEnum == DocumentTypeEnum.XT) {
                bt = "退筐";
            }
            System.Text.StringBuilder tbody = new System.Text.StringBuilder();
            // Counts the extra and basket rows whose combined label is longer than nine
            // characters. Each such row is treated as wrapping and adds WideRowWrapHeight.
            int WrapLineExtraRowsCount = 0;
            List<WideItem> wis = new List<WideItem>();
            // The running balance starts from the balance before this entry with its sign flipped;
            // for example, BalanceBefore -100.00 starts lj at 100.00. Each row's money is then
            // added to it.
            var lj = (-vipDz.BalanceBefore.GetValueOrDefault());
            if (vipDz.ProductList != null) {
                foreach (var p in vipDz.ProductList) {
                    // A zero count or weight prints as an empty cell, through DecimalToString.
                    var productCount = DecimalToString(p.ProductCount.GetValueOrDefault(), true);
                    var productWeight = DecimalToString(p.ProductWeight.GetValueOrDefault(), true);
                    var money = p.RealMoney.GetValueOrDefault();
                    var p1 = new WideItem {
                        CreatedTime = day, DocumentType = docName, ProductName = p.ProductName, ProductCount = productCount,
                        ProductWeight = productWeight, ProductPrice = MathCalculateUtil.RoundAsStringWithDecimalExactly(p.ProductPrice.GetValueOrDefault(), 2),
                        ProductMoney = MathCalculateUtil.RoundAsStringWithDecimalExactly(money, 2),
                        QkMoney = MathCalculateUtil.RoundAsStringWithDecimalExactly(vipDz.QkMoney.GetValueOrDefault() - vipDz.QkPaidMoney.GetValueOrDefault(), 2)
                    };
                    // In full-bill mode each row shows lj after adding its own money and leaves
                    // the settlement cell blank. For example, starting from 100.00, a product of
                    // 50.00 gives 150.00.
                    if (djlx == Qbzd) {
                        lj += (money);
                        p1.JsMoney = "";
                        p1.Lj = MathCalculateUtil.RoundAsStringWithDecimalExactly(lj, 2);
                    }
                    wis.Add(p1);

                    if (p.ExtraCount.GetValueOrDefault() != 0) {
                        // money is reassigned so that the running balance adds the extra-charge
                        // amount and not the product amount again.
                        money = p.ExtraMoney.GetValueOrDefault();
                        var p2 = new WideItem {
                            CreatedTime = day, DocumentType = docName,
                            ProductName = TenantConfig.GetExtraName() + "(" + p.ProductName + ")",
                            ProductCount = DecimalToString(Math.Abs(p.ExtraCount.GetValueOrDefault()), true),
                            ProductPrice = MathCalculateUtil.RoundAsStringWithDecimalExactly(p.ExtraPrice.GetValueOrDefault(), 2),
                            ProductMoney = MathCalculateUtil.RoundAsStringWithDecimalExactly(money, 2)
                        };
                        if (djlx == Qbzd) {
                            lj += (money);
                            p2.JsMoney = "";
                            p2.Lj = MathCalculateUtil.RoundAsStringWithDecimalExactly(lj, 2);
                        }
                        wis.Add(p2);
                        // The wrap test measures the label and product name without the
                        // parentheses, so a combined length of ten or more counts as one wrapped
                        // row.
                        if ((TenantConfig.GetExtraName() + p.ProductName).Length > 9) {
                            WrapLineExtraRowsCount++;
                        }
                    }

                    if (p.BasketCount.GetValueOrDefault() != 0) {
                        money = p.BasketMoney.GetValueOrDefault();
                        var p3 = new WideItem {
                            CreatedTime = day, DocumentType = docName,
                            ProductName = bt + "(" + p.ProductName + ")",
                            ProductCount = DecimalToString(p.BasketCount.GetValueOrDefault(), true),
                            ProductPrice = MathCalculateUtil.RoundAsStringWithDecimalExactly(p.BasketPrice.GetValueOrDefault(), 2),
                            ProductMoney = MathCalculateUtil.RoundAsStringWithDecimalExactly(money, 2)
                        };
                        if (djlx == Qbzd) {
                            lj += (money);
                            p3.JsMoney = "";
                            p3.Lj = MathCalculateUtil.RoundAsStringWithDecimalExactly(lj, 2);
                        }
                        wis.Add(p3);
                        if ((bt + p.ProductName).Length > 9) {
                            WrapLineExtraRowsCount++;
                        }
                    }
                }
            }
            if (vipDz.BasketItemList != null) {
                foreach (var p in vipDz.BasketItemList) {
                    // Only basket items without a ProductId get a row here, and the label is fixed
                    // to the return text whatever the entry type.
                    if (!string.IsNullOrWhiteSpace(p.ProductId)) {
                        continue;
                    }
                    var money = p.BasketMoney.GetValueOrDefault();
                    var p1 = new WideItem {
                        CreatedTime = day, DocumentType = docName,
                        ProductName = "退筐",
                        ProductCount = DecimalToString(p.BasketCount.GetValueOrDefault(), true),
                        ProductPrice = MathCalculateUtil.RoundAsStringWithDecimalExactly(p.BasketPrice.GetValueOrDefault(), 2),
                        ProductMoney = MathCalculateUtil.RoundAsStringWithDecimalExactly(money, 2)
                    };
                    if (djlx == Qbzd) {
                        lj += (money);
                        p1.JsMoney = "";
                        p1.Lj = MathCalculateUtil.RoundAsStringWithDecimalExactly(lj, 2);
                    }
                    wis.Add(p1);
                }
            }
            // Expense rows carry only a name and money, so their count, weight and price cells
            // stay empty.
            if (vipDz.VipSzItemList != null) {
                foreach (var p in vipDz.VipSzItemList) {
                    var money = p.SzMoney.GetValueOrDefault();
                    var p1 = new WideItem {
                        CreatedTime = day, DocumentType = docName,
                        ProductName = p.SzTypeName,
                        ProductMoney = MathCalculateUtil.RoundAsStringWithDecimalExactly(money, 2)
                    };
                    if (djlx == Qbzd) {
                        lj += (money);
                        p1.JsMoney = "";
                        p1.Lj = MathCalculateUtil.RoundAsStringWithDecimalExactly(lj, 2);
                    }
                    wis.Add(p1);
                }
            }
            // The last row is overwritten: its settlement cell gets MinusMoney (blank when zero),
            // and its balance is taken directly from -BalanceAfter instead of the running sum.
            // This needs at least one row; an entry with no products, no product-free baskets and
            // no expense items leaves wis empty, and index -1 throws.
            if (djlx == Qbzd) {
                wis[wis.Count - 1].JsMoney = vipDz.MinusMoney.GetValueOrDefault() == 0 ? string.Empty : MathCalculateUtil.RoundAsStringWithDecimalExactly(vipDz.MinusMoney.GetValueOrDefault(), 2);
                wis[wis.Count - 1].Lj = MathCalculateUtil.RoundAsStringWithDecimalExactly(-vipDz.BalanceAfter.GetValueOrDefault(), 2);
            }
            // ix numbers the rows from 1, so the Sqzd credit cell is filled on the first row only.
            int ix = 1;
            foreach (var wi in wis) {
                tbody.Append(@"                            <TableRow>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>" + wi.CreatedTime + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>" + wi.DocumentType + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>" + SecurityElement.Escape(wi.ProductName) + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>" + wi.ProductCount + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>" + wi.ProductWeight + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>" + wi.ProductPrice + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>" + wi.ProductMoney + @"</Paragraph>
                                </TableCell>
");
                // Sqzd adds one cell per row, the credit on row 1 and an empty cell after that,
                // keeping eight cells per row.
                if (djlx == Sqzd) {
                    if (ix == 1) {
                        tbody.Append(@"                        <TableCell Style='{StaticResource BorderedCell}' >
                                    <Paragraph TextAlignment='Right'>" + wi.QkMoney + @"</Paragraph>
                                </TableCell>
");
                    }
                    else {
                        tbody.Append(@"                         <TableCell Style='{StaticResource BorderedCell}' >
                                </TableCell>
");
                    }
                }
                else if (djlx == Qbzd) {
                    tbody.Append(@"                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>" + wi.JsMoney + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>" + wi.Lj + @"</Paragraph>
                                </TableCell>
");
                }
                tbody.Append(@"                            </TableRow>
");
                ix++;
            }
            // Example: 4 rows with one wrapped label give 4×24.11 + 17.1 = 113.54.
            rowHeight = wis.Count * WideRowHeight + WrapLineExtraRowsCount * WideRowWrapHeight;
            return tbody.ToString();
        }

        /// <summary>
        /// Emits one row per basket item of a deposit or return entry, labelled with the type name
        /// and with an empty weight cell. Unlike the sale builder, Sqzd mode writes the credit cell
        /// on every row. In Qbzd mode the running balance and the last-row override work as in
        /// MakeSaleProductWide.
        /// </summary>
        private static string MakeBasketWide(VipDz vipDz, string djlx) {
            var day = vipDz.CreatedTime.GetValueOrDefault().ToString("MM-dd");
            var documentTypeEnum = DocumentTypeEnum.FromCode(vipDz.DocumentType);
            var docName = documentTypeEnum.Name + "单";

            string tbody = string.Empty;
            List<WideItem> wis = new List<WideItem>();
            // The running balance starts from -BalanceBefore (for example, -40.00 starts at
            // 40.00), and each item's money is added.
            var lj = (-vipDz.BalanceBefore.GetValueOrDefault());
            if (vipDz.BasketItemList != null) {
                foreach (var p in vipDz.BasketItemList) {
                    var money = p.BasketMoney.GetValueOrDefault();
                    var p1 = new WideItem {
                        CreatedTime = day, DocumentType = docName, ProductName = documentTypeEnum.Name, ProductCount = DecimalToString(p.BasketCount.GetValueOrDefault(), true),
                        ProductPrice = MathCalculateUtil.RoundAsStringWithDecimalExactly(p.BasketPrice.GetValueOrDefault(), 2),
                        ProductMoney = MathCalculateUtil.RoundAsStringWithDecimalExactly(money, 2),
                        QkMoney = MathCalculateUtil.RoundAsStringWithDecimalExactly(vipDz.QkMoney.GetValueOrDefault() - vipDz.QkPaidMoney.GetValueOrDefault(), 2)
                    };
                    if (djlx == Qbzd) {
                        lj += (money);
                        p1.JsMoney = "";
                        p1.Lj = MathCalculateUtil.RoundAsStringWithDecimalExactly(lj, 2);
                    }
                    wis.Add(p1);
                }
            }
            // The last row takes MinusMoney and -BalanceAfter. With a null or empty
            // BasketItemList, wis is empty and indexing it throws.
            if (djlx == Qbzd) {
                wis[wis.Count - 1].JsMoney = vipDz.MinusMoney.GetValueOrDefault() == 0 ? string.Empty :
                    MathCalculateUtil.RoundAsStringWithDecimalExactly(vipDz.MinusMoney.GetValueOrDefault(), 2);
                wis[wis.Count - 1].Lj = MathCalculateUtil.RoundAsStringWithDecimalExactly(-vipDz.BalanceAfter.GetValueOrDefault(), 2);
            }

            int ix = 1;
            foreach (var wi in wis) {
                tbody += @"                            <TableRow>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>" + wi.CreatedTime + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>" + wi.DocumentType + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>" + wi.ProductName + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>" + wi.ProductCount + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'></Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>" + wi.ProductPrice + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>" + wi.ProductMoney + @"</Paragraph>
                                </TableCell>
";
                if (djlx == Sqzd) {
                    tbody += @"                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>" + wi.QkMoney + @"</Paragraph>
                                </TableCell>
";
                }
                else if (djlx == Qbzd) {
                    tbody += @"                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>" + wi.JsMoney + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>" + wi.Lj + @"</Paragraph>
                                </TableCell>
";
                }
                tbody += @"                            </TableRow>
";

                ix++;
            }
            return tbody;
        }

        /// <summary>
        /// Always emits exactly one row for an expense entry. The loop copies each item's name and
        /// money into one VipSzItem, so only the last item's values remain; with a null or empty
        /// list, the name and money keep their defaults. The money is printed through
        /// SzMoneyAsString of that VipSzItem.
        /// </summary>
        private static string MakeVipZcWide(VipDz vipDz, string djlx) {
            var day = vipDz.CreatedTime.GetValueOrDefault().ToString("MM-dd");
            var documentTypeEnum = DocumentTypeEnum.FromCode(vipDz.DocumentType);
            var docName = documentTypeEnum.Name + "单";

            var vipSzItem = new VipSzItem();
            if (vipDz.VipSzItemList != null) {
                foreach (var p in vipDz.VipSzItemList) {
                    vipSzItem.SzTypeName = p.SzTypeName;
                    vipSzItem.SzMoney = p.SzMoney;
                }
            }
            var tbody = @"                            <TableRow>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>" + day + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>" + docName + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>" + SecurityElement.Escape(vipSzItem.SzTypeName) + @"</Paragraph>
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
                                    <Paragraph TextAlignment='Right'>" + vipSzItem.SzMoneyAsString + @"</Paragraph>
                                </TableCell>
";
            // Sqzd adds the entry's unpaid credit. Qbzd adds MinusMoney (blank when zero) and the
            // balance -BalanceAfter; no running sum is needed because there is only one row.
            if (djlx == Sqzd) {
                tbody += @"                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>" + MathCalculateUtil.RoundAsStringWithDecimalExactly(vipDz.QkMoney.GetValueOrDefault() - vipDz.QkPaidMoney.GetValueOrDefault(), 2) + @"</Paragraph>
                                </TableCell>
";
            } else if (djlx == Qbzd) {
                tbody += @"                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>" + (vipDz.MinusMoney.GetValueOrDefault() == 0 ? string.Empty :
                             MathCalculateUtil.RoundAsStringWithDecimalExactly(vipDz.MinusMoney.GetValueOrDefault(), 2)) + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>" +
                         MathCalculateUtil.RoundAsStringWithDecimalExactly(-vipDz.BalanceAfter.GetValueOrDefault(), 2) + @"</Paragraph>
                                </TableCell>
";
            }
            tbody += @"                            </TableRow>
";

            return tbody;
        }

        /// <summary>
        /// Builds the rows for a settlement, recharge or refund entry in the full bill: an optional
        /// round-off row, then the payment row named by the pay modes. The product columns stay
        /// empty; amounts go in the settlement column and the running balance in the last column.
        /// It always writes nine cells, which matches only the Qbzd layout that calls it.
        /// </summary>
        private static string MakeJsWide(VipDz vipDz, out double height) {
            var day = vipDz.CreatedTime.GetValueOrDefault().ToString("MM-dd");
            var documentTypeEnum = DocumentTypeEnum.FromCode(vipDz.DocumentType);
            var docName = documentTypeEnum.Name + "单";
            string tbody = string.Empty;
            // i counts rows for the height: 1, or 2 when a round-off row exists.
            int i = 1;
            // HYXDJS is relabelled with the fixed settlement name instead of its enum name plus
            // the document suffix.
            if (vipDz.DocumentType == "HYXDJS") {
                docName = "结算单";
            }
            List<WideItem> wis = new List<WideItem>();
            var lj = (-vipDz.BalanceBefore.GetValueOrDefault());
            // The round-off lowers the balance before the payment does. Example: BalanceBefore
            // -500.00 starts lj at 500.00, MlMoney 0.50 brings it to 499.50, and PayMoney 499.50
            // brings it to 0.00.
            if (vipDz.MlMoney.GetValueOrDefault() != 0) {
                var w1 = new WideItem {
                    CreatedTime = day, DocumentType = docName, ProductName = "抹零",
                    JsMoney = MathCalculateUtil.RoundAsStringWithDecimalExactly(vipDz.MlMoney.GetValueOrDefault(), 2)
                };
                lj -= vipDz.MlMoney.GetValueOrDefault();
                w1.Lj = MathCalculateUtil.RoundAsStringWithDecimalExactly(lj, 2);
                wis.Add(w1);
                i++;
            }
            // The payment row is always present, even when PayMoney is zero, so the entry yields
            // at least one row.
            var w = new WideItem {
                CreatedTime = day, DocumentType = docName, ProductName = vipDz.PayModesAsString,
                JsMoney = MathCalculateUtil.RoundAsStringWithDecimalExactly(vipDz.PayMoney.GetValueOrDefault(), 2)
            };
            lj -= vipDz.PayMoney.GetValueOrDefault();
            w.Lj = MathCalculateUtil.RoundAsStringWithDecimalExactly(lj, 2);
            wis.Add(w);

            int ix = 1;
            foreach (var wi in wis) {
                tbody += @"                            <TableRow>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>" + wi.CreatedTime + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>" + wi.DocumentType + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>" + wi.ProductName + @"</Paragraph>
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
                                    <Paragraph TextAlignment='Right'>" + wi.JsMoney + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>" + wi.Lj + @"</Paragraph>
                                </TableCell>
                            </TableRow>
";
                ix++;
            }
            // The height is one WideRowHeight per row; for example, 2 rows give 48.22.
            height = i * WideRowHeight;
            return tbody;
        }

        /// <summary>
        /// Builds the totals block for the full bill: optional rows for products, extra charges,
        /// basket deposits net of returns, expenses and historical credit, then a grand total row
        /// holding LjMoney. Each row added increments rowCount, and height is rowCount ×
        /// WideRowHeight. For example, the product row plus the final row give 2×24.11 = 48.22.
        /// </summary>
        private static string MakeTotalWide(DzSummaryInfo dzSummaryInfo, string djlx, out double height) {
            string tbody = string.Empty;
            int rowCount = 0;
            if (!string.IsNullOrWhiteSpace(dzSummaryInfo.ProductCountAsString) || !string.IsNullOrWhiteSpace(dzSummaryInfo.ProductWeightAsString)) {
                var w = string.Empty;
                if (!string.IsNullOrWhiteSpace(dzSummaryInfo.ProductWeightAsString)) {
                    // The weight cell keeps only the part before the first '/'; for example,
                    // 12.5/x gives 12.5. A non-empty weight string needs a '/', or Substring
                    // receives a length of -1 and throws.
                    w = dzSummaryInfo.ProductWeightAsString.Substring(0,
                        dzSummaryInfo.ProductWeightAsString.IndexOf('/'));
                }
                tbody += MakeTotalRowWide("合计商品", dzSummaryInfo.ProductCountAsString, w,
                    MathCalculateUtil.RoundAsStringWithDecimalExactly(dzSummaryInfo.ProductMoney, 2), djlx);
                rowCount++;
            }
            // The extra-charge total row appears only for a non-zero amount, with empty count and
            // weight cells.
            if (dzSummaryInfo.ExtraMoney != 0) {
                tbody += MakeTotalRowWide("合计附加费", string.Empty, string.Empty,
                    MathCalculateUtil.RoundAsStringWithDecimalExactly(dzSummaryInfo.ExtraMoney, 2), djlx);
                rowCount++;
            }
            // The basket totals are parsed from "count/money" strings. Both parts must exist and
            // parse, or the [1] index or Convert throws.
            if (!string.IsNullOrWhiteSpace(dzSummaryInfo.SyInfo) || !string.IsNullOrWhiteSpace(dzSummaryInfo.TyInfo)) {
                var sy = 0;
                var ty = 0;
                decimal sykt = 0;
                decimal tykt = 0;
                if (!string.IsNullOrWhiteSpace(dzSummaryInfo.SyInfo)) {
                    var tmp0 = dzSummaryInfo.SyInfo.Split('/');
                    if (tmp0.Length > 0) {
                        sy = Convert.ToInt32(tmp0[0]);
                        sykt = Convert.ToDecimal(tmp0[1]);
                    }
                }
                if (!string.IsNullOrWhiteSpace(dzSummaryInfo.TyInfo)) {
                    var tmp0 = dzSummaryInfo.TyInfo.Split('/');
                    if (tmp0.Length > 0) {
                        ty = Convert.ToInt32(tmp0[0]);
                        tykt = Convert.ToDecimal(tmp0[1]);
                    }
                }
                // The net count is deposits minus returns, and the net money subtracts the
                // absolute return amount. For example, SyInfo 5/50 and TyInfo 2/-20 give 3 and
                // 30.00.
                var jcount = sy - ty;
                var jmoney = sykt - Math.Abs(tykt);
                tbody += MakeTotalRowWide("合计押金", jcount.ToString(), string.Empty,
                    MathCalculateUtil.RoundAsStringWithDecimalExactly(jmoney, 2), djlx);
                rowCount++;
            }
            // The expense and historical-credit rows are each added only for a non-zero amount.
            if (dzSummaryInfo.ZcMoney != 0) {
                tbody += MakeTotalRowWide("合计支出", string.Empty, string.Empty,
                    MathCalculateUtil.RoundAsStringWithDecimalExactly(dzSummaryInfo.ZcMoney, 2), djlx);
                rowCount++;
            }
            if (dzSummaryInfo.QkMoney != 0) {
                tbody += MakeTotalRowWide("合计历史欠款", string.Empty, string.Empty,
                    MathCalculateUtil.RoundAsStringWithDecimalExactly(dzSummaryInfo.QkMoney, 2), djlx);
                rowCount++;
            }
            // Grand total row: seven cells here, then the Qbzd branch adds an empty settlement
            // cell and puts LjMoney in the balance cell.
            tbody += @"                            <TableRow>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'></Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>总合计</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'></Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'></Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'></Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'></Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'></Paragraph>
                                </TableCell>
";
            if (djlx == Qbzd) {
                tbody += @"                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'></Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>" + MathCalculateUtil.RoundAsStringWithDecimalExactly(dzSummaryInfo.LjMoney, 2) + @"</Paragraph>
                                </TableCell>
";
            }
            tbody += @"                            </TableRow>
";
            // Counts the grand total row, so height always covers at least one row.
            rowCount++;
            height = rowCount * WideRowHeight;
            return tbody;

        }

        /// <summary>
        /// Returns one totals row with the title in the type column and the count, weight and money
        /// in their columns; the date, name and price cells stay empty. Qbzd appends two empty
        /// cells to reach nine; any other mode leaves seven.
        /// </summary>
        private static string MakeTotalRowWide(string totalTitle, string totalCount, string totalWeight, string totalMoney, string djlx) {
            string tbody = @"                            <TableRow>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'></Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>" + totalTitle + @"                                </Paragraph>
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
            if (djlx == Qbzd) {
                tbody += @"                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'></Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'></Paragraph>
                                </TableCell>
";
            }
            tbody += @"                            </TableRow>
";
            return tbody;

        }
    }
}
