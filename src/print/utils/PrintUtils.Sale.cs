/*
 * Builds a sales ticket by filling the #{...} placeholder tags in PrintTemplate.SaleTemplate with
 * markup built from a Sale, and then prints it. PrintSale is the entry point. It sends the "w"
 * ticket mode to PrintSaleWide. Otherwise it runs PrintSaleSync, either on a background task or on
 * the caller's thread, depending on whether WmImageSource or SkImageSource returns a value.
 * PrintSaleSync gets a printer dialog and records the sale with SaveLastPrint. It then replaces
 * the tags one section at a time before MakeTenantInfo, MakeFlowDocument and DoPrint finish the
 * job. Print configuration flags choose the layout and decide whether quantities, prices and money
 * are shown or masked as "***".
 */
using System;
using System.Threading.Tasks;
using ValriRa.app;
using ValriRa.common.utils;
using ValriRa.print.model;
using ValriRa.sale.model;
using ValriRa.tenant.model;

namespace ValriRa.print.utils
{
    public static partial class PrintUtils
    {
        #region 同步打印
        /// <summary>
        /// Renders one sale ticket and prints it on the calling thread. Each section is built into
        /// tagStr and then substituted for its tag, so tagStr is reused and reset between sections.
        /// vipAccountBalance is printed, with its sign flipped, only when the customer code is not
        /// "0000".
        /// </summary>
        private static void PrintSaleSync(Sale sale, decimal vipAccountBalance, bool isDirectly)
        {
            // The dialog from CheckPrinter is the one DoPrint uses at the end. This call sits
            // outside the try block, so its exceptions are not logged here.
            var printDialog = CheckPrinter();
            // A null dialog ends the method before the sale is saved or any markup is built.
            if (printDialog == null) return;
            try
            {
                #region 保存上次打印单据
                // The sale is recorded as the last printed document before any markup is built, so
                // it is stored even if a later step throws and nothing prints.
                SaveLastPrint(sale);
                #endregion

                #region prepare tags
                var templateString = PrintTemplate.SaleTemplate;
                // The title paragraph still contains the #{FontSizeTitle} tag, which this method
                // never replaces. It is left in the text passed on to MakeTenantInfo and
                // MakeFlowDocument.
                var tagStr = "<Paragraph TextAlignment='Center' FontSize='#{FontSizeTitle}'>" + MakeTenantName(sale.DocumentType, true) + "</Paragraph>";
                templateString = templateString.Replace("#{TenantName}", tagStr);

                // A customer code of "0000" empties the #{VipInfo} tag further down, so no balance
                // line is printed.
                var hasVip = sale.VipCode != "0000";
                // Free-text fields go through SecurityElement.Escape because they are spliced into
                // markup, where a raw < or & would break parsing. A null RecordedTime prints as
                // the default DateTime value.
                var headerString = "<Paragraph Margin='0 5 0 0' TextAlignment='Left'>时间:" + sale.RecordedTime.GetValueOrDefault().ToString("yyyy-MM-dd HH:mm:ss") + "<LineBreak/>单号:" + System.Security.SecurityElement.Escape(sale.SaleCode) + "<LineBreak/>职员:" + System.Security.SecurityElement.Escape(sale.EmployeeName) + "<LineBreak/>客户:" + System.Security.SecurityElement.Escape(sale.VipName) + "</Paragraph>";
                templateString = templateString.Replace("#{Header}", headerString);

                // This unit name is appended after weights in the stacked layout and in the
                // table's weight-only cells.
                var pWeightUnitName = TenantConfig.GetProductWeightUnit();
                tagStr = string.Empty;
                // horizontal is true when the "print_horizontal" item is not enabled. True gives
                // one stacked paragraph per product; false gives a four-column table.
                var horizontal = !PrintConfig.IsPrintItem("print_horizontal");
                // When any of these three flags is off, the matching figures are replaced by "***"
                // throughout the ticket, including summary and totals.
                var printSaleCount = PrintConfig.IsPrintItem("print_sale_count");
                var printSalePrice = PrintConfig.IsPrintItem("print_sale_price");
                var printSaleMoney = PrintConfig.IsPrintItem("print_sale_money");
                // extraInfo and basketInfo collect lines from every product in either layout.
                // Whether they end up empty decides if the #{ExtraInfo} and #{BasketInfo}
                // sections, and their totals in the summary, appear at all.
                var extraInfo = string.Empty;
                var basketInfo = string.Empty;
                var extraName = TenantConfig.GetExtraName();
                var basketName = "押筐";
                // XT and XTFJ documents label per-product basket lines 退筐 instead of 押筐. The same
                // label is reused for the basket total in the summary.
                if (sale.DocumentType == "XT" || sale.DocumentType == "XTFJ")
                {
                    basketName = "退筐";
                }
                if (horizontal)
                {
                    // index tracks the position so the first product paragraph gets a top border
                    // and no separator follows the last product.
                    var index = 0;
                    var itemLength = sale.ProductList.Count;
                    foreach (var item in sale.ProductList)
                    {
                        var product = item;
                        #region extra info
                        // Only products with a non-zero extra count add a line. A break is added
                        // only when a line already exists, so there is no leading break. All three
                        // figures are made absolute: count -2, price 1.5, money -3 prints
                        // 2×1.50=3.00 in the large font.
                        if (product.ExtraCount.GetValueOrDefault() != 0)
                        {
                            if (!string.IsNullOrWhiteSpace(extraInfo))
                            {
                                extraInfo += "<LineBreak/>";
                            }
                            extraInfo += extraName + "(" + System.Security.SecurityElement.Escape(product.ProductName) + "):<LineBreak/>" + PrintTemplate.WrapperByLargeFontSizeRun(Math.Abs(product.ExtraCount.GetValueOrDefault()) + "×" + MathCalculateUtil.RoundAsStringWithDecimalExactly(Math.Abs(product.ExtraPrice.GetValueOrDefault()), 2) + "=" + MathCalculateUtil.RoundAsStringWithDecimalExactly(Math.Abs(product.ExtraMoney.GetValueOrDefault()), 2));
                        }

                        // Same pattern as the extra lines, for products with a non-zero basket
                        // count, using basketName as the label.
                        if (product.BasketCount.GetValueOrDefault() != 0)
                        {
                            if (!string.IsNullOrWhiteSpace(basketInfo))
                            {
                                basketInfo += "<LineBreak/>";
                            }
                            basketInfo += basketName + "(" + System.Security.SecurityElement.Escape(product.ProductName) + "):<LineBreak/>" + PrintTemplate.WrapperByLargeFontSizeRun(Math.Abs(product.BasketCount.GetValueOrDefault()) + "×" + MathCalculateUtil.RoundAsStringWithDecimalExactly(Math.Abs(product.BasketPrice.GetValueOrDefault()), 2) + "=" + MathCalculateUtil.RoundAsStringWithDecimalExactly(Math.Abs(product.BasketMoney.GetValueOrDefault()), 2));
                        }
                        #endregion

                        // Only the first product paragraph carries the top border and margin that
                        // separate the product list from the header.
                        if (index == 0)
                        {
                            tagStr += "<Paragraph BorderBrush='#666' BorderThickness='0 1 0 0' Margin='0 5 0 0' Padding='0 5 0 0' TextAlignment='Left'>";
                        }
                        else
                        {
                            tagStr += "<Paragraph Padding='0 5 0 0' TextAlignment='Left'>";
                        }

                        var productCountString = string.Empty;
                        if (printSaleCount)
                        {
                            var count = Math.Abs(product.ProductCount.GetValueOrDefault());
                            var weight = Math.Abs(product.ProductWeight.GetValueOrDefault());
                            // The quantity text depends on which of count and weight is positive
                            // after Math.Abs. With count 3, weight 12.5 and unit kg it reads
                            // 3件/12.5kg; count alone gives 3件, and weight alone gives 12.5kg. When
                            // both are zero it stays empty. The 0.#### format keeps up to four
                            // decimals and drops trailing zeros.
                            if (count > 0 && weight > 0)
                            {
                                productCountString = MathCalculateUtil.ToString(count, "0.####") + "件/" + MathCalculateUtil.ToString(weight, "0.####") + pWeightUnitName;
                            }
                            else if (count > 0)
                            {
                                productCountString = MathCalculateUtil.ToString(count, "0.####") + "件";
                            }
                            else if (weight > 0)
                            {
                                productCountString = MathCalculateUtil.ToString(weight, "0.####") + pWeightUnitName;
                            }
                        }
                        else
                        {
                            productCountString = "***";
                        }
                        // Price keeps its sign, unlike count and money, and is rounded to exactly
                        // two decimals.
                        var productPriceString = printSalePrice
                            ? MathCalculateUtil.RoundAsStringWithDecimalExactly(product.ProductPrice.GetValueOrDefault(), 2)
                            : "***";
                        // The stacked layout wraps the money in a Run carrying the
                        // #{LargeFontSize} tag; the table layout prints it plain.
                        var productMoneyString = printSaleMoney
                            ? "<Run FontSize='#{LargeFontSize}'>" + MathCalculateUtil.RoundAsStringWithDecimalExactly(Math.Abs(product.SaleMoney.GetValueOrDefault()), 2) + "</Run>"
                            : "***";

                        var productInfoString = System.Security.SecurityElement.Escape(product.ProductName);
                        // Gross and tare weights appear only when the product has a non-zero peel
                        // count. Gross is PeelWeight plus ProductWeight, so peel 2 with net 10
                        // prints 毛重:12 皮重:2. Both are masked when quantities are hidden.
                        if (product.PeelCount.GetValueOrDefault() != 0)
                        {
                            productInfoString += " 毛重:" + (printSaleCount ? MathCalculateUtil.ToString(Math.Abs(product.PeelWeight.GetValueOrDefault() + product.ProductWeight.GetValueOrDefault()), "0.####") : "***") + " 皮重:" + (printSaleCount ? MathCalculateUtil.ToString(Math.Abs(product.PeelWeight.GetValueOrDefault()), "0.####") : "***");
                        }

                        tagStr +=
                              productInfoString + "<LineBreak/>"
                            + "数量:" + productCountString + "<LineBreak/>"
                            + "单价:" + productPriceString + "<LineBreak/>"
                            + "金额:" + productMoneyString + "";
                        tagStr += "</Paragraph>";

                        // A thin bottom-border paragraph separates products. With three products
                        // it is written after the first and second only, and with one product
                        // never.
                        if (index != itemLength - 1)
                        {
                            tagStr += "<Paragraph BorderBrush='#666' FontSize='1' BorderThickness='0 0 0 1' Padding='0 5 0 0' Margin='#{HalfMargin}'/>";
                        }
                        index++;
                    }
                }
                else
                {
                    // Rows for every product are gathered first, then wrapped below in the table
                    // together with its bold header row.
                    var productTableInnerString = string.Empty;
                    foreach (var item in sale.ProductList)
                    {
                        var product = item;
                        #region extra info
                        if (product.ExtraCount.GetValueOrDefault() != 0)
                        {
                            if (!string.IsNullOrWhiteSpace(extraInfo))
                            {
                                extraInfo += "<LineBreak/>";
                            }
                            // The table layout keeps each extra or basket line on a single line,
                            // without the inner break and large font used in the stacked layout.
                            extraInfo += extraName + "(" + System.Security.SecurityElement.Escape(product.ProductName) + "):" + Math.Abs(product.ExtraCount.GetValueOrDefault()) + "×" + MathCalculateUtil.RoundAsStringWithDecimalExactly(Math.Abs(product.ExtraPrice.GetValueOrDefault()), 2) + "=" + MathCalculateUtil.RoundAsStringWithDecimalExactly(Math.Abs(product.ExtraMoney.GetValueOrDefault()), 2);
                        }

                        if (product.BasketCount.GetValueOrDefault() != 0)
                        {
                            if (!string.IsNullOrWhiteSpace(basketInfo))
                            {
                                basketInfo += "<LineBreak/>";
                            }
                            basketInfo += basketName + "(" + System.Security.SecurityElement.Escape(product.ProductName) + "):" + Math.Abs(product.BasketCount.GetValueOrDefault()) + "×" + MathCalculateUtil.RoundAsStringWithDecimalExactly(Math.Abs(product.BasketPrice.GetValueOrDefault()), 2) + "=" + MathCalculateUtil.RoundAsStringWithDecimalExactly(Math.Abs(product.BasketMoney.GetValueOrDefault()), 2);
                        }
                        #endregion

                        var productCountString = string.Empty;
                        if (printSaleCount)
                        {
                            var count = Math.Abs(product.ProductCount.GetValueOrDefault());
                            var weight = Math.Abs(product.ProductWeight.GetValueOrDefault());
                            if (count > 0 && weight > 0)
                            {
                                // With both count and weight positive, the table cell shows them
                                // as 3/12.5 with no unit names. Single values keep their 件 or
                                // weight unit.
                                productCountString = MathCalculateUtil.ToString(count, "0.####") + "/" + MathCalculateUtil.ToString(weight, "0.####");
                            }
                            else if (count > 0)
                            {
                                productCountString = MathCalculateUtil.ToString(count, "0.####") + "件";
                            }
                            else if (weight > 0)
                            {
                                productCountString = MathCalculateUtil.ToString(weight, "0.####") + pWeightUnitName;
                            }
                        }
                        else
                        {
                            productCountString = "***";
                        }
                        var productPriceString = printSalePrice
                            ? MathCalculateUtil.RoundAsStringWithDecimalExactly(product.ProductPrice.GetValueOrDefault(), 2)
                            : "***";
                        var productMoneyString = printSaleMoney
                            ? MathCalculateUtil.RoundAsStringWithDecimalExactly(Math.Abs(product.SaleMoney.GetValueOrDefault()), 2)
                            : "***";

                        // A product with a peel count takes two rows. The first shows the name
                        // with gross and tare weights across all four columns. The second shows
                        // quantity across the first two columns, then price and money. Every other
                        // product takes one four-cell row.
                        if (product.PeelCount.GetValueOrDefault() != 0)
                        {
                            var peelInfo = " 毛重:" + (printSaleCount ? MathCalculateUtil.ToString(Math.Abs(product.PeelWeight.GetValueOrDefault() + product.ProductWeight.GetValueOrDefault()), "0.####") : "***") + " 皮重:" + (printSaleCount ? MathCalculateUtil.ToString(Math.Abs(product.PeelWeight.GetValueOrDefault()), "0.####") : "***");
                            productTableInnerString +=
                                "<TableRow>\n                                <TableCell ColumnSpan='4'>\n                                    <Paragraph TextAlignment='Left'>" + System.Security.SecurityElement.Escape(product.ProductName) + peelInfo + "</Paragraph>\n                                </TableCell>\n                            </TableRow>\n";
                            productTableInnerString +=
                                "<TableRow>\n                                <TableCell ColumnSpan='2'>\n                                    <Paragraph TextAlignment='Right'>" + productCountString + "</Paragraph>\n                                </TableCell>\n                                <TableCell >\n                                    <Paragraph TextAlignment='Right'>" + productPriceString + "</Paragraph>\n                                </TableCell>\n                                <TableCell >\n                                    <Paragraph TextAlignment='Right'>" + productMoneyString + "</Paragraph>\n                                </TableCell>\n                            </TableRow>\n";
                        }
                        else
                        {
                            productTableInnerString +=
                                "<TableRow>\n                                <TableCell>\n                                    <Paragraph TextAlignment='Left'>" + System.Security.SecurityElement.Escape(product.ProductName) + "</Paragraph>\n                                </TableCell>\n                                <TableCell>\n                                    <Paragraph TextAlignment='Right'>" + productCountString + "</Paragraph>\n                                </TableCell>\n                                <TableCell >\n                                    <Paragraph TextAlignment='Right'>" + productPriceString + "</Paragraph>\n                                </TableCell>\n                                <TableCell >\n                                    <Paragraph TextAlignment='Right'>" + productMoneyString + "</Paragraph>\n                                </TableCell>\n                            </TableRow>\n";
                        }
                    }

                    // Column widths use the #{Cw1} to #{Cw4} tags, which this method leaves in
                    // place for the later template steps.
                    tagStr += "    <Table BorderBrush='#666' BorderThickness='0 1 0 0' Margin='0 2 0 0'>\n        <Table.Columns>\n            <TableColumn Width='#{Cw1}' />\n            <TableColumn Width='#{Cw2}' />\n            <TableColumn Width='#{Cw3}' />\n            <TableColumn Width='#{Cw4}' />\n        </Table.Columns>\n        <TableRowGroup>\n            <TableRow FontWeight='Bold'>\n                <TableCell >\n                    <Paragraph TextAlignment='Left'>商品</Paragraph>\n                </TableCell>\n                <TableCell >\n                    <Paragraph TextAlignment='Right'>数量</Paragraph>\n                </TableCell>\n                <TableCell >\n                    <Paragraph TextAlignment='Right'>单价</Paragraph>\n                </TableCell>\n                <TableCell >\n                    <Paragraph TextAlignment='Right'>金额</Paragraph>\n                </TableCell>\n            </TableRow>\n" + productTableInnerString + "        </TableRowGroup>\n    </Table>";
                }
                templateString = templateString.Replace("#{Product}", tagStr);

                // An empty extras string removes the tag entirely, so no empty bordered paragraph
                // is printed. The basket and expense sections below follow the same pattern.
                if (!string.IsNullOrWhiteSpace(extraInfo))
                {
                    templateString = templateString.Replace("#{ExtraInfo}", "<Paragraph BorderBrush='#666' BorderThickness='0 1 0 0' Margin='0 5 0 0' Padding='0 5 0 0' TextAlignment='Left'>" + extraInfo + "</Paragraph>");
                }
                else
                {
                    templateString = templateString.Replace("#{ExtraInfo}", "");
                }
                // Sale-level basket items are appended to the per-product basket lines and are
                // always labelled 退筐. XS documents list only items with a negative count, and XT
                // documents list none. Count and money keep their sign here, while price is made
                // absolute. In the stacked layout the figures move to their own line.
                if (sale.BasketItemList != null && sale.BasketItemList.Count > 0)
                {
                    foreach (var basketItem in sale.BasketItemList)
                    {
                        if (sale.DocumentType == "XS" && basketItem.BasketCount >= 0) continue;
                        if (sale.DocumentType == "XT") continue;
                        if (!string.IsNullOrWhiteSpace(basketInfo))
                        {
                            basketInfo += "<LineBreak/>";
                        }
                        basketInfo += "退筐:" + (horizontal ? "<LineBreak/>" : "") + "" + basketItem.BasketCount.GetValueOrDefault() + "×" + MathCalculateUtil.RoundAsStringWithDecimalExactly(Math.Abs(basketItem.BasketPrice.GetValueOrDefault()), 2) + "=" + MathCalculateUtil.RoundAsStringWithDecimalExactly(basketItem.BasketMoney.GetValueOrDefault(), 2);
                    }
                }
                if (!string.IsNullOrWhiteSpace(basketInfo))
                {
                    templateString = templateString.Replace("#{BasketInfo}", "<Paragraph BorderBrush='#666' BorderThickness='0 1 0 0' Margin='0 5 0 0' Padding='0 5 0 0' TextAlignment='Left'>" + basketInfo + "</Paragraph>");
                }
                else
                {
                    templateString = templateString.Replace("#{BasketInfo}", "");
                }
                // Each expense-type item prints its escaped type name and its absolute amount. Any
                // entry makes the #{ZcInfo} section appear and adds a 支出 total to the summary.
                var vipSzInfo = string.Empty;
                if (sale.VipSzItemList != null && sale.VipSzItemList.Count > 0)
                {
                    foreach (var vipSzItem in sale.VipSzItemList)
                    {
                        if (!string.IsNullOrWhiteSpace(vipSzInfo))
                        {
                            vipSzInfo += "<LineBreak/>";
                        }
                        vipSzInfo += System.Security.SecurityElement.Escape(vipSzItem.SzTypeName) + ":" + MathCalculateUtil.RoundAsStringWithDecimalExactly(Math.Abs(vipSzItem.SzMoney.GetValueOrDefault()), 2);
                    }
                }
                if (!string.IsNullOrWhiteSpace(vipSzInfo))
                {
                    templateString = templateString.Replace("#{ZcInfo}", "<Paragraph BorderBrush='#666' BorderThickness='0 1 0 0' Margin='0 5 0 0' Padding='0 5 0 0' TextAlignment='Left'>" + vipSzInfo + "</Paragraph>");
                }
                else
                {
                    templateString = templateString.Replace("#{ZcInfo}", "");
                }
                // The summary paragraph holds the sale-level count, weight, money and gross/tare
                // weights. It is followed by otherInfo when that is non-empty.
                tagStr = "<Paragraph BorderBrush='#666' BorderThickness='0 1 0 0' Margin='0 5 0 0' Padding='0 5 0 0' TextAlignment='Left'>";
                var productCountInfo = string.Empty;
                var productWeightInfo = string.Empty;
                var pAbsCount = Math.Abs(sale.ProductCount.GetValueOrDefault());
                var pAbsWeight = Math.Abs(sale.ProductWeight.GetValueOrDefault());
                // Total count and weight are shown only when non-zero after Math.Abs. If both are
                // zero, the paragraph starts directly with the break before 金额.
                if (pAbsCount != 0)
                {
                    productCountInfo = printSaleCount ? MathCalculateUtil.ToString(pAbsCount, "0.####") : "***";
                }
                if (pAbsWeight != 0)
                {
                    productWeightInfo = printSaleCount ? MathCalculateUtil.ToString(pAbsWeight, "0.####") : "***";
                }
                var saleMoney = "***";
                if (printSaleMoney)
                {
                    saleMoney = MathCalculateUtil.RoundAsStringWithDecimalExactly(Math.Abs(sale.SaleMoney.GetValueOrDefault()), 2);
                }
                if (!string.IsNullOrWhiteSpace(productCountInfo))
                {
                    tagStr += "件数:" + productCountInfo + " ";
                }
                if (!string.IsNullOrWhiteSpace(productWeightInfo))
                {
                    tagStr += "重量:" + productWeightInfo;
                }
                tagStr += "<LineBreak/>金额:";
                // The sale money is enlarged only when nothing follows it as a final figure. If
                // HasOthers is set, MlMoney is non-zero, or money is masked, it prints plain, and
                // any large font goes to 总额 or 实收 in the payment section.
                if (sale.HasOthers || (sale.MlMoney.GetValueOrDefault() != 0) || saleMoney == "***")
                {
                    tagStr += saleMoney;
                }
                else
                {
                    tagStr += PrintTemplate.WrapperByLargeFontSizeRun(saleMoney);
                }
                // The sale-level gross weight is PeelWeight plus ProductWeight, as for single
                // products, and is shown only when the sale has a non-zero peel count.
                if (sale.PeelCount.GetValueOrDefault() != 0)
                {
                    tagStr += "<LineBreak/>毛重:";
                    if (printSaleCount)
                    {
                        tagStr += MathCalculateUtil.ToString(Math.Abs(sale.PeelWeight.GetValueOrDefault() + sale.ProductWeight.GetValueOrDefault()), "0.####");
                    }
                    else
                    {
                        tagStr += "***";
                    }

                    tagStr += " 皮重:";
                    if (printSaleCount)
                    {
                        tagStr += MathCalculateUtil.ToString(Math.Abs(sale.PeelWeight.GetValueOrDefault()), "0.####");
                    }
                    else
                    {
                        tagStr += "***";
                    }
                }
                tagStr += "</Paragraph>";

                // otherInfo adds a total only for sections that produced lines above. A sale with
                // no extras, baskets or expenses therefore gets no second summary block.
                var otherInfo = "";
                if (!string.IsNullOrWhiteSpace(extraInfo))
                {
                    // The extras total keeps its sign, unlike the per-product extra lines, which
                    // are absolute.
                    otherInfo += extraName + ":" + MathCalculateUtil.RoundAsStringWithDecimalExactly(sale.ExtraMoney.GetValueOrDefault(), 2);
                }
                if (!string.IsNullOrWhiteSpace(basketInfo))
                {
                    if (!string.IsNullOrWhiteSpace(otherInfo)) otherInfo += "<LineBreak/>";
                    var basketInfoInner = "";
                    // BasketCount and BasketInMoney are checked separately, so this block can hold
                    // one line, both or neither. The returned-basket count is made absolute, while
                    // its money keeps its sign.
                    if (sale.BasketCount.GetValueOrDefault() != 0)
                    {
                        //押筐
                        basketInfoInner += basketName + ":" + Math.Abs(sale.BasketCount.GetValueOrDefault()) + " 金额:" + MathCalculateUtil.RoundAsStringWithDecimalExactly(Math.Abs(sale.BasketMoney.GetValueOrDefault()), 2);
                    }
                    if (sale.BasketInMoney.GetValueOrDefault() != 0)
                    {
                        //退筐
                        if (!string.IsNullOrWhiteSpace(basketInfoInner))
                        {
                            basketInfoInner += "<LineBreak/>";
                        }
                        basketInfoInner += "退筐:" + Math.Abs(sale.BasketInCount.GetValueOrDefault()) + " 金额:" + MathCalculateUtil.RoundAsStringWithDecimalExactly(sale.BasketInMoney.GetValueOrDefault(), 2);
                    }
                    otherInfo += basketInfoInner;
                }
                if (!string.IsNullOrWhiteSpace(vipSzInfo))
                {
                    if (!string.IsNullOrWhiteSpace(otherInfo)) otherInfo += "<LineBreak/>";
                    otherInfo += "支出:" + MathCalculateUtil.RoundAsStringWithDecimalExactly(Math.Abs(sale.VipSzMoney.GetValueOrDefault()), 2);
                }

                if (!string.IsNullOrWhiteSpace(otherInfo))
                {
                    // When any total exists, a thin separator paragraph is placed before it, and
                    // both are appended after the main summary paragraph in #{Summary}.
                    otherInfo = "<Paragraph BorderBrush='#666' FontSize='1' BorderThickness='0 0 0 1' Padding='0 5 0 0' Margin='#{HalfMargin}'/><Paragraph BorderBrush='#666' BorderThickness='0 0 0 0' Padding='0 5 0 0' TextAlignment='Left'>" + otherInfo + "</Paragraph>";
                }
                templateString = templateString.Replace("#{Summary}", tagStr + otherInfo);
                var totalSaleMoney = sale.TotalSaleMoney.GetValueOrDefault();
                var totalRealMoney = sale.TotalRealMoney.GetValueOrDefault();
                // For XT documents both totals are negated. 总额 prints totalSaleMoney as is, so a
                // stored -80 prints as 80.00. 实收 takes Math.Abs and is unaffected by this step.
                if (sale.DocumentType == "XT")
                {
                    totalSaleMoney = -totalSaleMoney;
                    totalRealMoney = -totalRealMoney;
                }
                tagStr = "<Paragraph BorderBrush='#666' BorderThickness='0 1 0 0' Margin='0 5 0 0' Padding='0 5 0 0' TextAlignment='Left'>";
                // 总额 appears only for sales with HasOthers. It is enlarged unless a non-zero
                // MlMoney follows, in which case 实收 gets the large font instead.
                if (sale.HasOthers)
                {
                    if (sale.MlMoney.GetValueOrDefault() != 0)
                    {
                        tagStr += "总额:" + (printSaleMoney ? MathCalculateUtil.RoundAsStringWithDecimalExactly(totalSaleMoney, 2) : "***") + "<LineBreak/>";
                    }
                    else
                    {
                        tagStr += "总额:" + (printSaleMoney ? PrintTemplate.WrapperByLargeFontSizeRun(MathCalculateUtil.RoundAsStringWithDecimalExactly(totalSaleMoney, 2)) : "***") + "<LineBreak/>";
                    }
                }
                if (sale.MlMoney.GetValueOrDefault() != 0)
                {
                    tagStr += "实收:" + (printSaleMoney ? PrintTemplate.WrapperByLargeFontSizeRun(MathCalculateUtil.RoundAsStringWithDecimalExactly(Math.Abs(totalRealMoney), 2)) : "***") + "<LineBreak/>";
                    // The MlMoney line is printed as an absolute value, two decimals, and is
                    // masked along with the other money figures.
                    tagStr += "抹零:" + (printSaleMoney ? MathCalculateUtil.RoundAsStringWithDecimalExactly(Math.Abs(sale.MlMoney.GetValueOrDefault()), 2) : "***") + "<LineBreak/>";

                }
                // The payment-method line is always printed; MakeSaleZffs receives the money flag
                // so it can mask amounts itself.
                tagStr += "支付方式:" + MakeSaleZffs(sale.PayList, printSaleMoney);
                tagStr += "</Paragraph>";
                templateString = templateString.Replace("#{PayInfo}", tagStr);
                if (hasVip)
                {
                    // The balance is printed with its sign flipped and is not masked by
                    // print_sale_money. A balance of -150 prints 应收欠款:150.00.
                    tagStr = "<Paragraph BorderBrush='#666' BorderThickness='0 1 0 0' Margin='0 5 0 0' Padding='0 5 0 0' TextAlignment='Left'>应收欠款:" + MathCalculateUtil.RoundAsStringWithDecimalExactly(-vipAccountBalance, 2);
                    tagStr += "</Paragraph>";
                    templateString = templateString.Replace("#{VipInfo}", tagStr);
                }
                else
                {
                    templateString = templateString.Replace("#{VipInfo}", "");
                }

                // The remark paragraph is opened by whichever of the remark and the void notice
                // comes first, and closed once at the end. An empty tagStr replaces #{Description}
                // with nothing.
                tagStr = "";
                var description = System.Security.SecurityElement.Escape(sale.ModifiedDescription);
                if (!string.IsNullOrWhiteSpace(description))
                {
                    tagStr += "<Paragraph BorderBrush='#666' BorderThickness='0 1 0 0' Margin='0 5 0 0' Padding='0 5 0 0' TextAlignment='Left'>备注:" + description;
                }
                // For document types IsZf accepts, the void notice adds the rejecting employee,
                // the rejection time as MM-dd HH:mm and the escaped reason.
                if (IsZf(sale.DocumentType))
                {
                    if (tagStr == "")
                    {
                        tagStr += "<Paragraph BorderBrush='#666' BorderThickness='0 1 0 0' Margin='0 5 0 0' Padding='0 5 0 0' TextAlignment='Left'>作废:";
                    }
                    else
                    {
                        tagStr += "<LineBreak/>作废:";
                    }
                    tagStr += "(" + System.Security.SecurityElement.Escape(sale.RejectedEmployeeName) + " " + sale.RejectedTime.GetValueOrDefault().ToString("MM-dd HH:mm") + ")" + System.Security.SecurityElement.Escape(sale.RejectedDescription);
                }
                if (tagStr != "")
                {
                    tagStr += "</Paragraph>";
                }
                templateString = templateString.Replace("#{Description}", tagStr);
                // MakeTenantInfo runs only after every sale tag has been replaced, so it works on
                // the complete ticket text.
                templateString = PrintTemplate.MakeTenantInfo(templateString, true);
                #endregion

                // The finished markup becomes a flow document for this document type and goes to
                // the dialog obtained at the start.
                DoPrint(printDialog, PrintTemplate.MakeFlowDocument(sale.DocumentType, templateString, true));
            }
            catch (Exception exception)
            {
                // Any failure while building or printing is only logged, message then stack trace.
                // The caller is not told, and nothing is printed.
                App.log.Error(exception.Message);
                App.log.Error(exception.StackTrace);
            }
        }
        #endregion

        /// <summary>
        /// Public entry point. Whenever a background task is used it returns before printing
        /// finishes; the balance and flag are passed through unchanged.
        /// </summary>
        public static void PrintSale(Sale sale, decimal vipAccountBalance, bool isDirectly)
        {
            // The "w" ticket mode bypasses this file's template entirely and hands the sale to
            // PrintSaleWide on a thread-pool task.
            if (PrintConfig.Get("print_ticket_mode") == "w")
            {
                // The task is not awaited, so any exception from PrintSaleWide is not seen here.
                Task.Run(() => PrintSaleWide(sale, vipAccountBalance, isDirectly));
            }
            else if (PrintTemplate.WmImageSource() == null && PrintTemplate.SkImageSource() == null)
            {
                // With neither image source returning a value, the ticket is built and printed on
                // a thread-pool thread. Exceptions raised after CheckPrinter are still logged
                // inside PrintSaleSync.
                Task.Run(() => PrintSaleSync(sale, vipAccountBalance, isDirectly));
            }
            else
            {
                // When either image source returns a value, printing runs on the caller's thread,
                // and PrintSale blocks until the ticket has been built and sent.
                PrintSaleSync(sale, vipAccountBalance, isDirectly);
            }
        }
    }
}
