/*
 * Builds narrow receipt markup for member settlements, supplier settlements and supply documents,
 * then prints it. Each of the three methods first checks the ticket mode and hands wide mode to a
 * separate method, then gets a printer from CheckPrinter and stops if the result is null. With a
 * printer, the record goes to SaveLastPrint before any markup is built. A template string is then
 * filled by replacing its #{...} markers one section at a time with XAML paragraphs. The filled
 * string passes through PrintTemplate.MakeTenantInfo and MakeFlowDocument before DoPrint, and any
 * exception along the way is logged rather than thrown.
 */
using ValriRa.common.utils;
using ValriRa.print.model;
using ValriRa.supplier.model;
using ValriRa.supply.model;
using ValriRa.tenant.model;
using ValriRa.vip.model;
using System;
using System.Windows.Controls;
using ValriRa.app;

namespace ValriRa.print.utils
{
    public static partial class PrintUtils
    {
        // 打印会员结算
        private static void PrintVip(VipPay vipPay, decimal vipAccountBalance, bool isDirectly)
        {
            // Wide mode is settled before the printer check, so the wide method does its own
            // printer handling and nothing below runs for it.
            if (PrintConfig.Get("print_ticket_mode") == "w")
            {
                PrintVipJsWide(vipPay, vipAccountBalance, isDirectly);
                return;
            }

            // When CheckPrinter yields null the method returns before SaveLastPrint, so the
            // last-print record is left untouched.
            PrintDialog p = CheckPrinter();
            if (p == null)
            {
                return;
            }

            // Everything from saving to printing sits in one try block, so a failure in any marker
            // step or in printing is only logged and the caller sees a normal return.
            try
            {
                // 保存最后一次打印结算单
                SaveLastPrint(vipPay);

                // The template is a XAML string. Each Replace below swaps one #{...} marker for a
                // finished fragment, and markers such as #{FontSizeTitle} or #{LargeFontSize}
                // inside those fragments are not substituted by this method.
                string flowDocumentAsXaml = PrintTemplate.JsTemplate;

                // 名称
                flowDocumentAsXaml = flowDocumentAsXaml.Replace("#{TenantName}", "<Paragraph TextAlignment='Center' FontSize='#{FontSizeTitle}'>" + MakeTenantName(vipPay.DocumentType, true) + "</Paragraph>");

                // 单头
                string headerText = "<Paragraph Margin='0 5 0 0' TextAlignment='Left'>" +
                    "时间:" + vipPay.RecordedTime.GetValueOrDefault().ToString("yyyy-MM-dd HH:mm:ss") + "<LineBreak/>" +
                    "单号:" + System.Security.SecurityElement.Escape(vipPay.PayCode) + "<LineBreak/>" +
                    "职员:" + System.Security.SecurityElement.Escape(vipPay.EmployeeName) + "<LineBreak/>" +
                    "客户:" + System.Security.SecurityElement.Escape(vipPay.VipName) + 
                    "</Paragraph>";
                // Pay code, employee name and member name pass through SecurityElement.Escape so
                // characters like < or & in them cannot break the XAML. The time is formatted
                // directly, and a null time prints as the DateTime default.
                flowDocumentAsXaml = flowDocumentAsXaml.Replace("#{Header}", headerText);

                // 结算信息
                string jsInfo;
                // Shared opening tag: a one-unit top rule, five units of margin and padding above,
                // left aligned. The balance and remark sections below reuse this same paragraph
                // style.
                string jsInfoHeader = "<Paragraph BorderBrush='#666' BorderThickness='0 1 0 0' Margin='0 5 0 0' Padding='0 5 0 0' TextAlignment='Left'>";
                // 会员结算
                if (vipPay.DocumentType == "HYJS" || vipPay.DocumentType == "HYJSFJ" || vipPay.DocumentType == "HYXDJS" || vipPay.DocumentType == "HYXDJSFJ")
                {
                    // The settlement types, with or without the FJ and XD variants, show the
                    // amount as preformatted by PayMoneyAsString, plus the discount rounded to two
                    // decimals.
                    jsInfo = jsInfoHeader + "结算金额:<Run FontSize='#{LargeFontSize}'>" + vipPay.PayMoneyAsString + "</Run><LineBreak/>" +
                       "优惠金额:" + MathCalculateUtil.RoundAsStringWithDecimalExactly(vipPay.MlMoney.GetValueOrDefault(), 2) + "<LineBreak/>" +
                       "支付方式:" + vipPay.PayModesAsString + 
                       "</Paragraph>";
                }
                // 会员退款
                else if (vipPay.DocumentType == "HYTK" || vipPay.DocumentType == "HYTKFJ")
                {
                    // Math.Abs drops any sign, so a PayMoney of -50 prints from 50.
                    jsInfo = jsInfoHeader + "退款金额:<Run FontSize='#{LargeFontSize}'>" + MathCalculateUtil.RoundAsStringWithDecimalExactly(Math.Abs(vipPay.PayMoney.GetValueOrDefault()), 2) + "</Run><LineBreak/>" +
                       "支付方式:" + vipPay.PayModesAsString + "</Paragraph>";
                } else
                {
                    // Any other document type ends the method without printing, and SaveLastPrint
                    // has already run by this point.
                    return;
                }
                flowDocumentAsXaml = flowDocumentAsXaml.Replace("#{JsInfo}", jsInfo);

                // 欠款信息
                string balanceInfo = "<Paragraph BorderBrush='#666' BorderThickness='0 1 0 0' Margin='0 5 0 0' Padding='0 5 0 0' TextAlignment='Left'>应收欠款:" + PrintTemplate.WrapperByLargeFontSizeRun(MathCalculateUtil.RoundAsStringWithDecimalExactly(-vipAccountBalance, 2)) + "</Paragraph>";
                // The balance is negated before printing. An account balance of -120.5 is shown
                // under 应收欠款 from 120.5, and a positive balance shows as negative.
                flowDocumentAsXaml = flowDocumentAsXaml.Replace("#{BalanceInfo}", balanceInfo);

                // 备注
                string description = "";
                // Escaping happens before the whitespace check, so the tests below run on the
                // escaped remark.
                string remark = System.Security.SecurityElement.Escape(vipPay.Description);
                // IsZf decides from the document type alone whether the void line is added.
                bool isZf = IsZf(vipPay.DocumentType);
                // The paragraph is opened only for a remark, a void, or both. With neither,
                // description stays empty and the #{Description} marker is replaced by nothing, so
                // no empty bordered block prints.
                if (!string.IsNullOrWhiteSpace(remark) || isZf)
                {
                    description += "<Paragraph BorderBrush='#666' BorderThickness='0 1 0 0' Margin='0 5 0 0' Padding='0 5 0 0' TextAlignment='Left'>";
                    if (!string.IsNullOrWhiteSpace(remark))
                    {
                        description += "备注:" + remark;
                    }
                    if (isZf)
                    {
                        // The line break goes in only when both parts are present. A remark alone
                        // gives "备注:x", a void alone gives "作废:(...)", and both give the remark, a
                        // break, then the void.
                        if (!string.IsNullOrWhiteSpace(remark))
                        {
                            description += "<LineBreak />";
                        }
                        // The void line reads the employee and the month-day hour:minute in
                        // parentheses, followed by the void reason. A null reject time formats as
                        // the DateTime default.
                        description += "作废:(" + System.Security.SecurityElement.Escape(vipPay.RejectedEmployeeName) + " " + vipPay.RejectedTime.GetValueOrDefault().ToString("MM-dd HH:mm") + ")" + System.Security.SecurityElement.Escape(vipPay.RejectedDescription);
                    }
                    description += "</Paragraph>";
                }
                flowDocumentAsXaml = flowDocumentAsXaml.Replace("#{Description}", description);

                // 租户信息
                flowDocumentAsXaml = PrintTemplate.MakeTenantInfo(flowDocumentAsXaml, false);
                
                // MakeTenantInfo runs after every other marker is filled, and MakeFlowDocument
                // receives the document type together with the finished string.
                DoPrint(p, PrintTemplate.MakeFlowDocument(vipPay.DocumentType, flowDocumentAsXaml, true));
            }
            catch (Exception ex)
            {
                // Only the message and stack trace are logged. The exception is not rethrown, so
                // callers cannot tell a failed print from a successful one.
                App.log.Error(ex.Message);
                App.log.Error(ex.StackTrace);
            }
        }

        // 打印供商结算
        private static void PrintSupplier(SupplierPay supplierPay, decimal supplierAccountBalance, bool isDirectly)
        {
            // Same flow as PrintVip: wide mode first, then the printer check, then the save and
            // the filling of the settlement template.
            if (PrintConfig.Get("print_ticket_mode") == "w")
            {
                PrintSupplierJsWide(supplierPay, supplierAccountBalance, isDirectly);
                return;
            }
            
            PrintDialog p = CheckPrinter();
            if (p == null)
            {
                return;
            }

            try
            {
                // 保存最后一次打印结算单
                SaveLastPrint(supplierPay);

                string flowDocumentAsXaml = PrintTemplate.JsTemplate;

                // 租户名称
                flowDocumentAsXaml = flowDocumentAsXaml.Replace("#{TenantName}", "<Paragraph TextAlignment='Center' FontSize='#{FontSizeTitle}'>" + MakeTenantName(supplierPay.DocumentType, true) + "</Paragraph>");

                // 单头
                string headerText = "<Paragraph Margin='0 5 0 0' TextAlignment='Left'>" +
                    "时间:" + supplierPay.RecordedTime.GetValueOrDefault().ToString("yyyy-MM-dd HH:mm:ss") + "<LineBreak/>" +
                    "单号:" + System.Security.SecurityElement.Escape(supplierPay.PayCode) + "<LineBreak/>" +
                    "职员:" + System.Security.SecurityElement.Escape(supplierPay.EmployeeName) + "<LineBreak/>" +
                    (supplierPay.SupplierRole == 2 ? "供商:" : "货主:") + System.Security.SecurityElement.Escape(supplierPay.SupplierName) +
                    "</Paragraph>";
                // SupplierRole 2 labels the party 供商; every other role value labels it 货主.
                flowDocumentAsXaml = flowDocumentAsXaml.Replace("#{Header}", headerText);

                // 结算信息
                string jsInfo;
                string jsInfoHeader = "<Paragraph BorderBrush='#666' BorderThickness='0 1 0 0' Margin='0 5 0 0' Padding='0 5 0 0' TextAlignment='Left'>";
                if (supplierPay.DocumentType == "GSJS" || supplierPay.DocumentType == "GSJSFJ" || supplierPay.DocumentType == "GSXDJS" || supplierPay.DocumentType == "GSXDJSFJ")
                {
                    // Unlike the member receipt, the settlement amount here is rounded from
                    // PayMoney rather than taken from a preformatted property, and the discount is
                    // labelled 抹零.
                    jsInfo = jsInfoHeader + "结算金额:<Run FontSize='#{LargeFontSize}'>" + MathCalculateUtil.RoundAsStringWithDecimalExactly(supplierPay.PayMoney.GetValueOrDefault(), 2) + "</Run><LineBreak/>" +
                       "抹零金额:" + MathCalculateUtil.RoundAsStringWithDecimalExactly(supplierPay.MlMoney.GetValueOrDefault(), 2) + "<LineBreak/>" +
                       "支付方式:" + supplierPay.PayModesAsString +
                       "</Paragraph>";
                }
                else if (supplierPay.DocumentType == "GSTK" || supplierPay.DocumentType == "GSTKFJ")
                {
                    // For refunds the role also chooses the label: role 2 prints 退款金额, any other
                    // role prints 平账金额, and both use the absolute amount.
                    jsInfo = jsInfoHeader + (supplierPay.SupplierRole == 2 ? "退款金额:" : "平账金额:") + "<Run FontSize='#{LargeFontSize}'>" + MathCalculateUtil.RoundAsStringWithDecimalExactly(Math.Abs(supplierPay.PayMoney.GetValueOrDefault()), 2) + "</Run><LineBreak/>" +
                        "支付方式:" + supplierPay.PayModesAsString + "</Paragraph>";
                }
                else
                {
                    // Unrecognized types return after SaveLastPrint, as in PrintVip.
                    return;
                }
                flowDocumentAsXaml = flowDocumentAsXaml.Replace("#{JsInfo}", jsInfo);

                // 欠款信息
                string balanceInfo = "<Paragraph BorderBrush='#666' BorderThickness='0 1 0 0' Margin='0 5 0 0' Padding='0 5 0 0' TextAlignment='Left'>应结货款:<Run FontSize='#{LargeFontSize}'>" + MathCalculateUtil.RoundAsStringWithDecimalExactly(supplierAccountBalance, 2) + "</Run></Paragraph>";
                // The supplier balance is printed as given, without the negation PrintVip applies,
                // so a balance of 80 prints from 80.
                flowDocumentAsXaml = flowDocumentAsXaml.Replace("#{BalanceInfo}", balanceInfo);

                // 备注
                string description = "";
                string remark = System.Security.SecurityElement.Escape(supplierPay.Description);
                bool isZf = IsZf(supplierPay.DocumentType);
                // Same rule as the member receipt. The block exists only for a remark, a void, or
                // both, and the break goes between them only when both are present.
                if (!string.IsNullOrWhiteSpace(remark) || isZf)
                {
                    description += "<Paragraph BorderBrush='#666' BorderThickness='0 1 0 0' Margin='0 5 0 0' Padding='0 5 0 0' TextAlignment='Left'>";
                    if (!string.IsNullOrWhiteSpace(remark))
                    {
                        description += "备注:" + remark;
                    }
                    if (isZf)
                    {
                        if (!string.IsNullOrWhiteSpace(remark))
                        {
                            description += "<LineBreak />";
                        }
                        description += "作废:(" + System.Security.SecurityElement.Escape(supplierPay.RejectedEmployeeName) + " " + supplierPay.RejectedTime.GetValueOrDefault().ToString("MM-dd HH:mm") + ")" + System.Security.SecurityElement.Escape(supplierPay.RejectedDescription);
                    }
                    description += "</Paragraph>";
                }
                flowDocumentAsXaml = flowDocumentAsXaml.Replace("#{Description}", description);

                // 租户信息
                flowDocumentAsXaml = PrintTemplate.MakeTenantInfo(flowDocumentAsXaml, false);

                // Tenant info is merged last, then the document is built for the supplier
                // payment's type and printed.
                DoPrint(p, PrintTemplate.MakeFlowDocument(supplierPay.DocumentType, flowDocumentAsXaml, true));
            }
            catch (Exception ex)
            {
                App.log.Error(ex.Message);
                App.log.Error(ex.StackTrace);
            }
        }

        // 打印供应单
        private static void PrintSupplyJs(Supply supply, decimal supplierAccountBalance, bool isDirectly)
        {
            // In wide mode supplierAccountBalance is not passed on. The wide method receives only
            // the supply and the flag.
            if (PrintConfig.Get("print_ticket_mode") == "w")
            {
                PrintSupplyWide(supply, isDirectly);
                return;
            }

            PrintDialog p = CheckPrinter();
            if (p == null)
            {
                return;
            }

            try
            {
                // 保存最后一次打印单
                SaveLastPrint(supply);

                // The supply template is filled through #{Product}, #{Summary} and #{SupplierInfo}
                // as well as the name, header and description markers.
                string flowDocumentAsXaml = PrintTemplate.SupplyTemplate;
    
                // 名称
                flowDocumentAsXaml = flowDocumentAsXaml.Replace("#{TenantName}", "<Paragraph TextAlignment='Center' FontSize='#{FontSizeTitle}'>" + MakeTenantName(supply.DocumentType, true) + "</Paragraph>");

                // 单头
                string headerText = "<Paragraph Margin='0 5 0 0' TextAlignment='Left'>" +
                    "时间:" + supply.RecordedTime.GetValueOrDefault().ToString("yyyy-MM-dd HH:mm:ss") + "<LineBreak/>" +
                    "单号:" + System.Security.SecurityElement.Escape(supply.SupplyCode) + "<LineBreak/>" +
                    "职员:" + System.Security.SecurityElement.Escape(supply.EmployeeName) + "<LineBreak/>" +
                    (supply.IsJh ? "供商:" : "货主:") + System.Security.SecurityElement.Escape(supply.SupplierName) + "<LineBreak/>" +
                    "批次:" + System.Security.SecurityElement.Escape(supply.SupplyBatchCode + " " + supply.CarNoOrCustom) +
                    "</Paragraph>";
                // IsJh picks the party label. The batch line joins the batch code and
                // CarNoOrCustom with a space before escaping the whole text.
                flowDocumentAsXaml = flowDocumentAsXaml.Replace("#{Header}", headerText);

                // 商品
                string productText = "";
                // 重量单位
                string weightUnitStr = TenantConfig.GetProductWeightUnit();

                // With print_horizontal off, each item is laid out as a stacked paragraph. With it
                // on, all items go into one four-column table.
                if (!PrintConfig.IsPrintItem("print_horizontal"))
                {
                    // i counts items so the first paragraph can carry the top rule and the last
                    // one can skip the trailing separator.
                    int i = 0;
                    int itemCount = supply.ItemList.Count;
                    foreach (SupplyItem supplyItem in supply.ItemList)
                    {
                        // Only the first item gets the bordered, margined paragraph that divides
                        // it from the header. Later items use a plainer paragraph.
                        if (i == 0)
                        {
                            productText += "<Paragraph BorderBrush='#666' BorderThickness='0 1 0 0' Margin='0 5 0 0' Padding='0 5 0 0' TextAlignment='Left'>";
                        }
                        else
                        {
                            productText += "<Paragraph BorderBrush='#888' Padding='0 5 0 0' TextAlignment='Left'>";
                        }

                        productText += System.Security.SecurityElement.Escape(supplyItem.ProductName);
                        productText += "<LineBreak/>数量:";

                        // SupplyMode 2 shows the count with 件. Any other mode shows the weight
                        // with the tenant's weight unit.
                        if (supplyItem.SupplyMode == 2)
                        {
                            productText += MathCalculateUtil.ToString(supplyItem.SupplyCount, "0.####") + "件";
                        }
                        else
                        {
                            productText += MathCalculateUtil.ToString(supplyItem.SupplyWeight, "0.####") + weightUnitStr;
                        }

                        productText += "<LineBreak/>单价:" + MathCalculateUtil.RoundAsStringWithDecimalExactly(supplyItem.SupplyPrice.GetValueOrDefault(), 2);
                        productText += "<LineBreak/>金额:<Run FontSize='#{LargeFontSize}'>" + MathCalculateUtil.RoundAsStringWithDecimalExactly(supplyItem.SupplyMoney.GetValueOrDefault(), 2) + "</Run></Paragraph>";
                        // A thin separator paragraph follows every item except the last. With
                        // three items, separators come after the first and second only, and a
                        // single item gets none.
                        if (i != itemCount - 1)
                        {
                            productText += "<Paragraph BorderBrush='#666' FontSize='1' BorderThickness='0 0 0 1' Padding='0 5 0 0' Margin='#{HalfMargin}'/>";
                        }

                        i++;
                    }
                }
                else
                {
                    // tr collects one TableRow per item, and these rows are spliced in after the
                    // bold header row below.
                    string tr = "";

                    foreach (SupplyItem supplyItem in supply.ItemList)
                    {
                        string qty;
                        if (supplyItem.SupplyMode == 2)
                        {
                            // Same mode rule as the stacked layout, with a null count or weight
                            // treated as 0.
                            qty = MathCalculateUtil.ToString(supplyItem.SupplyCount.GetValueOrDefault(), "0.####") + "件";
                        }
                        else
                        {
                            qty = MathCalculateUtil.ToString(supplyItem.SupplyWeight.GetValueOrDefault(), "0.####") + weightUnitStr;
                        }

                        tr += "<TableRow>\n" +
                                "                                <TableCell>\n" +
                                "                                    <Paragraph TextAlignment='Left'>" + System.Security.SecurityElement.Escape(supplyItem.ProductName) + "</Paragraph>\n" +
                                "                                </TableCell>\n" +
                                "                                <TableCell>\n" +
                                "                                    <Paragraph TextAlignment='Right'>" + qty + "</Paragraph>\n" +
                                "                                </TableCell>\n" +
                                "                                <TableCell >\n" +
                                "                                    <Paragraph TextAlignment='Right'>" + MathCalculateUtil.RoundAsStringWithDecimalExactly(supplyItem.SupplyPrice.GetValueOrDefault(), 2) + "</Paragraph>\n" +
                                "                                </TableCell>\n" +
                                "                                <TableCell >\n" +
                                "                                    <Paragraph TextAlignment='Right'>" + MathCalculateUtil.RoundAsStringWithDecimalExactly(supplyItem.SupplyMoney.GetValueOrDefault(), 2) + "</Paragraph>\n" +
                                "                                </TableCell>\n" +
                                "                            </TableRow>\n";
                    }

                    // Column widths stay as the markers #{Cw1} to #{Cw4} in this markup. This
                    // method does not fill them.
                    productText += "    <Table BorderBrush='#666' BorderThickness='0 1 0 0' Margin='0 2 0 0'>\n" +
                                "        <Table.Columns>\n" +
                                "            <TableColumn Width='#{Cw1}' />\n" +
                                "            <TableColumn Width='#{Cw2}' />\n" +
                                "            <TableColumn Width='#{Cw3}' />\n" +
                                "            <TableColumn Width='#{Cw4}' />\n" +
                                "        </Table.Columns>\n" +
                                "        <TableRowGroup>\n" +
                                "            <TableRow FontWeight='Bold'>\n" +
                                "                <TableCell >\n" +
                                "                    <Paragraph TextAlignment='Left'>商品</Paragraph>\n" +
                                "                </TableCell>\n" +
                                "                <TableCell >\n" +
                                "                    <Paragraph TextAlignment='Right'>数量</Paragraph>\n" +
                                "                </TableCell>\n" +
                                "                <TableCell >\n" +
                                "                    <Paragraph TextAlignment='Right'>单价</Paragraph>\n" +
                                "                </TableCell>\n" +
                                "                <TableCell >\n" +
                                "                    <Paragraph TextAlignment='Right'>金额</Paragraph>\n" +
                                "                </TableCell>\n" +
                                "            </TableRow>\n" +
                                tr +
                                "        </TableRowGroup>\n" +
                                "    </Table>";
                }
                
                // In the stacked layout an empty ItemList leaves productText empty, so the marker
                // is simply removed. The table layout still prints its header row.
                flowDocumentAsXaml = flowDocumentAsXaml.Replace("#{Product}", productText);

                // 合计信息
                string summaryText = "<Paragraph BorderBrush='#666' BorderThickness='0 1 0 0' Margin='0 5 0 0' Padding='0 5 0 0' TextAlignment='Left'>";
                // Count and weight appear only when they are nonzero, and they are shown as
                // absolute values, so a count of -4 prints as 4.
                if (supply.SupplyCount.GetValueOrDefault() != 0)
                {
                    summaryText += "件数:" + MathCalculateUtil.ToString(Math.Abs(supply.SupplyCount.GetValueOrDefault()), "0.####") + " ";
                }

                if (supply.SupplyWeight.GetValueOrDefault() != 0)
                {
                    summaryText += "重量:" + MathCalculateUtil.ToString(Math.Abs(supply.SupplyWeight.GetValueOrDefault()), "0.####");
                }

                string moneyText = MathCalculateUtil.RoundAsStringWithDecimalExactly(Math.Abs(supply.SupplyMoney.GetValueOrDefault()), 2);
                // The total is enlarged only when MlMoney is 0. With MlMoney 0.3 the total stays
                // normal size, and for IsJh documents the 实付 line below carries the large font
                // instead.
                if (supply.MlMoney.GetValueOrDefault() == 0)
                {
                    moneyText = "<Run FontSize='#{LargeFontSize}'>" + moneyText + "</Run>";
                }
                summaryText += "<LineBreak/>金额:" + moneyText + "</Paragraph>";

                // The payment paragraph is added only for IsJh documents. Other supply documents
                // end the summary at the total.
                if (supply.IsJh)
                {
                    summaryText += "<Paragraph BorderBrush='#666' BorderThickness='0 1 0 0' Margin='0 5 0 0' Padding='0 5 0 0' TextAlignment='Left'>";
                    // The paid and rounding-off lines appear only for a positive MlMoney. A zero
                    // or negative value skips them and prints only the payment method.
                    if (supply.MlMoney.GetValueOrDefault() > 0 && supply.MlMoney != null)
                    {
                        summaryText += "实付:" + PrintTemplate.WrapperByLargeFontSizeRun(MathCalculateUtil.RoundAsStringWithDecimalExactly(Math.Abs(supply.RealMoney.GetValueOrDefault()), 2)) + "<LineBreak/>";
                        summaryText += "抹零:" + MathCalculateUtil.RoundAsStringWithDecimalExactly(Math.Abs(supply.MlMoney.GetValueOrDefault()), 2) + "<LineBreak/>";
                    }
                    // The payment method closes the paragraph whether or not the paid and
                    // rounding-off lines were added.
                    summaryText += "支付方式:" + supply.ZFFS + "</Paragraph>";
                }
                flowDocumentAsXaml = flowDocumentAsXaml.Replace("#{Summary}", summaryText);

                // 供应商信息 必须 是购进；不是暂存供应商
                if (supply.IsJh && supply.SupplierCode != "0000")
                {
                    string supplierInfoText = "<Paragraph BorderBrush='#666' BorderThickness='0 1 0 0' Margin='0 5 0 0' Padding='0 5 0 0' TextAlignment='Left'>";
                    supplierInfoText += "应付欠款:" + MathCalculateUtil.RoundAsStringWithDecimalExactly(supplierAccountBalance, 2) + "</Paragraph>";
                    // The balance owed is printed as passed in, without negation.
                    flowDocumentAsXaml = flowDocumentAsXaml.Replace("#{SupplierInfo}", supplierInfoText);
                }
                else
                {
                    // Clearing the marker keeps the literal #{SupplierInfo} text off the receipt
                    // when the condition fails.
                    flowDocumentAsXaml = flowDocumentAsXaml.Replace("#{SupplierInfo}", "");
                }
                
                // 备注
                string descriptionText = "";
                // The remark comes from ModifiedDescription and is escaped only when appended. The
                // paragraph is built step by step, and descriptionText being empty tells whether
                // it is already open.
                string desStr = supply.ModifiedDescription;
                if (!string.IsNullOrWhiteSpace(desStr))
                {
                    descriptionText += "<Paragraph BorderBrush='#666' BorderThickness='0 1 0 0' Margin='0 5 0 0' Padding='0 5 0 0' TextAlignment='Left'>备注:" + System.Security.SecurityElement.Escape(desStr);
                }

                if (IsZf(supply.DocumentType))
                {
                    // If no remark opened the paragraph, the void text opens it. Otherwise the
                    // void text follows a line break inside the same paragraph.
                    if (descriptionText == "")
                    {
                        descriptionText += "<Paragraph BorderBrush='#666' BorderThickness='0 1 0 0' Margin='0 5 0 0' Padding='0 5 0 0' TextAlignment='Left'>作废:";
                    }
                    else
                    {
                        descriptionText += "<LineBreak/>作废:";
                    }
                    descriptionText += "(" + System.Security.SecurityElement.Escape(supply.RejectedEmployeeName) + " " + supply.RejectedTime.GetValueOrDefault().ToString("MM-dd HH:mm") + ")" + System.Security.SecurityElement.Escape(supply.RejectedDescription);
                }
                // The closing tag is added only when something opened the paragraph, so with
                // neither a remark nor a void the marker is replaced by nothing.
                if (descriptionText != "")
                {
                    descriptionText += "</Paragraph>";
                }
                
                flowDocumentAsXaml = flowDocumentAsXaml.Replace("#{Description}", descriptionText);

                // 租户信息
                flowDocumentAsXaml = PrintTemplate.MakeTenantInfo(flowDocumentAsXaml, false);

                // DoPrint gets the built document only after tenant info is merged. A failure
                // anywhere above is caught and logged below.
                DoPrint(p, PrintTemplate.MakeFlowDocument(supply.DocumentType, flowDocumentAsXaml, true));
            }
            catch (Exception ex)
            {
                // As in the other two methods, the error is logged and not rethrown.
                App.log.Error(ex.Message);
                App.log.Error(ex.StackTrace);
            }
        }
    }
}
