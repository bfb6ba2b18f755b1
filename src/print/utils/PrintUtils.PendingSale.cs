/*
 * Turns a pending sale or a supply balance into XAML text by filling the #{...} placeholders of
 * PrintTemplate strings with escaped names, formatted quantities and rounded amounts, then hands
 * the result to the shared print helpers. Each print routine first asks CheckPrinter for a dialog
 * and stops when none comes back. It then records the document through SaveLastPrint, replaces
 * placeholders in sequence, and ends with a PrintTemplate document builder followed by DoPrint or
 * DoPrintWide. On the sale ticket, PrintConfig switches decide whether counts, prices and amounts
 * appear or are masked as "***", and which of two product layouts is used. The public entry points
 * mostly queue work on thread-pool tasks, so printing can finish after they return, and failures
 * are only logged.
 */
using System;
using System.Security;
using System.Threading.Tasks;
using ValriRa.common.utils;
using ValriRa.pending.model;
using ValriRa.print.model;
using ValriRa.supplier.model;
using ValriRa.supply.model;
using ValriRa.tenant.model;
using ValriRa.vip.model;

namespace ValriRa.print.utils
{
    public static partial class PrintUtils
    {
        /// <summary>
        /// Builds and prints one pending-sale ticket on whatever thread calls it, reading display
        /// switches from PrintConfig and tenant settings from TenantConfig. Returns quietly when
        /// CheckPrinter yields no dialog. Any exception thrown while building or printing is logged
        /// with its stack trace and swallowed, so callers never see a failure.
        /// </summary>
        private static void PrintPendingSaleSync(PendingSale pendingSale, bool isDirectly)
        {
            System.Windows.Controls.PrintDialog printDialog = CheckPrinter();
            if (printDialog == null)
            {
                return;
            }
            try
            {

               

                // Runs before any template text is built, so the sale is already recorded as the
                // last print even if a later step throws and nothing reaches the printer.
                SaveLastPrint(pendingSale);

                String rt = PrintTemplate.SaleTemplate;
                //租户行展示处理 
                rt = rt.Replace("#{TenantName}", "<Paragraph TextAlignment='Center' FontSize='#{FontSizeTitle}'>" + MakeTenantName(pendingSale.DocumentType, true) + "</Paragraph>");
                // A missing CreatedTime prints as the DateTime default instead of failing. Names
                // and codes are escaped before they are inserted into the XAML.
                String empolyeeInfo = "<Paragraph Margin='0 5 0 0' TextAlignment='Left'>时间:" + pendingSale.CreatedTime.GetValueOrDefault().ToString("yyyy-MM-dd HH:mm:ss") + "<LineBreak/>单号:" + SecurityElement.Escape(pendingSale.SaleCode) + "<LineBreak/>职员:" + SecurityElement.Escape(pendingSale.EmployeeName) + "<LineBreak/>客户:" + SecurityElement.Escape(pendingSale.VipName) + "</Paragraph>";
                rt = rt.Replace("#{Header}", empolyeeInfo);

                //商品
                bool PrintHorizontal = !PrintConfig.IsPrintItem("print_horizontal");
                // These three switches mask the quantity, unit price and amount figures: a
                // switched-off value prints as "***" in both layouts and in the totals.
                bool PrintSaleCount = PrintConfig.IsPrintItem("print_sale_count");
                bool PrintSalePrice = PrintConfig.IsPrintItem("print_sale_price");
                bool PrintSaleMoney = PrintConfig.IsPrintItem("print_sale_money");
                // ExtraInfo and BasketInfo collect one entry per product with a nonzero extra or
                // basket count, joined by line breaks. They stay empty when no product has one,
                // which later removes their sections and their summary lines.
                String ExtraInfo = "";
                String BasketInfo = "";
                // ExtraName labels the extra entries and their summary line, and wUnit is appended
                // to weights in the count text.
                String ExtraName = TenantConfig.GetExtraName();
                String wUnit = TenantConfig.GetProductWeightUnit();
                String ProductInfo = "";
                // pc is the zero-based index of the current product and pi the number of products;
                // only the stacked layout uses them, to style the first paragraph and to place
                // separators.
                int pc;
                int pi;
                if (PrintHorizontal)
                {
                    pc = 0;
                    pi = pendingSale.ProductList.Count;
                    foreach (PendingSaleProduct ipj in pendingSale.ProductList)
                    {
                        PendingSaleProduct item = ipj;
                        // Counts, prices and amounts are printed as absolute values, so negative
                        // figures lose their sign. For example, ExtraCount -2, ExtraPrice 5 and
                        // ExtraMoney -10 print as 2, 5 and 10, with the money parts rounded to two
                        // decimals inside a large-font run.
                        if (item.ExtraCount.GetValueOrDefault() != 0)
                        {
                            // A line break is added only between entries, never before the first
                            // one.
                            if (!string.IsNullOrWhiteSpace(ExtraInfo))
                            {
                                ExtraInfo += "<LineBreak/>";
                            }
                            ExtraInfo += ExtraName + "(" + SecurityElement.Escape(item.ProductName) + "):<LineBreak/>" + PrintTemplate.WrapperByLargeFontSizeRun(Math.Abs(item.ExtraCount.GetValueOrDefault()) + "×" + MathCalculateUtil.RoundAsStringWithDecimalExactly(Math.Abs(item.ExtraPrice.GetValueOrDefault()), 2) + "=" + MathCalculateUtil.RoundAsStringWithDecimalExactly(Math.Abs(item.ExtraMoney.GetValueOrDefault()), 2));
                        }
                        if (item.BasketCount.GetValueOrDefault() != 0)
                        {
                            if (!string.IsNullOrWhiteSpace(BasketInfo))
                            {
                                BasketInfo += "<LineBreak/>";
                            }
                            BasketInfo += "押筐(" + SecurityElement.Escape(item.ProductName) + "):<LineBreak/>" + PrintTemplate.WrapperByLargeFontSizeRun(Math.Abs(item.BasketCount.GetValueOrDefault()) + "×" + MathCalculateUtil.RoundAsStringWithDecimalExactly(Math.Abs(item.BasketPrice.GetValueOrDefault()), 2) + "=" + MathCalculateUtil.RoundAsStringWithDecimalExactly(Math.Abs(item.BasketMoney.GetValueOrDefault()), 2));
                        }
                        // Stays "***" when the count switch is off, and also when the switch is on
                        // but both the product count and the weight are zero.
                        String count = "***";
                        if (PrintSaleCount)
                        {
                            decimal pc1 = Math.Abs(item.ProductCount.GetValueOrDefault());
                            decimal pw = Math.Abs(item.ProductWeight.GetValueOrDefault());
                            // When both count and weight are present, both print; for example 3
                            // pieces and 12.5 weight give 3, the piece label, then 12.5 followed
                            // by the tenant weight unit.
                            if (pc1 > 0 && pw > 0)
                            {
                                count = MathCalculateUtil.ToString(pc1, "0.####") + "件/" + MathCalculateUtil.ToString(pw, "0.####") + wUnit;
                            }
                            else if (pc1 > 0)
                            {
                                count = MathCalculateUtil.ToString(pc1, "0.####") + "件";
                            }
                            else if (pw > 0)
                            {
                                count = MathCalculateUtil.ToString(pw, "0.####") + wUnit;
                            }
                        }
                        String price = "***";
                        if (PrintSalePrice)
                        {
                            // The unit price is the after-discount price and, unlike the other
                            // figures, keeps its sign.
                            price = MathCalculateUtil.RoundAsStringWithDecimalExactly(item.PriceAfterDiscount.GetValueOrDefault(), 2);
                        }
                        String saleMoney = "***";
                        if (PrintSaleMoney)
                        {
                            // Only the amount is wrapped in a large-font run in this layout; the
                            // table layout prints it plain.
                            saleMoney = "<Run FontSize='#{LargeFontSize}'>" + MathCalculateUtil.RoundAsStringWithDecimalExactly(Math.Abs(item.SaleMoney.GetValueOrDefault()), 2) + "</Run>";
                        }
                        // The first product paragraph carries the top border that separates the
                        // products from the header.
                        if (pc == 0)
                        {
                            ProductInfo += "<Paragraph BorderBrush='#666' BorderThickness='0 1 0 0' Margin='0 5 0 0' Padding='0 5 0 0' TextAlignment='Left'>";
                        }
                        else
                        {
                            ProductInfo += "<Paragraph Padding='0 5 0 0' TextAlignment='Left'>";
                        }
                        ProductInfo += SecurityElement.Escape(item.ProductName);
                        // For products weighed with a tare (PeelFlag 1), the gross weight is
                        // PeelWeight plus ProductWeight. For example, 10 net and 1.5 tare print
                        // 11.5 gross and 1.5 tare. Both figures are masked by the count switch.
                        if (item.PeelFlag != null && item.PeelFlag.GetValueOrDefault() == 1)
                        {
                            ProductInfo += " 毛重:" + (PrintSaleCount ? MathCalculateUtil.ToString(Math.Abs(item.PeelWeight.GetValueOrDefault() + item.ProductWeight.GetValueOrDefault()), "0.####") : "***") + " 皮重:" + (PrintSaleCount ? MathCalculateUtil.ToString(Math.Abs(item.PeelWeight.GetValueOrDefault()), "0.####") : "***");
                        }

                        ProductInfo += "<LineBreak/>数量:" + count + "<LineBreak/>单价:" + price + "<LineBreak/>金额:" + saleMoney;
                        ProductInfo += "</Paragraph>";
                        // Separators go between products only: with three products, pc 0 and pc 1
                        // each add one and the last product adds none.
                        if (pc != (pi - 1))
                        {
                            ProductInfo += "<Paragraph BorderBrush='#666' FontSize='1' BorderThickness='0 0 0 1' Padding='0 5 0 0' Margin='#{HalfMargin}'/>";
                        }

                        pc++;
                    }

                }
                else
                {
                    // In the table layout, rows are collected in content and wrapped after the
                    // loop in a table with a bold header row. An empty product list yields a table
                    // holding only the header.
                    string content = "";
                    foreach (PendingSaleProduct ipj in pendingSale.ProductList)
                    {
                        PendingSaleProduct item = ipj;
                        if (item.ExtraCount.GetValueOrDefault() != 0)
                        {
                            if (!string.IsNullOrWhiteSpace(ExtraInfo))
                            {
                                ExtraInfo += "<LineBreak/>";
                            }
                            // Same entry as in the stacked layout, but kept on one line and
                            // without the large-font run.
                            ExtraInfo += ExtraName + "(" + SecurityElement.Escape(item.ProductName) + "):" + (Math.Abs(item.ExtraCount.GetValueOrDefault()) + "×" + MathCalculateUtil.RoundAsStringWithDecimalExactly(Math.Abs(item.ExtraPrice.GetValueOrDefault()), 2) + "=" + MathCalculateUtil.RoundAsStringWithDecimalExactly(Math.Abs(item.ExtraMoney.GetValueOrDefault()), 2));
                        }
                        if (item.BasketCount.GetValueOrDefault() != 0)
                        {
                            if (!string.IsNullOrWhiteSpace(BasketInfo))
                            {
                                BasketInfo += "<LineBreak/>";
                            }
                            BasketInfo += "押筐(" + SecurityElement.Escape(item.ProductName) + "):" + (Math.Abs(item.BasketCount.GetValueOrDefault()) + "×" + MathCalculateUtil.RoundAsStringWithDecimalExactly(Math.Abs(item.BasketPrice.GetValueOrDefault()), 2) + "=" + MathCalculateUtil.RoundAsStringWithDecimalExactly(Math.Abs(item.BasketMoney.GetValueOrDefault()), 2));
                        }
                        String count = "***";
                        if (PrintSaleCount)
                        {
                            decimal pc1 = Math.Abs(item.ProductCount.GetValueOrDefault());
                            decimal pw = Math.Abs(item.ProductWeight.GetValueOrDefault());
                            if (pc1 > 0 && pw > 0)
                            {
                                // The table cell shows count and weight without units when both
                                // are present, for example "3/12.5"; the single-value cases keep
                                // their units.
                                count = MathCalculateUtil.ToString(pc1, "0.####") + "/" + MathCalculateUtil.ToString(pw, "0.####");
                            }
                            else if (pc1 > 0)
                            {
                                count = MathCalculateUtil.ToString(pc1, "0.####") + "件";
                            }
                            else if (pw > 0)
                            {
                                count = MathCalculateUtil.ToString(pw, "0.####") + wUnit;
                            }
                        }
                        String price = "***";
                        if (PrintSalePrice)
                        {
                            price = MathCalculateUtil.RoundAsStringWithDecimalExactly(item.PriceAfterDiscount.GetValueOrDefault(), 2);
                        }
                        String saleMoney = "***";
                        if (PrintSaleMoney)
                        {
                            saleMoney = MathCalculateUtil.RoundAsStringWithDecimalExactly(Math.Abs(item.SaleMoney.GetValueOrDefault()), 2);
                        }
                        // A tare-weighed product takes two rows. The first holds the name and
                        // weights across all four columns; the second holds the count across the
                        // first two columns, followed by price and amount.
                        if (item.PeelFlag != null && item.PeelFlag.GetValueOrDefault() == 1)
                        {
                            var peelWeight = " 毛重:" + (PrintSaleCount ? MathCalculateUtil.ToString(Math.Abs(item.PeelWeight.GetValueOrDefault() + item.ProductWeight.GetValueOrDefault()), "0.####") : "***") + " 皮重:" + (PrintSaleCount ? MathCalculateUtil.ToString(Math.Abs(item.PeelWeight.GetValueOrDefault()), "0.####") : "***");
                            content +=
                                $@"<TableRow>
                                <TableCell ColumnSpan='4'>
                                    <Paragraph TextAlignment='Left'>{SecurityElement.Escape(item.ProductName)}{peelWeight}</Paragraph>
                                </TableCell>
                            </TableRow>
";

                            content +=
                                $@"<TableRow>
                                <TableCell ColumnSpan='2'>
                                    <Paragraph TextAlignment='Right'>{count}</Paragraph>
                                </TableCell>
                                <TableCell >
                                    <Paragraph TextAlignment='Right'>{price}</Paragraph>
                                </TableCell>
                                <TableCell >
                                    <Paragraph TextAlignment='Right'>{saleMoney}</Paragraph>
                                </TableCell>
                            </TableRow>
";

                        }
                        else
                        {
                            // Products without a tare fit on a single four-cell row.
                            content +=
                                $@"<TableRow>
                                <TableCell>
                                    <Paragraph TextAlignment='Left'>{SecurityElement.Escape(item.ProductName)}</Paragraph>
                                </TableCell>
                                <TableCell>
                                    <Paragraph TextAlignment='Right'>{count}</Paragraph>
                                </TableCell>
                                <TableCell >
                                    <Paragraph TextAlignment='Right'>{price}</Paragraph>
                                </TableCell>
                                <TableCell >
                                    <Paragraph TextAlignment='Right'>{saleMoney}</Paragraph>
                                </TableCell>
                            </TableRow>
";
                        }


                    }
                    // In an interpolated verbatim string, doubled braces are literal, so #{{Cw1}}
                    // emits the placeholder #{Cw1} for each column width.
                    ProductInfo += $@"    <Table BorderBrush='#666' BorderThickness='0 1 0 0' Margin='0 2 0 0'>
        <Table.Columns>
            <TableColumn Width='#{{Cw1}}' />
            <TableColumn Width='#{{Cw2}}' />
            <TableColumn Width='#{{Cw3}}' />
            <TableColumn Width='#{{Cw4}}' />
        </Table.Columns>
        <TableRowGroup>
            <TableRow FontWeight='Bold'>
                <TableCell >
                    <Paragraph TextAlignment='Left'>商品</Paragraph>
                </TableCell>
                <TableCell >
                    <Paragraph TextAlignment='Right'>数量</Paragraph>
                </TableCell>
                <TableCell >
                    <Paragraph TextAlignment='Right'>单价</Paragraph>
                </TableCell>
                <TableCell >
                    <Paragraph TextAlignment='Right'>金额</Paragraph>
                </TableCell>
            </TableRow>
{content}        </TableRowGroup>
    </Table>";
                }
                // Both layouts end up in the same #{Product} slot. In the stacked layout with no
                // products, the slot is simply emptied.
                rt = rt.Replace("#{Product}", ProductInfo);
                //押金行展示处理
                if (!string.IsNullOrWhiteSpace(ExtraInfo))
                {
                    rt = rt.Replace("#{ExtraInfo}", "<Paragraph BorderBrush='#666' BorderThickness='0 1 0 0' Margin='0 5 0 0' Padding='0 5 0 0' TextAlignment='Left'>" + ExtraInfo + "</Paragraph>");
                }
                else
                {
                    rt = rt.Replace("#{ExtraInfo}", "");
                }

                if (!string.IsNullOrWhiteSpace(BasketInfo))
                {
                    rt = rt.Replace("#{BasketInfo}", "<Paragraph BorderBrush='#666' BorderThickness='0 1 0 0' Margin='0 5 0 0' Padding='0 5 0 0' TextAlignment='Left'>" + BasketInfo + "</Paragraph>");
                }
                else
                {
                    rt = rt.Replace("#{BasketInfo}", "");
                }

                //合计行展示判断
                String countInfo = string.Empty;
                String weightInfo = string.Empty;
                // Totals come from the sale header, not from summing the products. A zero count or
                // weight leaves its part out of the totals line entirely, even when masking is on.
                decimal ccountInfo = Math.Abs(pendingSale.ProductCount.GetValueOrDefault());
                decimal cweightInfo = Math.Abs(pendingSale.ProductWeight.GetValueOrDefault());
                if (ccountInfo != 0)
                {
                    countInfo = PrintSaleCount ? MathCalculateUtil.ToString(Math.Abs(pendingSale.ProductCount.GetValueOrDefault()), "0.####") : "***";
                }
                if (cweightInfo != 0)
                {
                    weightInfo = PrintSaleCount ? MathCalculateUtil.ToString(Math.Abs(pendingSale.ProductWeight.GetValueOrDefault()), "0.####") : "***";
                }

                String money = "***";
                if (PrintSaleMoney)
                {
                    // The total amount keeps its sign, unlike the per-product amounts.
                    money = MathCalculateUtil.RoundAsStringWithDecimalExactly(pendingSale.SaleMoney.GetValueOrDefault(), 2);
                }
                // ProductInfo is reused here for the totals paragraph, because the product markup
                // has already been placed in the template.
                ProductInfo = "<Paragraph BorderBrush='#666' BorderThickness='0 1 0 0' Margin='0 5 0 0' Padding='0 5 0 0' TextAlignment='Left'>";
                if (!string.IsNullOrWhiteSpace(countInfo))
                {
                    ProductInfo += "件数:" + countInfo + " ";
                }
                if (!string.IsNullOrWhiteSpace(weightInfo))
                {
                    ProductInfo += "重量:" + weightInfo;
                }
                ProductInfo += "<LineBreak/>金额:";
                // The total is enlarged only when no extra, basket or tare section applies and it
                // is not masked; otherwise the enlarged figure is the grand total written to
                // #{PayInfo}.
                if (pendingSale.ShowPeelOrBasketOrExtra || money == "***")
                {
                    ProductInfo += money;
                }
                else
                {
                    ProductInfo += PrintTemplate.WrapperByLargeFontSizeRun(money);
                }
                // A gross/tare line appears when the sale has a nonzero PeelCount, using the
                // header PeelWeight and ProductWeight the same way as for a single product.
                if (pendingSale.PeelCount.GetValueOrDefault() != 0)
                {
                    ProductInfo += "<LineBreak/>毛重:";
                    if (PrintSaleCount)
                    {
                        ProductInfo += MathCalculateUtil.ToString(Math.Abs(pendingSale.PeelWeight.GetValueOrDefault() + pendingSale.ProductWeight.GetValueOrDefault()), "0.####");
                    }
                    else
                    {
                        ProductInfo += "***";
                    }
                    ProductInfo += " 皮重:";
                    if (PrintSaleCount)
                    {
                        ProductInfo += MathCalculateUtil.ToString(Math.Abs(pendingSale.PeelWeight.GetValueOrDefault()), "0.####");
                    }
                    else
                    {
                        ProductInfo += "***";
                    }
                }
                ProductInfo += "</Paragraph>";

                //押筐行展示(找零移除，不需要展示找零因为会提前收取)
                String SummaryInfo = "";
                // Summary lines use the emptiness of ExtraInfo and BasketInfo as their test, so
                // they appear only if some product had an extra or basket count. ExtraMoney keeps
                // its sign, while the basket count and money are absolute.
                if (!string.IsNullOrWhiteSpace(ExtraInfo))
                {
                    SummaryInfo += ExtraName + ":" + MathCalculateUtil.RoundAsStringWithDecimalExactly(pendingSale.ExtraMoney.GetValueOrDefault(), 2);
                }
                if (!string.IsNullOrWhiteSpace(BasketInfo))
                {
                    if (!string.IsNullOrWhiteSpace(SummaryInfo)) SummaryInfo += "<LineBreak/>";
                    SummaryInfo += "押筐个数:" + Math.Abs(pendingSale.BasketCount.GetValueOrDefault()) + " 金额:" + MathCalculateUtil.RoundAsStringWithDecimalExactly(Math.Abs(pendingSale.BasketMoney.GetValueOrDefault()), 2);
                }

                if (!string.IsNullOrWhiteSpace(SummaryInfo))
                {
                    // The one-point-font paragraph with a bottom border draws a divider before the
                    // summary lines.
                    SummaryInfo = "<Paragraph BorderBrush='#666' FontSize='1' BorderThickness='0 0 0 1' Padding='0 5 0 0' Margin='#{HalfMargin}'/><Paragraph BorderBrush='#666' BorderThickness='0 0 0 0' Padding='0 5 0 0' TextAlignment='Left'>" + SummaryInfo + "</Paragraph>";
                }

                // The totals and the summary share the #{Summary} slot.
                rt = rt.Replace("#{Summary}", ProductInfo + SummaryInfo);

                //应付行展示判断
                if (pendingSale.ShowPeelOrBasketOrExtra)
                {
                    // The grand total is the absolute sum of sale, extra and basket money; for
                    // example, 100 + 20 + 15 prints 135 rounded to two decimals, in a large-font
                    // run unless amounts are masked.
                    ProductInfo = "<Paragraph BorderBrush='#666' BorderThickness='0 1 0 0' Margin='0 5 0 0' Padding='0 5 0 0' TextAlignment='Left'>总额:" + (PrintSaleMoney ? PrintTemplate.WrapperByLargeFontSizeRun(MathCalculateUtil.RoundAsStringWithDecimalExactly(Math.Abs(pendingSale.SaleMoney.GetValueOrDefault() + pendingSale.ExtraMoney.GetValueOrDefault() + pendingSale.BasketMoney.GetValueOrDefault()), 2)) : "***") + "</Paragraph>";
                }
                else
                {
                    ProductInfo = string.Empty;
                }
                // Without an extra, basket or tare section, the #{PayInfo} slot is emptied.
                rt = rt.Replace("#{PayInfo}", ProductInfo);


                //会员会费行展示
                rt = rt.Replace("#{VipInfo}", "");
                //职能费行展示
                rt = rt.Replace("#{ZcInfo}", "");

                //备注行展示
                String DescriptionInfo = "";
                // The note paragraph is opened but not closed, so the void text can be appended
                // inside it. The closing tag is added once at the end, and only if a paragraph was
                // opened.
                var description = pendingSale.Description;
                if (!string.IsNullOrWhiteSpace(description))
                {
                    DescriptionInfo += "<Paragraph BorderBrush='#666' BorderThickness='0 1 0 0' Margin='0 5 0 0' Padding='0 5 0 0' TextAlignment='Left'>备注:" + SecurityElement.Escape(description);
                }
                // A voided document adds who rejected it, when (month, day, hour and minute) and
                // why. This text goes after the note, or into a new paragraph when there is no
                // note.
                if (IsZf(pendingSale.DocumentType))
                {
                    if (DescriptionInfo == "")
                    {
                        DescriptionInfo += "<Paragraph BorderBrush='#666' BorderThickness='0 1 0 0' Margin='0 5 0 0' Padding='0 5 0 0' TextAlignment='Left'>作废:";
                    }
                    else
                    {
                        DescriptionInfo += "<LineBreak/>作废:";
                    }
                    DescriptionInfo += "(" + SecurityElement.Escape(pendingSale.RejectedEmployeeName) + " " + pendingSale.RejectedTime.GetValueOrDefault().ToString("MM-dd HH:mm") + ")" + SecurityElement.Escape(pendingSale.RejectedDescription);
                }
                if (DescriptionInfo != "")
                {
                    DescriptionInfo += "</Paragraph>";
                }
                rt = rt.Replace("#{Description}", DescriptionInfo);
                // Tenant details are filled in after all sale placeholders. The finished text is
                // then turned into a flow document for the chosen layout and sent to the dialog
                // returned by CheckPrinter.
                rt = PrintTemplate.MakeTenantInfo(rt, true);
                DoPrint(printDialog, PrintTemplate.MakeFlowDocument(pendingSale.DocumentType, rt, PrintHorizontal));

            }
            catch (Exception ex)
            {
                // Errors are only logged: the ticket is silently not printed, and no exception
                // reaches the caller or the task.
                app.App.log.Error(ex.Message);
                app.App.log.Error(ex.StackTrace);
            }
        }


        /// <summary>
        /// Wide mode takes priority over every other check. Otherwise, if neither PrintTemplate
        /// image source is set, the ticket is printed through PrintPendingSaleSync on a worker task.
        /// If either image is present, the sale is printed synchronously on the calling thread
        /// through PrintPendingSaleSync. Callers must not assume the call has finished printing
        /// when it returns.
        /// </summary>
        public static void PrintPendingSale(PendingSale pendingSale, bool isDirectly)
        {
            // The mode is compared exactly with the string "w"; any other value falls through to
            // the narrow ticket.
            if (PrintConfig.Get("print_ticket_mode") == "w")
            {
                Task.Run(() => PrintPendingSaleWide(pendingSale, isDirectly));
            }
            else if (PrintTemplate.WmImageSource() == null && PrintTemplate.SkImageSource() == null)
            {
                Task.Run(() => PrintPendingSaleSync(pendingSale, isDirectly));
            }
            else
            {
                // This branch blocks the caller until the ticket has been built and handed to the
                // printer.
                PrintPendingSaleSync(pendingSale, isDirectly);
            }
        }

        /// <summary>
        /// Queues PrintVip with the same arguments on a thread-pool task and returns at once. The
        /// task is not awaited, so neither completion nor errors are reported to the caller.
        /// </summary>
        public static void PrintVipJs(VipPay vipPay, decimal vipAccountBalance, bool isDirectly)
        {
            Task.Run(() => PrintVip(vipPay, vipAccountBalance, isDirectly));
        }

        /// <summary>
        /// Queues PrintSupplier with the same arguments on a thread-pool task and returns without
        /// waiting for it.
        /// </summary>
        public static void PrintSupplierJs(SupplierPay supplierPay, decimal supplierAccountBalance, bool isDirectly)
        {
            Task.Run(() => PrintSupplier(supplierPay, supplierAccountBalance, isDirectly));
        }

        /// <summary>
        /// Queues PrintSupplyJs on a thread-pool task and returns at once without waiting for it.
        /// </summary>
        public static void PrintSupply(Supply supply, decimal supplierAccountBalance, bool isDirectly)
        {
            Task.Run(() => PrintSupplyJs(supply, supplierAccountBalance, isDirectly));
        }

        /// <summary>
        /// Builds and prints a supply balance statement on the wide template, estimating the page
        /// height from the number of rows it writes. Returns without saving when CheckPrinter gives
        /// no dialog, and logs and swallows any exception.
        /// </summary>
        private static void PrintSupplyBalanceWide(SupplyBalance supplyBalance, decimal supplierAccountBalance, bool isDirectly)
        {
            System.Windows.Controls.PrintDialog printDialog = CheckPrinter();
            if (printDialog == null)
            {
                return;
            }
            try
            {
                SaveLastPrint(supplyBalance);
                String rt = PrintTemplate.SupplyBalanceTemplateWide;
                // Unlike on the sale ticket, the tenant name is inserted here without a wrapping
                // paragraph.
                rt = rt.Replace("#{TenantName}", MakeTenantName(supplyBalance.DocumentType, true));
                rt = rt.Replace("#{SupplierInfo}", SecurityElement.Escape(supplyBalance.SupplierName))
                    .Replace("#{SupplyBatchCode}", SecurityElement.Escape(supplyBalance.SupplyBatchCodeWithCarNo))
                    .Replace("#{CreatedTime}", supplyBalance.RecordedTime.GetValueOrDefault().ToString("yyyy-MM-dd HH:mm:ss"))
                    .Replace("#{EmployeeInfo}", SecurityElement.Escape(supplyBalance.EmployeeName))
                    .Replace("#{OrderCode}", SecurityElement.Escape(supplyBalance.BalanceCode))
                    .Replace("#{PrintTime}", MakePrintTime(isDirectly, supplyBalance.RecordedTime.GetValueOrDefault(), IsZf(supplyBalance.DocumentType), supplyBalance.RejectedTime.GetValueOrDefault()));


                String c = "";
                //领货行展示
                double printHeightMm = 263.23;
                foreach (SupplyBalanceProduct item in supplyBalance.ProductList)
                {
                    // Writes one six-cell row per product. The string properties are inserted as
                    // given, and SaleRealMoney uses default decimal formatting rather than
                    // two-decimal rounding.
                    c += "<TableRow>\n" +
                        "    <TableCell Style='{StaticResource BorderedCell}'>\n" +
                        "       <Paragraph TextAlignment='Center'>" + SecurityElement.Escape(item.ProductName) + "</Paragraph>\n" +
                        "    </TableCell>\n" +
                        "    <TableCell Style='{StaticResource BorderedCell}'>\n" +
                        "       <Paragraph TextAlignment='Right'>" + item.SupplyCountWithWeightAsString + "</Paragraph>\n" +
                        "    </TableCell>\n" +
                        "    <TableCell Style='{StaticResource BorderedCell}'>\n" +
                        "       <Paragraph TextAlignment='Right'>" + item.SaleCountWithWeightAsString + "</Paragraph>\n" +
                        "    </TableCell>\n" +
                        "    <TableCell Style='{StaticResource BorderedCell}'>\n" +
                        "       <Paragraph TextAlignment='Right'>" + item.Gap + item.Unit + "</Paragraph>\n" +
                        "    </TableCell>\n" +
                        "    <TableCell Style='{StaticResource BorderedCell}'>\n" +
                        "       <Paragraph TextAlignment='Right'>" + item.SaleRealMoney.GetValueOrDefault() + "</Paragraph>\n" +
                        "    </TableCell>\n" +
                        "    <TableCell Style='{StaticResource BorderedCell}'>\n" +
                        "       <Paragraph TextAlignment='Right'>" + item.AveragePriceAsString + "</Paragraph>\n" +
                        "    </TableCell>\n" +
                        "</TableRow>\n";
                    printHeightMm += 24.11;
                }
                rt = rt.Replace("#{Product1}", c);

                //销售行展示
                rt = rt.Replace("#{SaleMoney}", MathCalculateUtil.RoundAsStringWithDecimalExactly(supplyBalance.SaleRealMoney.GetValueOrDefault(), 2));
                //代销费
                String dxFee =
                    MathCalculateUtil.RoundAsStringWithDecimalExactly(supplyBalance.DxMoney.GetValueOrDefault(), 2);
                String DxInfo = "";
                // HsType 1 prints a single commission line; any other value prints one line per
                // product with that product's own DxMoney, each line adding 20.11 to the height.
                if (supplyBalance.HsType == 1)
                {
                    DxInfo += "<Paragraph TextAlignment='Left'>代销费:" + dxFee + "</Paragraph>";
                    printHeightMm += 17.11;
                }
                else
                {
                    foreach (var VARIABLE in supplyBalance.ProductList)
                    {
                        DxInfo += "<Paragraph TextAlignment='Left' Margin='0 0 0 3'>" + SecurityElement.Escape(VARIABLE.ProductName) + ":" +
                              MathCalculateUtil.RoundAsStringWithDecimalExactly(VARIABLE.DxMoney.GetValueOrDefault(), 2) +
                              "</Paragraph>";
                        printHeightMm += 20.11;
                    }
                }
                // The right-aligned commission total is written in every case, after the lines
                // above.
                DxInfo += "<Paragraph TextAlignment='Right'>代销费:" + dxFee + "</Paragraph>";

                rt = rt.Replace("#{DxFee}", DxInfo);

                //费用支出
                String Zc = "";
                // Expense lines are listed only when SzList is non-null and non-empty; the
                // right-aligned expense total taken from SzMoney is always written.
                if (supplyBalance.SzList != null && supplyBalance.SzList.Count > 0)
                {
                    foreach (var item in supplyBalance.SzList)
                    {
                        Zc += "<Paragraph TextAlignment='Left' Margin='0 0 0 3'>" + SecurityElement.Escape(item.SzTypeName) + ":" +
                              MathCalculateUtil.RoundAsStringWithDecimalExactly(item.PayMoney.GetValueOrDefault(), 2) +
                              "</Paragraph>";
                        printHeightMm += 20.11;
                    }
                }

                Zc += "<Paragraph TextAlignment='Right'>费用支出:" +
                      MathCalculateUtil.RoundAsStringWithDecimalExactly(supplyBalance.SzMoney.GetValueOrDefault(), 2) +
                      "</Paragraph>";

                rt = rt.Replace("#{Zc}", Zc);

                rt = rt.Replace("#{HsMoney}", MathCalculateUtil.RoundAsStringWithDecimalExactly(supplyBalance.HsMoney.GetValueOrDefault(), 2));

                // The note label is written even when Description is empty, and a voided document
                // appends its rejection details on the same line.
                var description = "备注:" + SecurityElement.Escape(supplyBalance.Description);
                if (IsZf(supplyBalance.DocumentType))
                {
                    description += " 作废:(" + SecurityElement.Escape(supplyBalance.RejectedEmployeeName) + " " + supplyBalance.RejectedTime.GetValueOrDefault().ToString("MM-dd HH:mm") + ")" + SecurityElement.Escape(supplyBalance.RejectedDescription);
                }

                rt = rt.Replace("#{Description}", description);

                // MakeTenantInfoForSupplyBalanceWide fills in the tenant details and reports the
                // height they need through h, which is added to the row estimate before printing.
                double h = 0;
                rt = PrintTemplate.MakeTenantInfoForSupplyBalanceWide(rt, out h);

                h += printHeightMm;

                rt = PrintTemplate.MakeFlowDocumentWide(supplyBalance.DocumentType, rt);
                // The summed height and the fixed 30d are passed to DoPrintWide together with the
                // wide flow document.
                DoPrintWide(printDialog, rt, h, 30d);

            }
            catch (Exception ex)
            {
                app.App.log.Error(ex.Message);
                app.App.log.Error(ex.StackTrace);
            }
        }

    }
}
