/*
 * Turns order, settlement, inventory and notice records into WPF FlowDocument XAML strings for
 * printing, using two template families: wide templates laid out as bordered grids, and narrow
 * single-column templates made of stacked section placeholders. Content methods build table rows
 * or text from a model and splice them into a template, and most of them end in MakeBzWide, which
 * fills the remark row. Tenant-info methods fill the footer from TenantInfoCache, PrintConfig and
 * PrintSettingsModel, all of which are only read here. Several inserted fragments still carry
 * layout placeholders such as #{FontSize}, #{WmCodeWidth}, #{LargeFontSize} or #{HeaderFontSize}.
 * MakeFlowDocument or MakeFlowDocumentWide therefore has to run after every fragment has been
 * spliced in.
 */
using System;
using System.Security;
using System.Text;
using ValriRa.common;
using ValriRa.common.utils;
using ValriRa.tenant.model;
using ValriRa.common.cache;
using ValriRa.print.model;
using ValriRa.vip.model;

namespace ValriRa.print.utils
{
    /// <summary>
    /// Static helpers that turn the XAML templates below into printable FlowDocument markup by
    /// plain string substitution of #{Name} placeholders. String.Replace swaps every occurrence, so
    /// a placeholder that appears twice is filled in both places. A placeholder nobody replaces is
    /// left in the markup as literal text. Data values are escaped before they are spliced in, so
    /// markup characters in them print as text.
    /// </summary>
    public static class PrintTemplate
    {
        public const double TableRowHeight = 24.11;

        //供应商结算表底部固定高度
        public const double SupplyBalanceBaseHeight = 372.407;

        //销售单底部固定高度
        public const double SaleBaseHeight = 224.42333333;
        //销售单底部固定高度(无小程序店铺码 小店收款码）
        public const double SaleBaseHeight2 = 176.21;

        //盘点单底部固定高度
        public const double InventoryBaseHeight = 200.31333333;

        /// <summary>
        /// This is the opening tag only; WrapperByLargeFontSizeRun adds the matching &lt;/Run&gt;.
        /// The #{LargeFontSize} inside it is filled by MakeFlowDocument, so any wrapped value has
        /// to pass through that method before the markup is parsed.
        /// </summary>
        public const string LargeFontSizeRun = "<Run FontSize='#{LargeFontSize}'>";


        /// <summary>
        /// Wraps p in a Run whose size MakeFlowDocument chooses later. For p = 12.5 the result is
        /// &lt;Run FontSize='#{LargeFontSize}'&gt;12.5&lt;/Run&gt;. With print_font_size 15 and
        /// isLargeFontSize true, the size becomes 25; otherwise it becomes 15, the same as the body
        /// text. p is inserted as given, so it may itself contain inline markup.
        /// </summary>
        public static string WrapperByLargeFontSizeRun(string p)
        {
            // Null, empty or whitespace-only input comes back unchanged instead of as an empty
            // Run, so an optional value can be passed without producing a stray tag.
            if (string.IsNullOrWhiteSpace(p))
                return p;
            return PrintTemplate.LargeFontSizeRun + p + "</Run>";
        }

        /// <summary>
        /// Fills the address and phone cells of TenantInfoBottomWide, which every wide template
        /// except SupplyBalanceTemplateWide appends. The phone cell takes TelPhone, not
        /// MobilePhone. The block's #{HeaderFontSize} and its two bottom column widths are left for
        /// MakeFlowDocumentWide.
        /// </summary>
        public static string MakeTenantInfoWide(string template, double width)
        {
            // The values come straight from TenantInfoCache and are escaped. A null Address
            // makes Replace remove the placeholder, leaving only "地址:".
            template = template.Replace("#{TenantAddress}", SecurityElement.Escape(TenantInfoCache.TenantInfo.Address));
            template = template.Replace("#{TenantPhone}", SecurityElement.Escape(TenantInfoCache.TenantInfo.TelPhone));
            return template;
        }

        /// <summary>
        /// Builds three-cell rows (count, unit price, total) for BasketTemplateWide; the template's
        /// summary and remark rows span three columns to match. Product code and name are not
        /// printed in this layout. ProductSummary goes into #{ProductListSummary} as given, and the
        /// remark comes from MakeBzWide, so productInfo.ZfBzInfo must be set.
        /// </summary>
        public static string MakeBasketItemListWide(string template, ProductInfo productInfo, double width)
        {
            string productListRow = "";
            // An empty PrintProductList yields an empty string. The placeholder is then removed,
            // and only the template's own rows remain. The list itself must not be null, because
            // foreach over null throws.
            foreach (PrintProduct product in productInfo.PrintProductList)
            {
                // The three values are inserted through their string form, right-aligned, in the
                // order count, unit price, total.
                productListRow += @"<TableRow>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>" + product.ProductCount + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>" + product.UnitPrice + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>" + product.TotalMoney + @"</Paragraph>
                                </TableCell>
                            </TableRow>
";
            }

            template = template.Replace("#{ProductListRow}", productListRow);
            template = template.Replace("#{ProductListSummary}", productInfo.ProductSummary);
            return MakeBzWide(template, productInfo.ZfBzInfo.Bz, productInfo.ZfBzInfo.ZfBz);
        }

        /// <summary>
        /// Builds rows for SupplyTemplateWide. Each row has six cells in the order of the template
        /// header: code, name, count, weight, unit price and total. Code and name are escaped; the
        /// other four fields are inserted through their string form. The remark row comes from
        /// MakeBzWide using productInfo.ZfBzInfo.
        /// </summary>
        public static string MakeSupplyProductListWide(string template, ProductInfo productInfo, double width, bool isGs)
        {
            string productListRow = "";
            foreach (PrintProduct product in productInfo.PrintProductList)
            {
                productListRow += @"<TableRow>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>" + SecurityElement.Escape(product.ProductCode) + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>" + SecurityElement.Escape(product.ProductName) + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>" + product.ProductCount + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>" + product.ProductWeight + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>" + product.UnitPrice + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>" + product.TotalMoney + @"</Paragraph>
                                </TableCell>
                            </TableRow>
";
            }

            // When isGs is true, one extra row spanning all six columns is appended after the
            // products, holding SummaryInfo right-aligned. When it is false, the list ends with
            // the last product and the template's remark row follows directly.
            if (isGs)
            {
                productListRow += @"<TableRow>
                                <TableCell Style='{StaticResource BorderedCell}' ColumnSpan='6'>
                                    <Paragraph TextAlignment='Right'>" + productInfo.SummaryInfo + @"</Paragraph>
                                </TableCell>
                            </TableRow>
";
            }

            template = template.Replace("#{ProductListRow}", productListRow);
            // The remark is ZfBzInfo.Bz. MakeBzWide appends ZfBz to it when ZfBz is not blank.
            return MakeBzWide(template, productInfo.ZfBzInfo.Bz, productInfo.ZfBzInfo.ZfBz);
        }

        /// <summary>
        /// 销售单、客供单等的template
        /// </summary>
        /// <param name="template"></param>
        /// <param name="productInfo"></param>
        /// <returns></returns>
        /// <param name="width"></param>
        public static string MakeSaleProductListWide(string template, ProductInfo productInfo, double width)
        {
            // The sales list is built in a fixed order: product rows, product subtotal,
            // PrintExtraList, PrintBasketList, PrintBasketList2, PrintVipSzList, basket subtotal,
            // ExtraAndZcInfo subtotal, and finally the SummaryInfo row. Every row fills the six
            // columns of SaleTemplateWide, either with six cells or with ColumnSpan values adding
            // up to six, so the bordered grid stays closed.
            string productListRow = "";
            foreach (PrintProduct product in productInfo.PrintProductList)
            {
                // A product with a non-blank GrossWeight is printed as one six-column row reading
                // 毛重:<GrossWeight> 皮重:<PeelWeight>. For example, GrossWeight 52 and PeelWeight 2
                // give 毛重:52 皮重:2. Such a product does not get the normal code/name/count row.
                if (!string.IsNullOrWhiteSpace(product.GrossWeight))
                {
                    productListRow += @"<TableRow>
                                <TableCell Style='{StaticResource BorderedCell}' ColumnSpan='6'>
                                    <Paragraph TextAlignment='Right'>毛重:" + product.GrossWeight + @" 皮重:" + product.PeelWeight + @"</Paragraph>
                                </TableCell>
                            </TableRow>
";

                    // continue stops the weight entry from also producing a normal product row
                    // below.
                    continue;
                }

                // A normal product row has the same six cells as in MakeSupplyProductListWide,
                // with code and name escaped.
                productListRow += @"<TableRow>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>" + SecurityElement.Escape(product.ProductCode) + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>" + SecurityElement.Escape(product.ProductName) + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>" + product.ProductCount + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>" + product.ProductWeight + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>" + product.UnitPrice + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>" + product.TotalMoney + @"</Paragraph>
                                </TableCell>
                            </TableRow>
";
            }

            // The product subtotal row is added only when ProductSummary has text. It is one 小计
            // label cell plus a five-column span, six columns in all.
            if (!string.IsNullOrWhiteSpace(productInfo.ProductSummary))
            {
                productListRow += @"<TableRow>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>小计</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}' ColumnSpan='5'>
                                    <Paragraph TextAlignment='Right'>" + productInfo.ProductSummary + @"</Paragraph>
                                </TableCell>
                            </TableRow>
";
            }

            // Extra items print code, name, count, unit price and total, and leave the weight cell
            // empty. The Count check reads the list, so PrintExtraList must not be null; the same
            // holds for the two basket lists and PrintVipSzList below.
            if (productInfo.PrintExtraList.Count > 0)
            {
                foreach (PrintProduct product in productInfo.PrintExtraList)
                {
                    productListRow += @"<TableRow>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>" + SecurityElement.Escape(product.ProductCode) + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>" + SecurityElement.Escape(product.ProductName) + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>" + product.ProductCount + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'></Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>" + product.UnitPrice + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>" + product.TotalMoney + @"</Paragraph>
                                </TableCell>
                            </TableRow>
";
                }
            }

            // Basket rows use the same five-value layout as the extra rows, including the empty
            // weight cell.
            if (productInfo.PrintBasketList.Count > 0)
            {
                foreach (PrintProduct product in productInfo.PrintBasketList)
                {
                    productListRow += @"<TableRow>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>" + SecurityElement.Escape(product.ProductCode) + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>" + SecurityElement.Escape(product.ProductName) + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>" + product.ProductCount + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'></Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>" + product.UnitPrice + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>" + product.TotalMoney + @"</Paragraph>
                                </TableCell>
                            </TableRow>
";

                }
            }

            // The second basket list has exactly the same row shape and follows the first one
            // directly, with no separator row between them.
            if (productInfo.PrintBasketList2.Count > 0)
            {
                foreach (PrintProduct product in productInfo.PrintBasketList2)
                {
                    productListRow += @"<TableRow>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>" + SecurityElement.Escape(product.ProductCode) + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>" + SecurityElement.Escape(product.ProductName) + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>" + product.ProductCount + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'></Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>" + product.UnitPrice + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>" + product.TotalMoney + @"</Paragraph>
                                </TableCell>
                            </TableRow>
";

                }
            }

            // VipSz entries show only code, name and total. The count, weight and unit-price cells
            // are left empty, but they are still emitted so the row keeps six cells.
            if (productInfo.PrintVipSzList.Count > 0)
            {
                foreach (PrintProduct product in productInfo.PrintVipSzList)
                {
                    productListRow += @"<TableRow>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>" + SecurityElement.Escape(product.ProductCode) + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>" + SecurityElement.Escape(product.ProductName) + @"</Paragraph>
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
                                    <Paragraph TextAlignment='Right'>" + product.TotalMoney + @"</Paragraph>
                                </TableCell>
                            </TableRow>
";

                }
            }

            // A basket subtotal row follows all extra, basket and VipSz rows, but only when
            // BasketSummary is not blank. It uses the same 小计 plus five-column layout as the
            // product subtotal.
            if (!string.IsNullOrWhiteSpace(productInfo.BasketSummary))
            {
                productListRow += @"<TableRow>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>小计</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}' ColumnSpan='5'>
                                    <Paragraph TextAlignment='Right'>" + productInfo.BasketSummary + @"</Paragraph>
                                </TableCell>
                            </TableRow>
";
            }

            // ExtraAndZcInfo gets its own 小计 row when it is not blank, placed after the basket
            // subtotal. Up to three subtotal rows can therefore appear in one list.
            if (!string.IsNullOrWhiteSpace(productInfo.ExtraAndZcInfo))
            {
                productListRow += @"<TableRow>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>小计</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}' ColumnSpan='5'>
                                    <Paragraph TextAlignment='Right'>" + productInfo.ExtraAndZcInfo + @"</Paragraph>
                                </TableCell>
                            </TableRow>
";
            }

            // Both branches append the same six-column SummaryInfo row, so the list always closes
            // with it, whatever IsGd holds.
            if (productInfo.IsGd)
            {
                productListRow += @"<TableRow>
                                <TableCell Style='{StaticResource BorderedCell}' ColumnSpan='6'>
                                    <Paragraph TextAlignment='Right'>" + productInfo.SummaryInfo + @"</Paragraph>
                                </TableCell>
                            </TableRow>
";
            }
            else
            {
                productListRow += @"<TableRow>
                                <TableCell Style='{StaticResource BorderedCell}' ColumnSpan='6'>
                                    <Paragraph TextAlignment='Right'>" + productInfo.SummaryInfo + @"</Paragraph>
                                </TableCell>
                            </TableRow>
";
            }

            // The whole row block replaces #{ProductListRow}; in SaleTemplateWide that placeholder
            // sits between the bold header row and the remark row.
            template = template.Replace("#{ProductListRow}", productListRow);
            return MakeBzWide(template, productInfo.ZfBzInfo.Bz, productInfo.ZfBzInfo.ZfBz);
        }

        /// <summary>
        /// Fills #{DescriptionRow} with 备注: followed by the remark. When zfbz has text, it is
        /// appended after a space and 作废:, so bz late and zfbz wrong item give 备注:late 作废:wrong
        /// item. The join happens before escaping, so both parts are escaped exactly once. A null
        /// bz concatenates as empty, and a null returned by Escape leaves just 备注:.
        /// </summary>
        private static string MakeBzWide(string template, string bz, string zfbz)
        {
            if (!string.IsNullOrWhiteSpace(zfbz))
            {
                bz = bz + " 作废:" + zfbz;
            }
            template = template.Replace("#{DescriptionRow}", "备注:" + SecurityElement.Escape(bz));
            return template;
        }

        /// <summary>
        /// Fills #{JsRow} of JsTemplateWide with three rows: settlement amount Je, amount Yh, and
        /// the payment row. Each amount row shows ￥ plus the value, and its third cell holds
        /// Dx.MoneyToUpper of the same value. isVipJs only switches the second row's label between
        /// 优惠金额 and 抹零金额; the amount shown is Yh in both cases.
        /// </summary>
        public static string MakeJsOrderContentWide(string template, ZfBzInfo zfBzInfo, double width, bool isVipJs)
        {
            // Each row has either three cells or one cell plus a ColumnSpan='2' cell, matching the
            // three columns the template sets from #{bodyColumn1Width}, #{bodyColumn2Width} and
            // Auto. Je, Yh, ZfTitle and Zffs are inserted through their string form, unescaped.
            string jsRow = @"<TableRow>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>结算金额</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>￥" + zfBzInfo.Je + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>" + Dx.MoneyToUpper(zfBzInfo.Je) + @"</Paragraph>
                                </TableCell>
                            </TableRow>
<TableRow>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>" + (isVipJs ? "优惠金额" : "抹零金额") + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>￥" + zfBzInfo.Yh + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>" + Dx.MoneyToUpper(zfBzInfo.Yh) + @"</Paragraph>
                                </TableCell>
                            </TableRow>
<TableRow>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>" + zfBzInfo.ZfTitle + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}' ColumnSpan='2'>
                                    <Paragraph TextAlignment='Center'>" + zfBzInfo.Zffs + @"</Paragraph>
                                </TableCell>
                            </TableRow>
";
            template = template.Replace("#{JsRow}", jsRow);
            // The remark row uses the same ZfBzInfo, so Bz, and ZfBz when present, print below the
            // amounts.
            return MakeBzWide(template, zfBzInfo.Bz, zfBzInfo.ZfBz);
        }

        /// <summary>
        /// Uses the same row shape as MakeJsOrderContentWide but has no Yh row. Je appears twice:
        /// as a ￥ amount in the 金额小写 row and as Dx.MoneyToUpper text in the 金额大写 row, each value
        /// cell spanning two columns. The third row holds the payment title and method, and the
        /// remark again comes from MakeBzWide.
        /// </summary>
        public static string MakeCzOrderContentWide(string template, ZfBzInfo zfBzInfo, double width)
        {
            string jsRow = @"<TableRow>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>金额小写</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}' ColumnSpan='2'>
                                    <Paragraph TextAlignment='Center'>￥" + zfBzInfo.Je + @"</Paragraph>
                                </TableCell>
                            </TableRow>
<TableRow>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>金额大写</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}' ColumnSpan='2'>
                                    <Paragraph TextAlignment='Center'>" + Dx.MoneyToUpper(zfBzInfo.Je) + @"</Paragraph>
                                </TableCell>
                            </TableRow>
<TableRow>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>" + zfBzInfo.ZfTitle + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}' ColumnSpan='2'>
                                    <Paragraph TextAlignment='Center'>" + zfBzInfo.Zffs + @"</Paragraph>
                                </TableCell>
                            </TableRow>
";
            template = template.Replace("#{JsRow}", jsRow);
            return MakeBzWide(template, zfBzInfo.Bz, zfBzInfo.ZfBz);
        }

        /// <summary>
        /// Fills the header of VipSzTemplateWide. The placeholder names come from the supplier
        /// layout, so the label prefix decides what prints. #{SupplyBatchCode} receives the mobile
        /// phone with 手机:, and #{SupplierNameWithCode} receives the customer name with 客户:. The
        /// labels are added here, unlike SupplyXjTemplateWide, where they are part of the template.
        /// </summary>
        public static string MakeVipSzTitle(string template, VipSz szOrder, bool isDirectly)
        {
            template = template.Replace("#{EmployeeInfo}", "职员:" + SecurityElement.Escape(szOrder.EmployeeName));
            template = template.Replace("#{SupplyBatchCode}", "手机:" + SecurityElement.Escape(szOrder.VipMobilePhone));
            template = template.Replace("#{SupplierNameWithCode}", "客户:" + SecurityElement.Escape(szOrder.VipName));
            // A null RecordedTime falls back to default(DateTime), the DateTime minimum value,
            // which then prints in this cell. The same default is passed to
            // PrintUtils.MakePrintTime below.
            template = template.Replace("#{CreatedTime}", "录入:" + szOrder.RecordedTime.GetValueOrDefault().ToString("yyyy-MM-dd HH:mm:ss"));
            template = template.Replace("#{OrderCode}", "单号:" + SecurityElement.Escape(szOrder.SzCode));
            // PrintUtils.IsZf(DocumentType) supplies the third argument. RejectedTime is passed
            // with the same null-to-default rule as RecordedTime.
            template = template.Replace("#{PrintTime}", "打印:"
                + PrintUtils.MakePrintTime(isDirectly, szOrder.RecordedTime.GetValueOrDefault(), PrintUtils.IsZf(szOrder.DocumentType), szOrder.RejectedTime.GetValueOrDefault()));

            return template;
        }

        /// <summary>
        /// Builds the three #{SzRow} rows for VipSzTemplateWide: type name, amount and payment
        /// mode. The remark is then filled through MakeBzWide.
        /// </summary>
        public static string MakeVipSzOrderContentWide(string template, VipSz szOrder, double width)
        {
            // The sign is dropped before rounding to two places, so an SzMoney of -35.5 is printed
            // from 35.5, and a null SzMoney counts as 0. One string feeds both the ￥ cell and
            // Dx.MoneyToUpper, so the two cells always come from the same value.
            string szMoney = MathCalculateUtil.RoundAsStringWithDecimalExactly(Math.Abs(szOrder.SzMoney.GetValueOrDefault()), 2);
            string szRow = @"<TableRow>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>支出名称</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}' ColumnSpan='2'>
                                    <Paragraph TextAlignment='Center'>" + SecurityElement.Escape(szOrder.SzTypeName) + @"</Paragraph>
                                </TableCell>
                            </TableRow>
<TableRow>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>金额</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>￥" + szMoney + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>" + Dx.MoneyToUpper(szMoney) + @"</Paragraph>
                                </TableCell>
                            </TableRow>
<TableRow>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>支付方式</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}' ColumnSpan='2'>
                                    <Paragraph TextAlignment='Center'>" + szOrder.PayModeAsString + @"</Paragraph>
                                </TableCell>
                            </TableRow>
";
            template = template.Replace("#{SzRow}", szRow);
            string desc = szOrder.Description;
            // For IsBd orders the remark is prefixed with (补:MM-dd), taken from CreatedTime with
            // month and day as two digits each. A null Description leaves just that prefix.
            if (szOrder.IsBd)
            {
                desc = "(补:" + szOrder.CreatedTime.GetValueOrDefault().ToString("MM-dd") + ")" + szOrder.Description;
            }
            // A rejection note is built only when PrintUtils.IsZf accepts the document type.
            // Otherwise null is passed, and MakeBzWide prints the remark alone.
            return MakeBzWide(template, desc,
              PrintUtils.IsZf(szOrder.DocumentType) ? PrintUtils.MakeZfBz(szOrder.RejectedEmployeeName, szOrder.RejectedTime.GetValueOrDefault(), szOrder.RejectedDescription) : null);
        }

        /// <summary>
        /// Follows the same layout and remark rules as MakeVipSzOrderContentWide, but for SzOrder.
        /// PayMoney is made positive and rounded the same way, and ZFFS fills the payment cell.
        /// </summary>
        public static string MakeSzOrderContentWide(string template, ValriRa.sz.model.SzOrder szOrder, double width)
        {
            string szMoney = MathCalculateUtil.RoundAsStringWithDecimalExactly(Math.Abs(szOrder.PayMoney.GetValueOrDefault()), 2);
            // The first row's label is 收入名称 only for DocumentType SR or SRFJ. Every other type,
            // null included, gets 支出名称.
            string szRow = @"<TableRow>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>" + (((szOrder.DocumentType == "SR" || szOrder.DocumentType == "SRFJ")) ? "收入名称" : "支出名称") + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}' ColumnSpan='2'>
                                    <Paragraph TextAlignment='Center'>" + SecurityElement.Escape(szOrder.SzTypeName) + @"</Paragraph>
                                </TableCell>
                            </TableRow>
<TableRow>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>金额</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>￥" + szMoney + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>" + Dx.MoneyToUpper(szMoney) + @"</Paragraph>
                                </TableCell>
                            </TableRow>
<TableRow>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>支付方式</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}' ColumnSpan='2'>
                                    <Paragraph TextAlignment='Center'>" + szOrder.ZFFS + @"</Paragraph>
                                </TableCell>
                            </TableRow>
";

            template = template.Replace("#{SzRow}", szRow);
            string desc = szOrder.Description;
            if (szOrder.IsBd)
            {
                desc = "(补:" + szOrder.CreatedTime.GetValueOrDefault().ToString("MM-dd") + ")" + szOrder.Description;
            }
            return MakeBzWide(template, desc,
                PrintUtils.IsZf(szOrder.DocumentType) ? PrintUtils.MakeZfBz(szOrder.RejectedEmployeeName, szOrder.RejectedTime.GetValueOrDefault(), szOrder.RejectedDescription) : null);
        }

        /// <summary>
        /// Fills the header of NoticeOrderTemplateWide. A blank VipCode, or the value 0000, prints
        /// 微信: with AliasName, or with NickName when AliasName is blank. Any other VipCode prints
        /// 客户: with VipName. The employee name comes from TenantInfoCache.Employee, not from the
        /// order.
        /// </summary>
        public static string MakeNoticeOrderTitle(string template, ValriRa.noticeorder.model.NoticeOrder noticeOrder, bool isDirectly)
        {
            string vipName;
            if (string.IsNullOrWhiteSpace(noticeOrder.VipCode) || noticeOrder.VipCode == "0000")
            {
                vipName = "微信:" + SecurityElement.Escape(string.IsNullOrWhiteSpace(noticeOrder.AliasName) ? noticeOrder.NickName : noticeOrder.AliasName);
            }
            else
            {
                vipName = "客户:" + SecurityElement.Escape(noticeOrder.VipName);
            }

            // CreatedTime is given to PrintUtils.MakePrintTime as both time arguments, with false
            // as the flag between them. A null CreatedTime becomes the DateTime minimum value here
            // and in the 接收: cell.
            return template.Replace("#{VipName}", vipName)
                   .Replace("#{EmployeeName}", "职员:" + SecurityElement.Escape(TenantInfoCache.Employee.EmployeeName))
                    .Replace("#{VipMobilePhone}", "手机:" + SecurityElement.Escape(noticeOrder.VipMobilePhone))
                    .Replace("#{OrderCode}", "单号:" + SecurityElement.Escape(noticeOrder.OrderCode))
                    .Replace("#{CreatedTime}", "接收:" + noticeOrder.CreatedTime.GetValueOrDefault().ToString("yyyy-MM-dd HH:mm:ss"))
                    .Replace("#{PrintTime}", "打印:" + PrintUtils.MakePrintTime(isDirectly, noticeOrder.CreatedTime.GetValueOrDefault(), false, noticeOrder.CreatedTime.GetValueOrDefault()));
        }

        /// <summary>
        /// Fills the body of NoticeOrderTemplateWide with one five-cell row per detail, in the
        /// template header's column order: owner, batch, name, price, count or weight. It then
        /// fills the order remark and shipping address rows. MakeBzWide is not used, so the remark
        /// label is 下单备注: and no 作废: part is ever added.
        /// </summary>
        public static string MakeNoticeOrderContentWide(string template, ValriRa.noticeorder.model.NoticeOrder noticeOrder, double width)
        {
            string productListRow = string.Empty;

            foreach (ValriRa.noticeorder.model.NoticeOrderDetail detail in noticeOrder.ProductList)
            {
                // Names and codes are escaped. Price and count come from ProductPriceAsString and
                // ProductCountOrWeightAsString as given.
                productListRow += @"<TableRow>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>" + SecurityElement.Escape(detail.SupplierName) + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>" + SecurityElement.Escape(detail.SupplyBatchCode) + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>" + SecurityElement.Escape(detail.ProductName) + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>" + detail.ProductPriceAsString + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>" + detail.ProductCountOrWeightAsString + @"</Paragraph>
                                </TableCell>
                            </TableRow>
";
            }

            template = template.Replace("#{ProductListRow}", productListRow);
            // Both rows keep their labels even when Description or Address is null, because Escape
            // returns null for null and concatenation treats null as empty.
            template = template.Replace("#{DescriptionRow}", "下单备注:" + SecurityElement.Escape(noticeOrder.Description));
            template = template.Replace("#{ShippingAddressRow}", "收货地址:" + SecurityElement.Escape(noticeOrder.Address));

            return template;
        }

        /// <summary>
        /// Fills the header of InventoryTemplateWide and labels the supplier cells 货主: and 手机:. The
        /// print time is CreatedTime when isDirectly is true, and otherwise the time from
        /// TimeInterval.GetInstance().CurrentTime(). Both are formatted yyyy-MM-dd HH:mm:ss.
        /// </summary>
        public static string MakeInventoryTitle(string template, ValriRa.inventory.model.Inventory inventory, bool isDirectly)
        {
            return template.Replace("#{EmployeeInfo}", "职员:" + SecurityElement.Escape(inventory.EmployeeName))
                 .Replace("#{CreatedTime}", "录入:" + inventory.CreatedTime.GetValueOrDefault().ToString("yyyy-MM-dd HH:mm:ss"))
                  .Replace("#{OrderCode}", "单号:" + SecurityElement.Escape(inventory.InventoryCode))
                  .Replace("#{SupplierNameWithCode}", "货主:" + SecurityElement.Escape(inventory.SupplierName))
                  .Replace("#{SupplierMobilePhone}", "手机:" + SecurityElement.Escape(inventory.SupplierMobilePhone))
                  .Replace("#{PrintTime}", "打印:" + (isDirectly ? inventory.CreatedTime.GetValueOrDefault().ToString("yyyy-MM-dd HH:mm:ss") : TimeInterval.GetInstance().CurrentTime().ToString("yyyy-MM-dd HH:mm:ss")));
        }

        /// <summary>
        /// Builds the body of InventoryTemplateWide: one row per item, blank rows up to a minimum
        /// of four, and a summary line. The summary splits gains (盘盈) from losses (盘亏) by the sign
        /// of ChangedCount, gives each side its piece and weight totals and its money, and ends
        /// with the overall 盈亏金额.
        /// </summary>
        public static string MakeInventoryContentWide(string template, ValriRa.inventory.model.Inventory inventory, double width)
        {
            decimal chanyingMoney = 0;
            decimal chakuiMoney = 0;

            string productListRow = "";

            // The four totals start as null, not 0, so the summary can tell "no item of this kind"
            // apart from a zero total. A total that stays null is left out of the text entirely.
            decimal? changedCountYc = null;
            decimal? changedCountKc = null;
            decimal? changedCountWeightYc = null;
            decimal? changedCountWeightKc = null;

            foreach (ValriRa.inventory.model.InventoryItem item in inventory.ProductList)
            {
                string symbol = "";
                // Items with ChangedCount above zero count as gains; all others, zero included,
                // count as losses. SupplyMode 2 adds to the piece totals and SupplyMode 1 to the
                // weight totals. Any other mode adds to neither, but its money is still summed
                // below.
                if (item.ChangedCount > 0)
                {
                    if (item.SupplyMode == 2)
                    {
                        changedCountYc = changedCountYc.GetValueOrDefault() + item.ChangedCount;
                    }
                    else if (item.SupplyMode == 1)
                    {
                        changedCountWeightYc = changedCountWeightYc.GetValueOrDefault() + item.ChangedCount;
                    }
                    symbol = "+";
                }
                else
                {
                    if (item.SupplyMode == 2)
                    {
                        changedCountKc = changedCountKc.GetValueOrDefault() + item.ChangedCount;
                    }
                    else if (item.SupplyMode == 1)
                    {
                        changedCountWeightKc = changedCountWeightKc.GetValueOrDefault() + item.ChangedCount;
                    }
                }

                // Money is split by the same sign test, so a zero-change item's InventoryMoney
                // lands in the loss sum. A null InventoryMoney adds 0.
                if (item.ChangedCount > 0)
                {
                    chanyingMoney += item.InventoryMoney.GetValueOrDefault();
                }
                else
                {
                    chakuiMoney += item.InventoryMoney.GetValueOrDefault();
                }

                // Gains get an explicit + before the change. Losses keep the minus from their own
                // string form, and zero prints with no sign. Before, after and change are each
                // followed by item.Unit, and the money cell is rounded to two places.
                productListRow += @"<TableRow>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>" + SecurityElement.Escape(item.SupplyBatchCode) + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>" + SecurityElement.Escape(item.ProductName) + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>" + Convert.ToString(item.InventoryBefore) + item.Unit + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>" + Convert.ToString(item.InventoryAfter) + item.Unit + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>" + symbol + Convert.ToString(item.ChangedCount) + item.Unit + @"</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Right'>" + MathCalculateUtil.RoundAsStringWithDecimalExactly(item.InventoryMoney.GetValueOrDefault(), 2) + @"</Paragraph>
                                </TableCell>
                            </TableRow>
";
            }

            // Pads the table to at least four rows. With two items, rows1 is 2, so two empty rows
            // are added. With four or more items, rows1 is zero or negative and nothing is added.
            int rows = 4;
            int rows1 = rows - inventory.ProductList.Count;
            if (rows1 > 0)
            {
                for (int i = 0; i < rows1; i++)
                {
                    // Padding rows carry six empty bordered cells, so the grid lines still close
                    // across the full width.
                    productListRow += @"<TableRow>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                </TableCell>
                            </TableRow>
";
                }
            }
            template = template.Replace("#{ProductListRow}", productListRow);

            // The gain text has one of two shapes: 盘盈:3件/<weight><unit> 金额:<money> when pieces and
            // weight are both present, or 盘盈:<weight><unit> 金额:<money> when only weight is. Piece
            // counts print as absolute values without rounding. Weights are made absolute and
            // rounded to two places, and the unit comes from TenantConfig.GetProductWeightUnit().
            string summary1 = "";
            if (changedCountYc != null || changedCountWeightYc != null)
            {
                summary1 = "盘盈:";
                // The weight is appended after a slash only when a piece total exists. Without
                // pieces it stands alone. The outer test guarantees at least one of the two is
                // present.
                if (changedCountYc != null)
                {
                    summary1 += Math.Abs(changedCountYc.GetValueOrDefault()) + "件";
                    if (changedCountWeightYc != null)
                    {
                        summary1 += "/" + MathCalculateUtil.Round(Math.Abs(changedCountWeightYc.GetValueOrDefault()), 2) + TenantConfig.GetProductWeightUnit();
                    }
                }
                else
                {
                    summary1 += MathCalculateUtil.Round(Math.Abs(changedCountWeightYc.GetValueOrDefault()), 2) + TenantConfig.GetProductWeightUnit();
                }


                summary1 += " 金额:" + MathCalculateUtil.RoundAsStringWithDecimalExactly(chanyingMoney, 2);

            }

            // The loss text uses the same shape with 盘亏:. A single space is put before it only
            // when gain text exists, so the two parts never run together and a loss-only summary
            // never starts with a blank.
            string summary2 = "";
            if (changedCountKc != null || changedCountWeightKc != null)
            {
                if (summary1 != "")
                {
                    summary2 += " ";
                }
                summary2 += "盘亏:";
                if (changedCountKc != null)
                {
                    summary2 += Math.Abs(changedCountKc.GetValueOrDefault()) + "件";
                    if (changedCountWeightKc != null)
                    {
                        summary2 += "/" + MathCalculateUtil.Round(Math.Abs(changedCountWeightKc.GetValueOrDefault()), 2) + TenantConfig.GetProductWeightUnit();
                    }
                }
                else
                {
                    summary2 += MathCalculateUtil.Round(Math.Abs(changedCountWeightKc.GetValueOrDefault()), 2) + TenantConfig.GetProductWeightUnit();
                }
                // chakuiMoney is a sum of loss-side InventoryMoney values and is negated before
                // rounding, so a loss sum of -12.5 prints from 12.5.
                summary2 += " 金额:" + MathCalculateUtil.RoundAsStringWithDecimalExactly(-chakuiMoney, 2);
            }

            // The line always ends with 盈亏金额 from inventory.InventoryMoney itself, not from the
            // two sums above. With neither gain nor loss parts, the cell starts with the space
            // before 盈亏金额.
            template = template.Replace("#{InventorySummary}", summary1 + summary2 + " 盈亏金额:" + MathCalculateUtil.RoundAsStringWithDecimalExactly(inventory.InventoryMoney.GetValueOrDefault(), 2));
            // Inventory passes no rejection note, so only the remark is printed.
            return MakeBzWide(template, inventory.Description, null);
        }

        /// <summary>
        /// Picks one description by document type: rejectedDesc for types that PrintUtils.IsZf
        /// accepts, desc for all others. A blank choice returns null and never falls back to the
        /// other text. For example, a non-Zf document with a blank desc and a filled rejectedDesc
        /// yields null.
        /// </summary>
        public static string MakeDescription(string documentType, string desc, string rejectedDesc)
        {
            if (PrintUtils.IsZf(documentType))
            {
                if (!string.IsNullOrWhiteSpace(rejectedDesc))
                {
                    return rejectedDesc;
                }
            }
            else
            {
                if (!string.IsNullOrWhiteSpace(desc))
                {
                    return desc;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the image source for the 店铺小程序 code only when the print_tenant_wm_code item is
        /// on and PrintSettingsModel.IsWmCodeExist is true. It returns null in every other case,
        /// and the tenant-info builders read null as "print no image".
        /// </summary>
        public static string WmImageSource()
        {
            bool printWmCode = PrintConfig.IsPrintItem("print_tenant_wm_code");
            if (printWmCode)
            {
                if (ValriRa.settings.model.PrintSettingsModel.IsWmCodeExist)
                {
                    string wmImageSource = ValriRa.settings.model.PrintSettingsModel.WmImageSource;
                    return wmImageSource;
                }
            }

            return null;
        }

        /// <summary>
        /// Applies the same two-step check as WmImageSource, here for the print_tenant_sk_code item
        /// and the 店铺收款码 image.
        /// </summary>
        public static string SkImageSource()
        {
            bool printSkCode = PrintConfig.IsPrintItem("print_tenant_sk_code");
            if (printSkCode)
            {
                if (ValriRa.settings.model.PrintSettingsModel.IsSkCodeExist)
                {
                    string skImageSource = ValriRa.settings.model.PrintSettingsModel.SkImageSource;
                    return skImageSource;
                }
            }

            return null;
        }

        /// <summary>
        /// Produces the same structure as MakeTenantInfo, but prints fixed literal phone, telephone
        /// and address text instead of reading TenantInfoCache. It also always consults both image
        /// sources, since it has no printQrCode switch. Its images use #{FontSize} and
        /// #{WmCodeWidth} too, so the result still has to go through MakeFlowDocument.
        /// </summary>
        public static string MakeTenantInfoForTest(string template)
        {
            bool printAddress = ValriRa.print.model.PrintConfig.IsPrintItem("print_tenant_address");
            bool printMobilePhone = ValriRa.print.model.PrintConfig.IsPrintItem("print_tenant_mobile_phone");
            bool printTelPhone = ValriRa.print.model.PrintConfig.IsPrintItem("print_tenant_telephone");
            string skImageSource = SkImageSource();
            string wmImageSource = WmImageSource();

            // With nothing enabled the placeholder is removed entirely, so no top border line is
            // drawn either.
            if (!printAddress && !printMobilePhone && !printTelPhone && skImageSource == null && wmImageSource == null)
            {
                return template.Replace("#{TenantInfoRow}", "");
            }
            else
            {
                string tenantInfoRow = "<Paragraph BorderBrush='#666' BorderThickness='0 1 0 0' Margin='0 5 0 0' Padding='0 5 0 0'>";
                if (printMobilePhone)
                {
                    tenantInfoRow += @"手机:158*****666<LineBreak/>";
                }

                if (printTelPhone)
                {
                    tenantInfoRow += @"电话:010-*****999<LineBreak/>";
                }

                if (printAddress)
                {
                    tenantInfoRow += @"地址:示例市示例区示例批发市场";
                }
                tenantInfoRow += "</Paragraph>";
                if (wmImageSource != null)
                {
                    tenantInfoRow += @"<Paragraph Padding='0 5 0 0' FontSize='#{FontSize}'>店铺小程序</Paragraph>"
                                        + @"<Paragraph Padding='0 5 0 0' TextAlignment='Center'>"
                                        + @"<Image Height='#{WmCodeWidth}' Width='#{WmCodeWidth}' Stretch='Fill' Source='" + wmImageSource + @"'/>"
                                        + "</Paragraph>";
                }

                if (skImageSource != null)
                {
                    tenantInfoRow += @"<Paragraph Padding='0 5 0 0' FontSize='#{FontSize}'>店铺收款码</Paragraph>"
                                        + @"<Paragraph Padding='0 5 0 0' TextAlignment='Center'>"
                                        + @"<Image Height='#{WmCodeWidth}' Width='#{WmCodeWidth}' Stretch='Fill' Source='" + skImageSource + @"'/>"
                                        + "</Paragraph>";
                }

                return template.Replace("#{TenantInfoRow}", tenantInfoRow);
            }
        }

        /// <summary>
        /// Builds the #{TenantInfoRow} footer for the narrow templates: a top-bordered paragraph
        /// with the enabled phone, telephone and address lines, followed by optional captioned code
        /// images. printQrCode false suppresses both images whatever the settings say. The image
        /// paragraphs use #{FontSize} and #{WmCodeWidth}, which only MakeFlowDocument fills (150 at
        /// every print size), so that call must come after this one.
        /// </summary>
        public static string MakeTenantInfo(string template, bool printQrCode)
        {
            bool printAddress = ValriRa.print.model.PrintConfig.IsPrintItem("print_tenant_address");
            bool printMobilePhone = ValriRa.print.model.PrintConfig.IsPrintItem("print_tenant_mobile_phone");
            bool printTelPhone = ValriRa.print.model.PrintConfig.IsPrintItem("print_tenant_telephone");

            // Calling SkImageSource and WmImageSource only when printQrCode is true also skips
            // their PrintConfig and settings lookups.
            string skImageSource = printQrCode ? SkImageSource() : null;
            string wmImageSource = printQrCode ? WmImageSource() : null;

            // If no text item is enabled and no image source is returned, the placeholder is
            // replaced with an empty string and no bordered paragraph is emitted.
            if (!printAddress && !printMobilePhone && !printTelPhone && skImageSource == null && wmImageSource == null)
            {
                return template.Replace("#{TenantInfoRow}", "");
            }
            else
            {
                // TenantInfoCache.TenantInfo is read only on this branch, so it is not touched
                // when nothing will be printed.
                TenantInfo tenantInfo = common.cache.TenantInfoCache.TenantInfo;

                string tenantInfoRow = "<Paragraph BorderBrush='#666' BorderThickness='0 1 0 0' Margin='0 5 0 0' Padding='0 5 0 0' TextAlignment='Left'>";
                // The phone and telephone lines each end with their own LineBreak, so the address,
                // when enabled, always starts on a new line. With the address off, the paragraph
                // ends on a LineBreak.
                if (printMobilePhone)
                {
                    tenantInfoRow += @"手机:" + SecurityElement.Escape(tenantInfo.MobilePhone) + @"<LineBreak/>";
                }

                if (printTelPhone)
                {
                    tenantInfoRow += @"电话:" + SecurityElement.Escape(tenantInfo.TelPhone) + @"<LineBreak/>";
                }

                if (printAddress)
                {
                    tenantInfoRow += @"地址:" + SecurityElement.Escape(tenantInfo.Address);
                }
                tenantInfoRow += "</Paragraph>";
                // The image Source is inserted inside single quotes exactly as WmImageSource or
                // SkImageSource returned it. Each image is preceded by a caption paragraph, and
                // the 店铺小程序 image comes before the 店铺收款码 image.
                if (wmImageSource != null)
                {
                    tenantInfoRow += @"<Paragraph Padding='0 5 0 0' FontSize='#{FontSize}'>店铺小程序</Paragraph>"
                                        + @"<Paragraph Padding='0 5 0 0' TextAlignment='Center'>"
                                        + @"<Image Height='#{WmCodeWidth}' Width='#{WmCodeWidth}' Stretch='Fill' Source='" + wmImageSource + @"'/>"
                                        + "</Paragraph>";
                }

                if (skImageSource != null)
                {
                    tenantInfoRow += @"<Paragraph Padding='0 5 0 0' FontSize='#{FontSize}'>店铺收款码</Paragraph>"
                                        + @"<Paragraph Padding='0 5 0 0' TextAlignment='Center'>"
                                        + @"<Image Height='#{WmCodeWidth}' Width='#{WmCodeWidth}' Stretch='Fill' Source='" + skImageSource + @"'/>"
                                        + "</Paragraph>";
                }

                return template.Replace("#{TenantInfoRow}", tenantInfoRow);
            }
        }

        /// <summary>
        /// Fills #{TenantInfoRow} of SupplyBalanceTemplateWide with a two-column table holding the
        /// address and telephone from TenantInfoCache. These print whatever the PrintConfig items
        /// say. The table's #{HeaderFontSize} and #{BottomColumn1Width} are left for
        /// MakeFlowDocumentWide, and docHeight is 0 on return.
        /// </summary>
        public static string MakeTenantInfoForSupplyBalanceWide(string template, out double docHeight)
        {
            docHeight = 0;
            TenantInfo tenantInfo = common.cache.TenantInfoCache.TenantInfo;

            string tenantInfoRow = @"    <Table FontSize='#{HeaderFontSize}' Margin='0 0 0 0' Padding='0 2 0 0'>
        <Table.Columns>
            <TableColumn Width='#{BottomColumn1Width}' />
            <TableColumn Width='Auto' />
        </Table.Columns>
        <TableRowGroup>
            <TableRow>
                <TableCell>
                    <Paragraph>地址:#{TenantAddress}</Paragraph>
                </TableCell>
                <TableCell>
                    <Paragraph TextAlignment='Right'>电话:#{TenantPhone}</Paragraph>
                </TableCell>
            </TableRow>
        </TableRowGroup>
    </Table>
";

            // The tenant values are put into the fragment before it is spliced in, so this method
            // does not depend on MakeTenantInfoWide having run.
            tenantInfoRow = tenantInfoRow.Replace("#{TenantAddress}", SecurityElement.Escape(tenantInfo.Address)).Replace("#{TenantPhone}", SecurityElement.Escape(tenantInfo.TelPhone));

            return template.Replace("#{TenantInfoRow}", tenantInfoRow);
        }

        /// <summary>
        /// Narrow-format footer for supply balance. It prints the enabled mobile, telephone and
        /// address lines in one top-bordered paragraph, with no images, and reports through
        /// docHeight the height it added. docHeight is 3 plus 22.11 per printed line: all three
        /// lines give 69.33, mobile only gives 25.11, and with nothing enabled it stays 0.
        /// </summary>
        public static string MakeTenantInfoForSupplyBalance(string template, out double docHeight)
        {
            docHeight = 0;
            bool printAddress = ValriRa.print.model.PrintConfig.IsPrintItem("print_tenant_address");
            bool printMobilePhone = ValriRa.print.model.PrintConfig.IsPrintItem("print_tenant_mobile_phone");
            bool printTelPhone = ValriRa.print.model.PrintConfig.IsPrintItem("print_tenant_telephone");

            if (!printAddress && !printMobilePhone && !printTelPhone)
            {
                return template.Replace("#{TenantInfoRow}", "");
            }
            else
            {
                TenantInfo tenantInfo = common.cache.TenantInfoCache.TenantInfo;

                StringBuilder tenantInfoRow = new StringBuilder("<Paragraph BorderBrush='#666' BorderThickness='0 1 0 0' Margin='0 4 0 0' Padding='0 2 0 0'>");
                bool hasPre = false;
                bool hasPre2 = false;
                // The 3 is added once for the paragraph, before any line, so it counts only when
                // at least one item is enabled.
                docHeight += 3;
                if (printMobilePhone)
                {
                    hasPre = true;
                    tenantInfoRow.Append(@"手机:").Append(SecurityElement.Escape(tenantInfo.MobilePhone));
                    docHeight += 22.11;
                }

                if (printTelPhone)
                {
                    // hasPre and hasPre2 record whether a line has already been written, so a
                    // LineBreak goes only between lines, never before the first or after the last.
                    // Telephone plus address gives 电话:…<LineBreak/>地址:….
                    if (hasPre)
                    {
                        tenantInfoRow.Append(@"<LineBreak/>");
                    }
                    hasPre2 = true;
                    tenantInfoRow.Append(@"电话:").Append(SecurityElement.Escape(tenantInfo.TelPhone));
                    docHeight += 22.11;
                }

                if (printAddress)
                {
                    if (hasPre || hasPre2)
                    {
                        tenantInfoRow.Append(@"<LineBreak/>");
                    }
                    tenantInfoRow.Append(@"地址:").Append(SecurityElement.Escape(tenantInfo.Address));
                    docHeight += 22.11;
                }
                tenantInfoRow.Append("</Paragraph>");

                return template.Replace("#{TenantInfoRow}", tenantInfoRow.ToString());
            }
        }

        /// <summary>
        /// Fills the narrow-template layout placeholders from PrintConfig: font sizes from
        /// print_font_size, page and column widths from print_size, and the per-column widths
        /// #{Cw1} and up by document type. Run it after every fragment has been spliced in, because
        /// MakeTenantInfo and WrapperByLargeFontSizeRun insert placeholders that it resolves.
        /// </summary>
        public static string MakeFlowDocument(string documentType, string template, bool isLargeFontSize)
        {
            string printSize = ValriRa.print.model.PrintConfig.Get("print_size");

            string printFontSize = ValriRa.print.model.PrintConfig.Get("print_font_size");

            // print_font_size maps to body, title and large sizes: 15 gives 15/19/25, 13.5 gives
            // 13/17/23, and 12 gives 11/15/21. The large size is body plus 10 only when
            // isLargeFontSize is true, and equals the body size otherwise, so wrapped values stand
            // out only on request.
            switch (printFontSize)
            {
                case "15":
                    template = template.Replace("#{FontSize}", "15");
                    template = template.Replace("#{FontSizeTitle}", "19");

                    if (isLargeFontSize)
                    {
                        template = template.Replace("#{LargeFontSize}", "25");
                    }
                    else
                    {
                        template = template.Replace("#{LargeFontSize}", "15");
                    }
                    break;
                case "13.5":
                    template = template.Replace("#{FontSize}", "13");
                    template = template.Replace("#{FontSizeTitle}", "17");

                    if (isLargeFontSize)
                    {
                        template = template.Replace("#{LargeFontSize}", "23");
                    }
                    else
                    {
                        template = template.Replace("#{LargeFontSize}", "13");
                    }
                    break;
                case "12":
                    template = template.Replace("#{FontSize}", "11");
                    template = template.Replace("#{FontSizeTitle}", "15");

                    if (isLargeFontSize)
                    {
                        template = template.Replace("#{LargeFontSize}", "21");
                    }
                    else
                    {
                        template = template.Replace("#{LargeFontSize}", "11");
                    }
                    break;
                // Any other value, null included, is treated like 15.
                default:
                    template = template.Replace("#{FontSize}", "15");
                    template = template.Replace("#{FontSizeTitle}", "19");

                    if (isLargeFontSize)
                    {
                        template = template.Replace("#{LargeFontSize}", "25");
                    }
                    else
                    {
                        template = template.Replace("#{LargeFontSize}", "15");
                    }
                    break;
            }

            // print_size picks the page width: 1 gives 176, 2 gives 240, and anything else gives
            // 272. #{HalfColumnWidth} is always half of it, and #{HalfMargin} is a right margin of
            // that half, for example 0 0 88 0 at 176.
            if (printSize == "1")
            {
                template = template.Replace("#{ColumnWidth}", "176").Replace("#{HalfColumnWidth}", "88");
                template = template.Replace("#{WmCodeWidth}", "150").Replace("#{HalfMargin}", "0 0 88 0");

                // The sales group (XS, XT, GD and their FJ forms) gets six column widths, while PD
                // and the JH group get four. Any other documentType gets no #{Cw} values at all.
                if (documentType == "XS" || documentType == "XT"
                    || documentType == "XSFJ" || documentType == "XTFJ"
                    || documentType == "GD" || documentType == "GDFJ")
                {
                    template = template.Replace("#{Cw1}", "45").Replace("#{Cw2}", "48").Replace("#{Cw3}", "37").Replace("#{Cw4}", "44")
                        .Replace("#{Cw5}", "24").Replace("#{Cw6}", "69");
                }
                else if (documentType == "PD")
                {
                    template = template.Replace("#{Cw1}", "48").Replace("#{Cw2}", "42").Replace("#{Cw3}", "43").Replace("#{Cw4}", "42");
                }
                else if (documentType == "JH" || documentType == "JT"
                    || documentType == "DXJH"
                    || documentType == "JHFJ" || documentType == "JTFJ"
                    || documentType == "DXJHFJ")
                {
                    template = template.Replace("#{Cw1}", "45").Replace("#{Cw2}", "48").Replace("#{Cw3}", "37").Replace("#{Cw4}", "44");
                }
            }
            else if (printSize == "2")
            {
                // Uses the same grouping at print_size 2. Here the four JH widths, 62+40+59+79,
                // add up to 240, the page width.
                template = template.Replace("#{ColumnWidth}", "240").Replace("#{HalfColumnWidth}", "120");
                template = template.Replace("#{WmCodeWidth}", "150").Replace("#{HalfMargin}", "0 0 120 0");

                if (documentType == "XS" || documentType == "XT"
                    || documentType == "XSFJ" || documentType == "XTFJ"
                    || documentType == "GD" || documentType == "GDFJ")
                {
                    template = template.Replace("#{Cw1}", "55").Replace("#{Cw2}", "70").Replace("#{Cw3}", "52").Replace("#{Cw4}", "63")
                        .Replace("#{Cw5}", "40").Replace("#{Cw6}", "80");
                }
                else if (documentType == "PD")
                {
                    template = template.Replace("#{Cw1}", "59").Replace("#{Cw2}", "60").Replace("#{Cw3}", "60").Replace("#{Cw4}", "60");
                }
                else if (documentType == "JH" || documentType == "JT"
                    || documentType == "DXJH"
                    || documentType == "JHFJ" || documentType == "JTFJ"
                    || documentType == "DXJHFJ")
                {
                    template = template.Replace("#{Cw1}", "62").Replace("#{Cw2}", "40").Replace("#{Cw3}", "59").Replace("#{Cw4}", "79");
                }
            }
            else
            {
                // At the default width, the PD widths 70+70+70+62 and the JH widths 70+45+67+90
                // each add up to 272.
                template = template.Replace("#{ColumnWidth}", "272").Replace("#{HalfColumnWidth}", "136");
                template = template.Replace("#{WmCodeWidth}", "150").Replace("#{HalfMargin}", "0 0 136 0");

                if (documentType == "XS" || documentType == "XT"
                    || documentType == "XSFJ" || documentType == "XTFJ"
                    || documentType == "GD" || documentType == "GDFJ")
                {
                    //64,77,58,73,45,90
                    template = template.Replace("#{Cw1}", "64").Replace("#{Cw2}", "77").Replace("#{Cw3}", "58").Replace("#{Cw4}", "73")
                        .Replace("#{Cw5}", "45").Replace("#{Cw6}", "90");
                }
                else if (documentType == "PD")
                {
                    template = template.Replace("#{Cw1}", "70").Replace("#{Cw2}", "70").Replace("#{Cw3}", "70").Replace("#{Cw4}", "62");
                }
                else if (documentType == "JH" || documentType == "JT"
                    || documentType == "DXJH"
                    || documentType == "JHFJ" || documentType == "JTFJ"
                    || documentType == "DXJHFJ")
                {
                    //70,45,67,90
                    template = template.Replace("#{Cw1}", "70").Replace("#{Cw2}", "45").Replace("#{Cw3}", "67").Replace("#{Cw4}", "90");
                }
            }

            return template;
        }

        /// <summary>
        /// Fills the wide-template layout placeholders. The defaults (page 743, body font 15,
        /// header font 12, product-name column Auto) apply unless print_wide_size is 17. That value
        /// switches to a 509 layout with smaller fonts and columns and a fixed 95 product-name
        /// column. For documentType ZC, bodyColumn2Width is 11 wider at both sizes: 271 instead of
        /// 260, or 161 instead of 150.
        /// </summary>
        public static string MakeFlowDocumentWide(string documentType, string template)
        {
            string ColumnWidth = "743";
            string FontSize = "15";
            string Padding = "25 5 25 5";
            string TitleFontSize = "20";
            string HeaderFontSize = "12";
            string HeaderColumn1Width = "232";
            string HeaderColumn2Width = "200";
            string HeaderColumn3Width = "346";
            string BottomColumn1Width = "400";
            string BottomColumn2Width = "340";
            string bodyColumn1Width = "150";
            string bodyColumn2Width = "260";
            string ProductNameColumnWidth = "Auto";
            if (documentType == "ZC")
            {
                bodyColumn2Width = "271";
            }

            // Only the exact string 17 selects the smaller layout; any other value, null included,
            // keeps the defaults.
            if (ValriRa.print.model.PrintConfig.Get("print_wide_size") == "17")
            {
                ColumnWidth = "509";
                FontSize = "13";
                Padding = "15 5 15 5";
                TitleFontSize = "17";
                HeaderFontSize = "11";
                HeaderColumn1Width = "160";
                HeaderColumn2Width = "160";
                HeaderColumn3Width = "237";
                BottomColumn1Width = "286";
                BottomColumn2Width = "220";
                bodyColumn1Width = "80";
                bodyColumn2Width = "150";
                if (documentType == "ZC")
                {
                    bodyColumn2Width = "161";
                }

                ProductNameColumnWidth = "95";
            }

            // Every placeholder is replaced in one chain, including #{HeaderFontSize} and the
            // bottom widths inside TenantInfoBottomWide or the supply-balance footer table. This
            // call therefore has to follow the insertion of those fragments. The names are
            // case-sensitive: #{bodyColumn1Width} starts with a lower-case b.
            template = template.Replace("#{ColumnWidth}", ColumnWidth)
                .Replace("#{FontSize}", FontSize)
                .Replace("#{Padding}", Padding)
                .Replace("#{TitleFontSize}", TitleFontSize)
                .Replace("#{HeaderFontSize}", HeaderFontSize)
                .Replace("#{HeaderColumn1Width}", HeaderColumn1Width)
                .Replace("#{HeaderColumn2Width}", HeaderColumn2Width)
                .Replace("#{HeaderColumn3Width}", HeaderColumn3Width)
                .Replace("#{BottomColumn1Width}", BottomColumn1Width)
                .Replace("#{BottomColumn2Width}", BottomColumn2Width)
                .Replace("#{bodyColumn1Width}", bodyColumn1Width)
                .Replace("#{bodyColumn2Width}", bodyColumn2Width)
                .Replace("#{ProductNameColumnWidth}", ProductNameColumnWidth);
            return template;
        }

        /// <summary>
        /// Identical to MakeFlowDocumentWide at the default size. Under print_wide_size 17 it uses
        /// body font 11 instead of 13 and a product-name column of 90 instead of 95; everything
        /// else is the same.
        /// </summary>
        public static string MakeFlowDocumentWideWithDz(string documentType, string template)
        {
            string ColumnWidth = "743";
            string FontSize = "15";
            string Padding = "25 5 25 5";
            string TitleFontSize = "20";
            string HeaderFontSize = "12";
            string HeaderColumn1Width = "232";
            string HeaderColumn2Width = "200";
            string HeaderColumn3Width = "346";
            string BottomColumn1Width = "400";
            string BottomColumn2Width = "340";
            string bodyColumn1Width = "150";
            string bodyColumn2Width = "260";
            string ProductNameColumnWidth = "Auto";
            if (documentType == "ZC")
            {
                bodyColumn2Width = "271";
            }

            if (ValriRa.print.model.PrintConfig.Get("print_wide_size") == "17")
            {
                ColumnWidth = "509";
                FontSize = "11";
                Padding = "15 5 15 5";
                TitleFontSize = "17";
                HeaderFontSize = "11";
                HeaderColumn1Width = "160";
                HeaderColumn2Width = "160";
                HeaderColumn3Width = "237";
                BottomColumn1Width = "286";
                BottomColumn2Width = "220";
                bodyColumn1Width = "80";
                bodyColumn2Width = "150";
                if (documentType == "ZC")
                {
                    bodyColumn2Width = "161";
                }

                ProductNameColumnWidth = "90";
            }

            template = template.Replace("#{ColumnWidth}", ColumnWidth)
                .Replace("#{FontSize}", FontSize)
                .Replace("#{Padding}", Padding)
                .Replace("#{TitleFontSize}", TitleFontSize)
                .Replace("#{HeaderFontSize}", HeaderFontSize)
                .Replace("#{HeaderColumn1Width}", HeaderColumn1Width)
                .Replace("#{HeaderColumn2Width}", HeaderColumn2Width)
                .Replace("#{HeaderColumn3Width}", HeaderColumn3Width)
                .Replace("#{BottomColumn1Width}", BottomColumn1Width)
                .Replace("#{BottomColumn2Width}", BottomColumn2Width)
                .Replace("#{bodyColumn1Width}", bodyColumn1Width)
                .Replace("#{bodyColumn2Width}", bodyColumn2Width)
                .Replace("#{ProductNameColumnWidth}", ProductNameColumnWidth);
            return template;
        }

        /// <summary>
        /// Builds inline text for one supply-balance product: the name, the shelved amount and gap,
        /// then sales, money and average-price lines joined by LineBreak elements, with no
        /// enclosing Paragraph. IsSupplyByPackage is checked first, then IsSupplyByWeight. A
        /// product with neither flag set gets only the name and the shelved/gap line.
        /// </summary>
        public static string MakeHsProduct(ValriRa.supply.model.SupplyBalanceProduct supplyBalanceProduct)
        {
            // SupplyCountOrWeight and Gap are each followed by Unit with no space, for example
            // 上架:20件 销差:1件 when Unit is 件.
            string hsProduct = @"商品:" + SecurityElement.Escape(supplyBalanceProduct.ProductName) + @"<LineBreak/>上架:"
                   + supplyBalanceProduct.SupplyCountOrWeight + supplyBalanceProduct.Unit
                   + @" 销差:" + supplyBalanceProduct.Gap + supplyBalanceProduct.Unit;

            if (supplyBalanceProduct.IsSupplyByPackage.GetValueOrDefault())
            {
                // A package product with no sale orders prints a backslash for sales and average
                // price, and 0.00 for money. The verbatim @ strings keep the backslash literal.
                if (supplyBalanceProduct.SaleOrderCount.GetValueOrDefault() == 0)
                {
                    hsProduct += @"<LineBreak/>销售:\<LineBreak/>金额:0.00<LineBreak/>均价:\";
                }
                else
                {
                    // With sale orders but a zero SaleCount, nothing more is appended. Otherwise
                    // the count is written with the 0.#### pattern and the average is money
                    // divided by count. For example, SaleRealMoney 100 and SaleCount 8 give 12.5,
                    // which is rounded to two places and followed by /件.
                    if (supplyBalanceProduct.SaleCount.GetValueOrDefault() != 0)
                    {
                        decimal sbCount = supplyBalanceProduct.SaleCount.GetValueOrDefault();
                        if (sbCount == 0)
                        {
                            hsProduct += @"<LineBreak/>销售:\";
                        }
                        else
                        {
                            hsProduct += @"<LineBreak/>销售:" + MathCalculateUtil.ToString(sbCount, "0.####") + "件";
                        }

                        hsProduct += @"<LineBreak/>金额:" + MathCalculateUtil.RoundAsStringWithDecimalExactly(supplyBalanceProduct.SaleRealMoney.GetValueOrDefault(), 2);
                        // Zero money also prints the backslash average, so no average is shown
                        // when nothing was earned.
                        if (sbCount == 0 || supplyBalanceProduct.SaleRealMoney.GetValueOrDefault() == 0)
                        {
                            hsProduct += @"<LineBreak/>均价:\";
                        }
                        else
                        {
                            hsProduct += @"<LineBreak/>均价:" + MathCalculateUtil.RoundAsStringWithDecimalExactly(supplyBalanceProduct.SaleRealMoney.GetValueOrDefault() / sbCount, 2) + "/件";
                        }
                    }
                }
            }
            else if (supplyBalanceProduct.IsSupplyByWeight.GetValueOrDefault())
            {
                // Weight products print a backslash when SaleWeight is 0. Otherwise a non-zero
                // count is written directly before the weight with no separator, for example
                // 3件12.5 followed by the weight unit.
                if (supplyBalanceProduct.SaleWeight.GetValueOrDefault() == 0)
                {
                    hsProduct += @"<LineBreak/>销售:\";
                }
                else
                {
                    hsProduct += @"<LineBreak/>销售:";
                    if (supplyBalanceProduct.SaleCount.GetValueOrDefault() != 0)
                    {
                        hsProduct += MathCalculateUtil.ToString(supplyBalanceProduct.SaleCount.GetValueOrDefault(), "0.####") + "件";
                    }

                    if (supplyBalanceProduct.SaleWeight.GetValueOrDefault() != 0)
                    {
                        hsProduct += MathCalculateUtil.ToString(supplyBalanceProduct.SaleWeight.GetValueOrDefault(), "0.####") + TenantConfig.GetProductWeightUnit();
                    }
                }

                // Money is printed for weight products even when nothing was sold, rounded to two
                // places.
                hsProduct += @"<LineBreak/>金额:" + MathCalculateUtil.RoundAsStringWithDecimalExactly(supplyBalanceProduct.SaleRealMoney.GetValueOrDefault(), 2) + "\r\n";
                // The average divides by SaleWeight, not by the count. It falls back to a
                // backslash when weight or money is 0, which also keeps the division away from
                // zero.
                if (supplyBalanceProduct.SaleWeight.GetValueOrDefault() == 0 || supplyBalanceProduct.SaleRealMoney.GetValueOrDefault() == 0)
                {
                    hsProduct += @"<LineBreak/>均价:\";
                }
                else
                {
                    hsProduct += @"<LineBreak/>均价:" + MathCalculateUtil.RoundAsStringWithDecimalExactly(supplyBalanceProduct.SaleRealMoney.GetValueOrDefault() / supplyBalanceProduct.SaleWeight.GetValueOrDefault(), 2) + "/"
                        + TenantConfig.GetProductWeightUnit();
                }
            }

            return hsProduct;
        }

        #region 宽格式

        /// <summary>
        /// Shared signature block concatenated into the wide templates. Static field initializers
        /// run in textual order, so this field, PdSigninAreaWide and TenantInfoBottomWide must stay
        /// declared above the templates that use them. If they were moved below, they would still
        /// be null during concatenation and the blocks would be missing from every template.
        /// </summary>
        private static string SigninAreaWide = @"                    <Table Margin='0'>
                        <TableRowGroup>
                            <TableRow>
                                <TableCell>
                                    <Paragraph>负责人:</Paragraph>
                                </TableCell>
                                <TableCell>
                                    <Paragraph>客户签字:</Paragraph>
                                </TableCell>
                            </TableRow>
                        </TableRowGroup>
                    </Table>
";
        /// <summary>
        /// Single-cell variant holding only 负责人:. InventoryTemplateWide uses it in place of
        /// SigninAreaWide.
        /// </summary>
        private static string PdSigninAreaWide = @"                    <Table Margin='0'>
                        <TableRowGroup>
                            <TableRow>
                                <TableCell>
                                    <Paragraph>负责人:</Paragraph>
                                </TableCell>
                            </TableRow>
                        </TableRowGroup>
                    </Table>
";

        /// <summary>
        /// Footer appended after the outer table of most wide templates. MakeTenantInfoWide fills
        /// #{TenantAddress} and #{TenantPhone}, and MakeFlowDocumentWide fills the sizes. The field
        /// is public and not readonly, but the templates copied its value when they were
        /// initialised, so assigning a new string later changes none of them.
        /// </summary>
        public static string TenantInfoBottomWide = @"    <Table FontSize='#{HeaderFontSize}' Margin='0' Padding='0'>
        <Table.Columns>
            <TableColumn Width='#{BottomColumn1Width}' />
            <TableColumn Width='#{BottomColumn2Width}' />
        </Table.Columns>
        <TableRowGroup>
            <TableRow>
                <TableCell>
                    <Paragraph>地址:#{TenantAddress}</Paragraph>
                </TableCell>
                <TableCell>
                    <Paragraph TextAlignment='Right'>电话:#{TenantPhone}</Paragraph>
                </TableCell>
            </TableRow>
        </TableRowGroup>
    </Table>
";

        /// <summary>
        /// Wide layout for notice orders. BorderedTable draws only top and left edges and
        /// BorderedCell only right and bottom ones, so adjoining cells share single lines, and
        /// every row must fill all columns for the grid to close. The body table has no column
        /// definitions, so the five header cells and the five cells per row from
        /// MakeNoticeOrderContentWide fix the count at five. The header placeholders are the ones
        /// MakeNoticeOrderTitle fills.
        /// </summary>
        public static readonly string NoticeOrderTemplateWide = @"<FlowDocument xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'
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
            <Setter Property='Padding' Value='3 6 3 6' />
        </Style>
    </FlowDocument.Resources>
    <Table Style='{StaticResource BorderedTable1}' Margin='0'>
        <Table.Columns>
            <TableColumn Width='#{ColumnWidth}' />
        </Table.Columns>
        <TableRowGroup>
            <TableRow>
                <TableCell Padding='#{Padding}'>
                    <Paragraph FontSize='#{TitleFontSize}' TextAlignment='Center'>
                        #{TenantName}
                    </Paragraph>
                 
                    <Table FontSize='#{HeaderFontSize}' Margin='0 5 0 5'>
                        <Table.Columns>
                            <TableColumn Width='#{HeaderColumn1Width}' />
                            <TableColumn Width='#{HeaderColumn2Width}' />
                            <TableColumn Width='Auto' />
                        </Table.Columns>
                        <TableRowGroup>
                            <TableRow>
                                <TableCell>
                                    <Paragraph xml:space='preserve'>#{VipName}</Paragraph>
                                </TableCell>
                                <TableCell>
                                    <Paragraph xml:space='preserve'>#{VipMobilePhone}</Paragraph>
                                </TableCell>
                                <TableCell>
                                    <Paragraph TextAlignment='Right'>#{CreatedTime}</Paragraph>
                                </TableCell>
                            </TableRow>
                            <TableRow>
                                <TableCell>
                                    <Paragraph>#{EmployeeName}</Paragraph>
                                </TableCell>
                                <TableCell>
                                    <Paragraph>#{OrderCode}</Paragraph>
                                </TableCell>
                                <TableCell>
                                    <Paragraph TextAlignment='Right'>#{PrintTime}</Paragraph>
                                </TableCell>
                            </TableRow>
                        </TableRowGroup>
                    </Table>
                    <Table Style='{StaticResource BorderedTable}' Margin='0 0 0 0'>
                        <TableRowGroup>
                            <TableRow FontWeight='Bold'>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>货主</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>商品批次</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>商品名称</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>单价</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>数量</Paragraph>
                                </TableCell>
                            </TableRow>
                             #{ProductListRow}                            <TableRow>
                                <TableCell Style='{StaticResource BorderedCell}' ColumnSpan='5'>
                                    <Paragraph>#{DescriptionRow}</Paragraph>
                                </TableCell>
                            </TableRow>
                            <TableRow>
                                <TableCell Style='{StaticResource BorderedCell}' ColumnSpan='5'>
                                    <Paragraph>#{ShippingAddressRow}</Paragraph>
                                </TableCell>
                            </TableRow>
                        </TableRowGroup>
                    </Table>
" + SigninAreaWide +
@"                </TableCell>
            </TableRow>
        </TableRowGroup>
    </Table>
" + TenantInfoBottomWide +
@"</FlowDocument>
";

        /// <summary>
        /// Wide layout for SzOrder documents; MakeSzOrderContentWide fills #{SzRow} and the remark.
        /// The header table has only two columns, #{HeaderColumn3Width} and Auto, with employee and
        /// order code on the left and the times right-aligned. The body table's three columns match
        /// the three-column rows of #{SzRow}.
        /// </summary>
        public static readonly string SzTemplateWide = @"<FlowDocument xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'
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
            <Setter Property='Padding' Value='3 6 3 6' />
        </Style>
    </FlowDocument.Resources>
    <Table Style='{StaticResource BorderedTable1}' Margin='0'>
        <Table.Columns>
            <TableColumn Width='#{ColumnWidth}' />
        </Table.Columns>
        <TableRowGroup>
            <TableRow>
                <TableCell Padding='#{Padding}'>
                    <Paragraph FontSize='#{TitleFontSize}' TextAlignment='Center'>
                        #{TenantName}
                    </Paragraph>
                 
                    <Table FontSize='#{HeaderFontSize}' Margin='0 5 0 5'>
                        <Table.Columns>
                            <TableColumn Width='#{HeaderColumn3Width}' />
                            <TableColumn Width='Auto' />
                        </Table.Columns>
                        <TableRowGroup>
                            <TableRow>
                                <TableCell>
                                    <Paragraph xml:space='preserve'>#{EmployeeInfo}</Paragraph>
                                </TableCell>
                                <TableCell>
                                    <Paragraph TextAlignment='Right'>#{CreatedTime}</Paragraph>
                                </TableCell>
                            </TableRow>
                            <TableRow>
                                <TableCell>
                                    <Paragraph>#{OrderCode}</Paragraph>
                                </TableCell>
                                <TableCell>
                                    <Paragraph TextAlignment='Right'>#{PrintTime}</Paragraph>
                                </TableCell>
                            </TableRow>
                        </TableRowGroup>
                    </Table>
                    <Table Style='{StaticResource BorderedTable}' Margin='0 0 0 0'>
                        <Table.Columns>
                            <TableColumn Width='#{bodyColumn1Width}' />
                            <TableColumn Width='#{bodyColumn2Width}' />
                            <TableColumn Width='Auto' />
                        </Table.Columns>
                        <TableRowGroup>
                             #{SzRow}                            <TableRow>
                                <TableCell Style='{StaticResource BorderedCell}' ColumnSpan='3'>
                                    <Paragraph>#{DescriptionRow}</Paragraph>
                                </TableCell>
                            </TableRow>
                        </TableRowGroup>
                    </Table>
" + SigninAreaWide +
@"                </TableCell>
            </TableRow>
        </TableRowGroup>
    </Table>
" + TenantInfoBottomWide +
@"</FlowDocument>
";

        /// <summary>
        /// Wide layout for VipSz documents. The header uses the supplier-style placeholder names
        /// that MakeVipSzTitle fills with customer data. #{SzRow} receives
        /// MakeVipSzOrderContentWide's rows, whose cells and ColumnSpan values total three,
        /// matching the body columns.
        /// </summary>
        public static readonly string VipSzTemplateWide = @"<FlowDocument xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'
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
            <Setter Property='Padding' Value='3 6 3 6' />
        </Style>
    </FlowDocument.Resources>
    <Table Style='{StaticResource BorderedTable1}' Margin='0'>
        <Table.Columns>
            <TableColumn Width='#{ColumnWidth}' />
        </Table.Columns>
        <TableRowGroup>
            <TableRow>
                <TableCell Padding='#{Padding}'>
                    <Paragraph FontSize='#{TitleFontSize}' TextAlignment='Center'>
                        #{TenantName}
                    </Paragraph>
                 
                    <Table FontSize='#{HeaderFontSize}' Margin='0 5 0 5'>
                        <Table.Columns>
                            <TableColumn Width='#{HeaderColumn1Width}' />
                            <TableColumn Width='#{HeaderColumn2Width}' />
                            <TableColumn Width='Auto' />
                        </Table.Columns>
                        <TableRowGroup>
                            <TableRow>
                                <TableCell>
                                    <Paragraph xml:space='preserve'>#{SupplierNameWithCode}</Paragraph>
                                </TableCell>
                                <TableCell>
                                    <Paragraph xml:space='preserve'>#{SupplyBatchCode}</Paragraph>
                                </TableCell>
                                <TableCell>
                                    <Paragraph TextAlignment='Right'>#{CreatedTime}</Paragraph>
                                </TableCell>
                            </TableRow>
                            <TableRow>
                                <TableCell>
                                    <Paragraph>#{EmployeeInfo}</Paragraph>
                                </TableCell>
                                <TableCell>
                                    <Paragraph>#{OrderCode}</Paragraph>
                                </TableCell>
                                <TableCell>
                                    <Paragraph TextAlignment='Right'>#{PrintTime}</Paragraph>
                                </TableCell>
                            </TableRow>
                        </TableRowGroup>
                    </Table>
                    <Table Style='{StaticResource BorderedTable}' Margin='0 0 0 0'>
                        <Table.Columns>
                            <TableColumn Width='#{bodyColumn1Width}' />
                            <TableColumn Width='#{bodyColumn2Width}' />
                            <TableColumn Width='Auto' />
                        </Table.Columns>
                        <TableRowGroup>
                             #{SzRow}                            <TableRow>
                                <TableCell Style='{StaticResource BorderedCell}' ColumnSpan='3'>
                                    <Paragraph>#{DescriptionRow}</Paragraph>
                                </TableCell>
                            </TableRow>
                        </TableRowGroup>
                    </Table>
" + SigninAreaWide +
@"                </TableCell>
            </TableRow>
        </TableRowGroup>
    </Table>
" + TenantInfoBottomWide +
@"</FlowDocument>
";

        /// <summary>
        /// Wide layout shared by MakeJsOrderContentWide and MakeCzOrderContentWide through
        /// #{JsRow}. Its body has three columns from #{bodyColumn1Width}, #{bodyColumn2Width} and
        /// Auto, and MakeFlowDocumentWide widens the second one for ZC.
        /// </summary>
        public static readonly string JsTemplateWide = @"<FlowDocument xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'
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
            <Setter Property='Padding' Value='3 6 3 6' />
        </Style>
    </FlowDocument.Resources>
    <Table Style='{StaticResource BorderedTable1}' Margin='0'>
        <Table.Columns>
            <TableColumn Width='#{ColumnWidth}' />
        </Table.Columns>
        <TableRowGroup>
            <TableRow>
                <TableCell Padding='#{Padding}'>
                    <Paragraph FontSize='#{TitleFontSize}' TextAlignment='Center'>
                        #{TenantName}
                    </Paragraph>
                 
                    <Table FontSize='#{HeaderFontSize}' Margin='0 5 0 5'>
                        <Table.Columns>
                            <TableColumn Width='#{HeaderColumn1Width}' />
                            <TableColumn Width='#{HeaderColumn2Width}' />
                            <TableColumn Width='Auto' />
                        </Table.Columns>
                        <TableRowGroup>
                            <TableRow>
                                <TableCell>
                                    <Paragraph>#{VipOrSupplierInfo}</Paragraph>
                                </TableCell>
                                <TableCell>
                                    <Paragraph xml:space='preserve'>#{VipOrSupplierMobilePhone}</Paragraph>
                                </TableCell>
                                <TableCell>
                                    <Paragraph TextAlignment='Right'>#{CreatedTime}</Paragraph>
                                </TableCell>
                            </TableRow>
                            <TableRow>
                                <TableCell>
                                    <Paragraph>#{EmployeeInfo}</Paragraph>
                                </TableCell>
                                <TableCell>
                                    <Paragraph>#{OrderCode}</Paragraph>
                                </TableCell>
                                <TableCell>
                                    <Paragraph TextAlignment='Right'>#{PrintTime}</Paragraph>
                                </TableCell>
                            </TableRow>
                        </TableRowGroup>
                    </Table>
                    <Table Style='{StaticResource BorderedTable}' Margin='0 0 0 0'>
                        <Table.Columns>
                            <TableColumn Width='#{bodyColumn1Width}' />
                            <TableColumn Width='#{bodyColumn2Width}' />
                            <TableColumn Width='Auto' />
                        </Table.Columns>
                        <TableRowGroup>
                             #{JsRow}                             <TableRow>
                                <TableCell Style='{StaticResource BorderedCell}' ColumnSpan='3'>
                                    <Paragraph TextAlignment='Left'>#{DescriptionRow}</Paragraph>
                                </TableCell>
                            </TableRow>
                        </TableRowGroup>
                    </Table>
" + SigninAreaWide +
@"                </TableCell>
            </TableRow>
        </TableRowGroup>
    </Table>
" + TenantInfoBottomWide +
@"</FlowDocument>
";

        /// <summary>
        /// Wide layout for supply documents, filled by MakeSupplyProductListWide. The second column
        /// takes #{ProductNameColumnWidth}: Auto at the default size, or a fixed width under
        /// print_wide_size 17, where long names wrap. Cells here use a padding of 3, smaller than
        /// the 3 6 3 6 used by the Sz, Js and notice layouts.
        /// </summary>
        public static readonly string SupplyTemplateWide = @"<FlowDocument xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'
              ColumnWidth='#{ColumnWidth}' FontSize='#{FontSize}' FontFamily='宋体'
              xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml' PagePadding='0' >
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
    <Table Style='{StaticResource BorderedTable1}' Margin='0'>
        <Table.Columns>
            <TableColumn Width='#{ColumnWidth}' />
        </Table.Columns>
        <TableRowGroup>
            <TableRow>
                <TableCell Padding='#{Padding}'>
                    <Paragraph FontSize='#{TitleFontSize}' TextAlignment='Center'>
                        #{TenantName}
                    </Paragraph>
                 
                    <Table FontSize='#{HeaderFontSize}' Margin='0 5 0 5'>
                        <Table.Columns>
                            <TableColumn Width='#{HeaderColumn1Width}' />
                            <TableColumn Width='#{HeaderColumn2Width}' />
                            <TableColumn Width='Auto' />
                        </Table.Columns>
                        <TableRowGroup>
                            <TableRow>
                                <TableCell>
                                    <Paragraph>#{SupplierInfo}</Paragraph>
                                </TableCell>
                                <TableCell>
                                    <Paragraph xml:space='preserve'>#{BatchNo}</Paragraph>
                                </TableCell>
                                <TableCell>
                                    <Paragraph TextAlignment='Right'>#{CreatedTime}</Paragraph>
                                </TableCell>
                            </TableRow>
                            <TableRow>
                                <TableCell>
                                    <Paragraph>#{EmployeeInfo}</Paragraph>
                                </TableCell>
                                <TableCell>
                                    <Paragraph>#{OrderCode}</Paragraph>
                                </TableCell>
                                <TableCell>
                                    <Paragraph TextAlignment='Right'>#{PrintTime}</Paragraph>
                                </TableCell>
                            </TableRow>
                        </TableRowGroup>
                    </Table>
                    <Table Style='{StaticResource BorderedTable}' Margin='0 0 0 0'>
                        <Table.Columns>
                            <TableColumn/>
                            <TableColumn Width='#{ProductNameColumnWidth}'/>
                            <TableColumn/>
                            <TableColumn/>
                            <TableColumn/>
                            <TableColumn/>
                        </Table.Columns>
                        <TableRowGroup>
                            <TableRow FontWeight='Bold'>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>商品编号</Paragraph>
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
                             #{ProductListRow}                            <TableRow>
                                <TableCell Style='{StaticResource BorderedCell}' ColumnSpan='6'>
                                    <Paragraph>#{DescriptionRow}</Paragraph>
                                </TableCell>
                            </TableRow>
                        </TableRowGroup>
                    </Table>
" + SigninAreaWide +
@"                </TableCell>
            </TableRow>
        </TableRowGroup>
    </Table>
" + TenantInfoBottomWide +
@"</FlowDocument>
";

/// <summary>
/// Wide sales layout for MakeSaleProductListWide, with the same six columns as SupplyTemplateWide.
/// The remark paragraph uses xml:space='preserve', so whitespace in the text from MakeBzWide is
/// kept as written. Unlike most templates here, the string ends without a trailing newline.
/// </summary>
public static readonly string SaleTemplateWide = @"<FlowDocument xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'
              ColumnWidth='#{ColumnWidth}' FontSize='#{FontSize}' FontFamily='宋体'
              xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml' PagePadding='0'>
    <FlowDocument.Resources>
        <Style TargetType='Table' x:Key='BorderedTable1'>
            <Setter Property='CellSpacing' Value='0'/>
            <Setter Property='BorderThickness' Value='1'/>
            <Setter Property='BorderBrush' Value='#666'/>
        </Style>
        <Style TargetType='Table' x:Key='BorderedTable'>
            <Setter Property='CellSpacing' Value='0'/>
            <Setter Property='BorderThickness' Value='1 1 0 0'/>
            <Setter Property='BorderBrush' Value='#000'/>
        </Style>
        <Style TargetType='TableCell' x:Key='BorderedCell'>
            <Setter Property='BorderThickness' Value='0 0 1 1'/>
            <Setter Property='BorderBrush' Value='#000'/>
            <Setter Property='Padding' Value='3'/>
        </Style>
    </FlowDocument.Resources>
    <Table Style='{StaticResource BorderedTable1}' Margin='0'>
        <Table.Columns>
            <TableColumn Width='#{ColumnWidth}'/>
        </Table.Columns>
        <TableRowGroup>
            <TableRow>
                <TableCell Padding='#{Padding}'>
                    <Paragraph FontSize='#{TitleFontSize}' TextAlignment='Center'>
                        #{TenantName}
                    </Paragraph>
                    <Table FontSize='#{HeaderFontSize}' Margin='0 5 0 5'>
                        <Table.Columns>
                            <TableColumn Width='#{HeaderColumn1Width}'/>
                            <TableColumn Width='#{HeaderColumn2Width}'/>
                            <TableColumn Width='Auto'/>
                        </Table.Columns>
                        <TableRowGroup>
                            <TableRow>
                                <TableCell>
                                    <Paragraph>#{VipInfo}</Paragraph>
                                </TableCell>
                                <TableCell>
                                    <Paragraph xml:space='preserve'>#{VipMobilePhone}</Paragraph>
                                </TableCell>
                                <TableCell>
                                    <Paragraph TextAlignment='Right'>#{CreatedTime}</Paragraph>
                                </TableCell>
                            </TableRow>
                            <TableRow>
                                <TableCell>
                                    <Paragraph>#{EmployeeInfo}</Paragraph>
                                </TableCell>
                                <TableCell>
                                    <Paragraph>#{OrderCode}</Paragraph>
                                </TableCell>
                                <TableCell>
                                    <Paragraph TextAlignment='Right'>#{PrintTime}</Paragraph>
                                </TableCell>
                            </TableRow>
                        </TableRowGroup>
                    </Table>
                    <Table Style='{StaticResource BorderedTable}' Margin='0 0 0 0'>
                        <Table.Columns>
                            <TableColumn/>
                            <TableColumn Width='#{ProductNameColumnWidth}'/>
                            <TableColumn/>
                            <TableColumn/>
                            <TableColumn/>
                            <TableColumn/>
                        </Table.Columns>
                        <TableRowGroup>
                            <TableRow FontWeight='Bold'>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>商品编号</Paragraph>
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
                            #{ProductListRow}
                            <TableRow>
                                <TableCell Style='{StaticResource BorderedCell}' ColumnSpan='6'>
                                    <Paragraph xml:space='preserve'>#{DescriptionRow}</Paragraph>
                                </TableCell>
                            </TableRow>
                        </TableRowGroup>
                    </Table>
" + SigninAreaWide +
@"                </TableCell>
            </TableRow>
        </TableRowGroup>
    </Table>
" + TenantInfoBottomWide +
@"</FlowDocument>";

/// <summary>
/// Wide layout for MakeBasketItemListWide's three-column rows; the summary and remark rows span
/// three columns to match.
/// </summary>
public static readonly string BasketTemplateWide = @"<FlowDocument xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'
              ColumnWidth='#{ColumnWidth}' FontSize='#{FontSize}' FontFamily='宋体'
              xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml' PagePadding='0' >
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
    <Table Style='{StaticResource BorderedTable1}' Margin='0'>
        <Table.Columns>
            <TableColumn Width='#{ColumnWidth}' />
        </Table.Columns>
        <TableRowGroup>
            <TableRow>
                <TableCell Padding='#{Padding}'>
                    <Paragraph FontSize='#{TitleFontSize}' TextAlignment='Center'>
                        #{TenantName}
                    </Paragraph>
                 
                    <Table FontSize='#{HeaderFontSize}' Margin='0 5 0 5'>
                        <Table.Columns>
                            <TableColumn Width='#{HeaderColumn1Width}' />
                            <TableColumn Width='#{HeaderColumn2Width}' />
                            <TableColumn Width='Auto' />
                        </Table.Columns>
                        <TableRowGroup>
                            <TableRow>
                                <TableCell>
                                    <Paragraph>#{VipInfo}</Paragraph>
                                </TableCell>
                                <TableCell>
                                    <Paragraph xml:space='preserve'>#{VipMobilePhone}</Paragraph>
                                </TableCell>
                                <TableCell>
                                    <Paragraph TextAlignment='Right'>#{CreatedTime}</Paragraph>
                                </TableCell>
                            </TableRow>
                            <TableRow>
                                <TableCell>
                                    <Paragraph>#{EmployeeInfo}</Paragraph>
                                </TableCell>
                                <TableCell>
                                    <Paragraph>#{OrderCode}</Paragraph>
                                </TableCell>
                                <TableCell>
                                    <Paragraph TextAlignment='Right'>#{PrintTime}</Paragraph>
                                </TableCell>
                            </TableRow>
                        </TableRowGroup>
                    </Table>
                    <Table Style='{StaticResource BorderedTable}' Margin='0 0 0 0'>
                        <TableRowGroup>
                             #{ProductListHeaderRow}                             #{ProductListRow}                            <TableRow>
                                <TableCell Style='{StaticResource BorderedCell}' ColumnSpan='3'>
                                    <Paragraph TextAlignment='Right'>#{ProductListSummary}</Paragraph>
                                </TableCell>
                            </TableRow>
                            <TableRow>
                                <TableCell Style='{StaticResource BorderedCell}' ColumnSpan='3'>
                                    <Paragraph>#{DescriptionRow}</Paragraph>
                                </TableCell>
                            </TableRow>
                        </TableRowGroup>
                    </Table>
" + SigninAreaWide +
@"                </TableCell>
            </TableRow>
        </TableRowGroup>
    </Table>
" + TenantInfoBottomWide +
@"</FlowDocument>
";

/// <summary>
/// Wide inventory layout for MakeInventoryContentWide, closed by PdSigninAreaWide instead of
/// SigninAreaWide. The six header cells match the six cells of each item row and each padding row,
/// and #{InventorySummary} sits right-aligned above the remark.
/// </summary>
public static readonly string InventoryTemplateWide = @"<FlowDocument xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'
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
    <Table Style='{StaticResource BorderedTable1}' Margin='0'>
        <Table.Columns>
            <TableColumn Width='#{ColumnWidth}' />
        </Table.Columns>
        <TableRowGroup>
            <TableRow>
                <TableCell Padding='#{Padding}'>
                    <Paragraph FontSize='#{TitleFontSize}' TextAlignment='Center'>
                        #{TenantName}
                    </Paragraph>
                 
                    <Table FontSize='#{HeaderFontSize}' Margin='0 5 0 5'>
                        <Table.Columns>
                            <TableColumn Width='#{HeaderColumn1Width}' />
                            <TableColumn Width='#{HeaderColumn2Width}' />
                            <TableColumn Width='Auto' />
                        </Table.Columns>
                        <TableRowGroup>
                            <TableRow>
                                <TableCell>
                                    <Paragraph>#{SupplierNameWithCode}</Paragraph>
                                </TableCell>
                                <TableCell>
                                    <Paragraph>#{SupplierMobilePhone}</Paragraph>
                                </TableCell>
                                <TableCell>
                                    <Paragraph TextAlignment='Right'>#{CreatedTime}</Paragraph>
                                </TableCell>
                            </TableRow>
                            <TableRow>
                                <TableCell>
                                    <Paragraph>#{EmployeeInfo}</Paragraph>
                                </TableCell>
                                <TableCell>
                                    <Paragraph>#{OrderCode}</Paragraph>
                                </TableCell>
                                <TableCell>
                                    <Paragraph TextAlignment='Right'>#{PrintTime}</Paragraph>
                                </TableCell>
                            </TableRow>
                        </TableRowGroup>
                    </Table>
                    <Table Style='{StaticResource BorderedTable}' Margin='0 0 0 0'>
                        <Table.Columns>
                            <TableColumn/>
                            <TableColumn Width='#{ProductNameColumnWidth}'/>
                            <TableColumn/>
                            <TableColumn/>
                            <TableColumn/>
                            <TableColumn/>
                        </Table.Columns>
                        <TableRowGroup>
                            <TableRow FontWeight='Bold'>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>批次</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>商品名称</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>盘点前</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>盘点后</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>盘点正负差</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>正负金额</Paragraph>
                                </TableCell>
                            </TableRow>
                             #{ProductListRow}                            <TableRow>
                                <TableCell Style='{StaticResource BorderedCell}' ColumnSpan='6'>
                                    <Paragraph TextAlignment='Right'>#{InventorySummary}</Paragraph>
                                </TableCell>
                            </TableRow>
                            <TableRow>
                                <TableCell Style='{StaticResource BorderedCell}' ColumnSpan='6'>
                                    <Paragraph>#{DescriptionRow}</Paragraph>
                                </TableCell>
                            </TableRow>
                        </TableRowGroup>
                    </Table>
" + PdSigninAreaWide +
@"                </TableCell>
            </TableRow>
        </TableRowGroup>
    </Table>
" + TenantInfoBottomWide +
@"</FlowDocument>
";

/// <summary>
/// Wide layout whose header cells carry their own labels (单号:, 录入:, 职员:, 打印:), so values for those
/// placeholders must be given bare, unlike the prefixed strings MakeVipSzTitle and
/// MakeInventoryTitle produce. #{Product1} sits inside the TableRowGroup, so it must supply whole
/// TableRows. #{Zc} sits directly inside a TableCell, so its replacement has to be block markup.
/// </summary>
public static readonly string SupplyXjTemplateWide = @"<FlowDocument xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'
              ColumnWidth='#{ColumnWidth}' FontSize='#{FontSize}' FontFamily='宋体'
              xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml' PagePadding='0'>
    <FlowDocument.Resources>
        <Style TargetType='Table' x:Key='BorderedTable1'>
            <Setter Property='CellSpacing' Value='0'/>
            <Setter Property='BorderThickness' Value='1'/>
            <Setter Property='BorderBrush' Value='#666'/>
        </Style>
        <Style TargetType='Table' x:Key='BorderedTable'>
            <Setter Property='CellSpacing' Value='0'/>
            <Setter Property='BorderThickness' Value='1 1 0 0'/>
            <Setter Property='BorderBrush' Value='#000'/>
        </Style>
        <Style TargetType='TableCell' x:Key='BorderedCell'>
            <Setter Property='BorderThickness' Value='0 0 1 1'/>
            <Setter Property='BorderBrush' Value='#000'/>
            <Setter Property='Padding' Value='3'/>
        </Style>
        <Style TargetType='TableCell' x:Key='BottomBorderedCell'>
            <Setter Property='BorderThickness' Value='0 0 0 1'/>
            <Setter Property='BorderBrush' Value='#000'/>
            <Setter Property='Padding' Value='3'/>
        </Style>
    </FlowDocument.Resources>
    <Table Style='{StaticResource BorderedTable1}' Margin='0'>
        <Table.Columns>
            <TableColumn Width='#{ColumnWidth}'/>
        </Table.Columns>
        <TableRowGroup>
            <TableRow>
                <TableCell Padding='#{Padding}'>
                    <Paragraph FontSize='#{TitleFontSize}' TextAlignment='Center'>
                        #{TenantName}
                    </Paragraph>
                    <Table FontSize='#{HeaderFontSize}' Margin='0 5 0 5'>
                        <Table.Columns>
                            <TableColumn Width='#{HeaderColumn1Width}'/>
                            <TableColumn Width='#{HeaderColumn2Width}'/>
                            <TableColumn Width='Auto'/>
                        </Table.Columns>
                        <TableRowGroup>
                            <TableRow>
                                <TableCell>
                                    <Paragraph>#{SupplierInfo}</Paragraph>
                                </TableCell>
                                <TableCell>
                                    <Paragraph xml:space='preserve'>单号:#{OrderCode}</Paragraph>
                                </TableCell>
                                <TableCell>
                                    <Paragraph TextAlignment='Right'>录入:#{CreatedTime}</Paragraph>
                                </TableCell>
                            </TableRow>
                            <TableRow>
                                <TableCell>
                                    <Paragraph>职员:#{EmployeeInfo}</Paragraph>
                                </TableCell>
                                <TableCell>
                                    <Paragraph>#{SupplyBatchCode}</Paragraph>
                                </TableCell>
                                <TableCell>
                                    <Paragraph TextAlignment='Right'>打印:#{PrintTime}</Paragraph>
                                </TableCell>
                            </TableRow>
                        </TableRowGroup>
                    </Table>
                    <Table Style='{StaticResource BorderedTable}' Margin='0 0 0 0'>
                        <Table.Columns>
                            <TableColumn Width='#{ProductNameColumnWidth}'/>
                            <TableColumn/>
                            <TableColumn/>
                            <TableColumn/>
                            <TableColumn/>
                            <TableColumn/>
                        </Table.Columns>
                        <TableRowGroup>
                            <TableRow FontWeight='Bold'>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>商品名称</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>上架数量</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>销售数量</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>销差</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>销售金额</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>均价</Paragraph>
                                </TableCell>
                            </TableRow>
                            #{Product1}
                            <TableRow>
                                <TableCell Style='{StaticResource BorderedCell}' ColumnSpan='6'>
                                    <Paragraph TextAlignment='Right'>货款金额:#{SaleMoney}</Paragraph>
                                </TableCell>
                            </TableRow>
                            <TableRow>
                                <TableCell Style='{StaticResource BorderedCell}' ColumnSpan='6'>
                                    #{Zc}
                                </TableCell>
                            </TableRow>
                            <TableRow>
                                <TableCell Style='{StaticResource BorderedCell}' ColumnSpan='6'>
                                    <Paragraph TextAlignment='Left'>#{Description}</Paragraph>
                                </TableCell>
                            </TableRow>
                        </TableRowGroup>
                    </Table>
" + SigninAreaWide +
@"                </TableCell>
            </TableRow>
        </TableRowGroup>
    </Table>
" + TenantInfoBottomWide +
@"</FlowDocument>";

/// <summary>
/// Supply balance variant of SupplyXjTemplateWide. Its outer table style has BorderThickness 0, so
/// no frame is drawn, and it adds a #{DxFee} row and a 核算货款 row. Instead of TenantInfoBottomWide it
/// ends with #{TenantInfoRow} inside the cell. MakeTenantInfoForSupplyBalanceWide can fill that
/// with a table, or MakeTenantInfoForSupplyBalance with a paragraph; both are blocks.
/// </summary>
public static readonly string SupplyBalanceTemplateWide = @"<FlowDocument xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'
              ColumnWidth='#{ColumnWidth}' FontSize='#{FontSize}' FontFamily='宋体'
              xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml' PagePadding='0'>
    <FlowDocument.Resources>
        <Style TargetType='Table' x:Key='BorderedTable1'>
            <Setter Property='CellSpacing' Value='0'/>
            <Setter Property='BorderThickness' Value='0'/>
            <Setter Property='BorderBrush' Value='#666'/>
        </Style>
        <Style TargetType='Table' x:Key='BorderedTable'>
            <Setter Property='CellSpacing' Value='0'/>
            <Setter Property='BorderThickness' Value='1 1 0 0'/>
            <Setter Property='BorderBrush' Value='#000'/>
        </Style>
        <Style TargetType='TableCell' x:Key='BorderedCell'>
            <Setter Property='BorderThickness' Value='0 0 1 1'/>
            <Setter Property='BorderBrush' Value='#000'/>
            <Setter Property='Padding' Value='3'/>
        </Style>
        <Style TargetType='TableCell' x:Key='BottomBorderedCell'>
            <Setter Property='BorderThickness' Value='0 0 0 1'/>
            <Setter Property='BorderBrush' Value='#000'/>
            <Setter Property='Padding' Value='3'/>
        </Style>
    </FlowDocument.Resources>
    <Table Style='{StaticResource BorderedTable1}' Margin='0'>
        <Table.Columns>
            <TableColumn Width='#{ColumnWidth}'/>
        </Table.Columns>
        <TableRowGroup>
            <TableRow>
                <TableCell Padding='#{Padding}'>
                    <Paragraph FontSize='#{TitleFontSize}' TextAlignment='Center'>
                        #{TenantName}
                    </Paragraph>
                    <Table FontSize='#{HeaderFontSize}' Margin='0 5 0 5'>
                        <Table.Columns>
                            <TableColumn Width='#{HeaderColumn1Width}'/>
                            <TableColumn Width='#{HeaderColumn2Width}'/>
                            <TableColumn Width='Auto'/>
                        </Table.Columns>
                        <TableRowGroup>
                            <TableRow>
                                <TableCell>
                                    <Paragraph>货主:#{SupplierInfo}</Paragraph>
                                </TableCell>
                                <TableCell>
                                    <Paragraph xml:space='preserve'>单号:#{OrderCode}</Paragraph>
                                </TableCell>
                                <TableCell>
                                    <Paragraph TextAlignment='Right'>录入:#{CreatedTime}</Paragraph>
                                </TableCell>
                            </TableRow>
                            <TableRow>
                                <TableCell>
                                    <Paragraph>职员:#{EmployeeInfo}</Paragraph>
                                </TableCell>
                                <TableCell>
                                    <Paragraph>#{SupplyBatchCode}</Paragraph>
                                </TableCell>
                                <TableCell>
                                    <Paragraph TextAlignment='Right'>打印:#{PrintTime}</Paragraph>
                                </TableCell>
                            </TableRow>
                        </TableRowGroup>
                    </Table>
                    <Table Style='{StaticResource BorderedTable}' Margin='0 0 0 0'>
                        <Table.Columns>
                            <TableColumn Width='#{ProductNameColumnWidth}'/>
                            <TableColumn/>
                            <TableColumn/>
                            <TableColumn/>
                            <TableColumn/>
                            <TableColumn/>
                        </Table.Columns>
                        <TableRowGroup>
                            <TableRow FontWeight='Bold'>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>商品名称</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>上架数量</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>销售数量</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>销差</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>销售金额</Paragraph>
                                </TableCell>
                                <TableCell Style='{StaticResource BorderedCell}'>
                                    <Paragraph TextAlignment='Center'>均价</Paragraph>
                                </TableCell>
                            </TableRow>
                            #{Product1}
                            <TableRow>
                                <TableCell Style='{StaticResource BorderedCell}' ColumnSpan='6'>
                                    <Paragraph TextAlignment='Right'>货款金额:#{SaleMoney}</Paragraph>
                                </TableCell>
                            </TableRow>
                            <TableRow>
                                <TableCell Style='{StaticResource BorderedCell}' ColumnSpan='6'>
                                    #{Zc}
                                </TableCell>
                            </TableRow>
                            <TableRow>
                                <TableCell Style='{StaticResource BorderedCell}' ColumnSpan='6'>
                                    #{DxFee}
                                </TableCell>
                            </TableRow>
                            <TableRow>
                                <TableCell Style='{StaticResource BorderedCell}' ColumnSpan='6'>
                                    <Paragraph TextAlignment='Right'>核算货款:#{HsMoney}</Paragraph>
                                </TableCell>
                            </TableRow>
                            <TableRow>
                                <TableCell Style='{StaticResource BorderedCell}' ColumnSpan='6'>
                                    <Paragraph TextAlignment='Left'>#{Description}</Paragraph>
                                </TableCell>
                            </TableRow>
                        </TableRowGroup>
                    </Table>
                    #{TenantInfoRow}
                </TableCell>
            </TableRow>
        </TableRowGroup>
    </Table>
</FlowDocument>";

#endregion

#region 窄格式

/// <summary>
/// Narrow layout: one column of #{ColumnWidth}, filled by MakeFlowDocument, holding section
/// placeholders stacked in order. The keyless styles apply to every TableCell, Table and Paragraph
/// in the document, inserted fragments included, and zero their margin and padding. Any spacing
/// must therefore be set explicitly, as MakeTenantInfo does with its top margin and padding.
/// </summary>
public static string OrderTemplate = @"<FlowDocument xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'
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
                    #{Product}
                    #{Description}
                    #{TenantInfoRow}
                </TableCell>
            </TableRow>
        </TableRowGroup>
    </Table>
</FlowDocument>";

/// <summary>
/// Narrow sales layout. Sections print in the listed order: product lines, then the extra, basket,
/// ZcInfo, summary, payment and VipInfo blocks, then the remark and the footer.
/// </summary>
public static string SaleTemplate = @"<FlowDocument xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'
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
                    #{Product}
                    #{ExtraInfo}
                    #{BasketInfo}
                    #{ZcInfo}
                    #{Summary}
                    #{PayInfo}
                    #{VipInfo}
                    #{Description}
                    #{TenantInfoRow}
                </TableCell>
            </TableRow>
        </TableRowGroup>
    </Table>
</FlowDocument>";

/// <summary>
/// Narrow supply layout. Here the supplier block comes after the summary, below the product lines,
/// not in the header area.
/// </summary>
public static string SupplyTemplate = @"<FlowDocument xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'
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
                    #{Product}
                    #{Summary}
                    #{SupplierInfo}
                    #{Description}
                    #{TenantInfoRow}
                </TableCell>
            </TableRow>
        </TableRowGroup>
    </Table>
</FlowDocument>";

/// <summary>
/// Narrow supply balance layout. Its title and header placeholders are named #{Title2} and
/// #{Header2} rather than #{TenantName} and #{Header}. #{TenantInfoRow} can take
/// MakeTenantInfoForSupplyBalance's paragraph, whose docHeight reports how much height the footer
/// adds.
/// </summary>
public static string SupplyBalanceTemplate = @"<FlowDocument xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'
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
                    #{Title2}
                    #{Header2}
                    #{HsProduct}
                    #{Sz}
                    #{DxFee}
                    #{Hs}
                    #{DescriptionRow}
                    #{TenantInfoRow}
                </TableCell>
            </TableRow>
        </TableRowGroup>
    </Table>
</FlowDocument>";

/// <summary>
/// Narrow inventory layout with the same section sequence as SupplyTemplate, minus the supplier
/// block.
/// </summary>
public static string InventoryTemplate = @"<FlowDocument xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'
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
                    #{Product}
                    #{Summary}
                    #{Description}
                    #{TenantInfoRow}
                </TableCell>
            </TableRow>
        </TableRowGroup>
    </Table>
</FlowDocument>";

        /// <summary>
        /// 待销售报表
        /// </summary>
        public static string PendingSaleTemplate = @"<FlowDocument xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'
              FontFamily='宋体' FontSize='#{FontSize}' ColumnWidth='#{ColumnWidth}'
              PagePadding=""0 0 0 0"">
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
                    #{Product}
                    #{Summary}
                    #{Description}
                    #{TenantInfoRow}
                </TableCell>
            </TableRow>
        </TableRowGroup>
    </Table>
</FlowDocument>
";

/// <summary>
/// Narrow settlement layout: #{JsInfo} and #{BalanceInfo} sit where the product sections sit in
/// SaleTemplate.
/// </summary>
public static string JsTemplate = @"<FlowDocument xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'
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
                    #{JsInfo}
                    #{BalanceInfo}
                    #{Description}
                    #{TenantInfoRow}
                </TableCell>
            </TableRow>
        </TableRowGroup>
    </Table>
</FlowDocument>";

/// <summary>
/// Narrow SzOrder layout with a single #{ZcInfo} section between the header and the remark.
/// </summary>
public static string SzTemplate = @"<FlowDocument xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'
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
                    #{ZcInfo}
                    #{Description}
                    #{TenantInfoRow}
                </TableCell>
            </TableRow>
        </TableRowGroup>
    </Table>
</FlowDocument>";

/// <summary>
/// Narrow VipSz layout: the same as SzTemplate, plus a #{BalanceInfo} section after #{ZcInfo}.
/// </summary>
public static string VipSzTemplate = @"<FlowDocument xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'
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
                    #{ZcInfo}
                    #{BalanceInfo}
                    #{Description}
                    #{TenantInfoRow}
                </TableCell>
            </TableRow>
        </TableRowGroup>
    </Table>
</FlowDocument>";

#endregion
    }
}
