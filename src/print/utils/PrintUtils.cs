/*
 * Builds receipt layouts as XAML text and sends them to a printer: one layout for notice orders
 * and one for test sales slips. PrintOrder and PrintSaleTest first check the "print_ticket_mode"
 * setting. A value of "w" hands the work to the wide-slip methods. Otherwise each method fills
 * named "#{...}" placeholders in a template string with markup for the header, items, summary and
 * remarks. That string then goes through PrintTemplate to become a flow document, which DoPrint
 * sends to the dialog returned by CheckPrinter. Printing runs on the thread pool, except one
 * test-sale path that runs on the caller's thread.
 */
using System.Windows;
using System.Windows.Controls;
using ValriRa.sale.model;
using System;
using System.Security;
using System.Threading.Tasks;
using ValriRa.noticeorder.model;
using ValriRa.confirm.window;
using System.Drawing.Printing;
using System.Printing;
using ValriRa.tenant.model;
using ValriRa.common.cache;
using ValriRa.common.utils;
using ValriRa.print.model;
using ValriRa.app;

namespace ValriRa.print.utils
{
    public static partial class PrintUtils
    {
        // 上次打印对象
        private static Object _lastPrintObject = null;
        
        /// <summary>
        /// The runtime runs this static constructor once, before the first access to any member of
        /// the class, so the font registry step runs before any print call.
        /// </summary>
        static PrintUtils()
        {
            FontsClearup.FixRegistryFonts();
        }

        /// <summary>
        /// 是否正常的打印增加验证
        /// </summary>
        /// <param name="window"></param>
        /// <returns></returns>
        public static bool CanPrint(Window window)
        {
            // A missing, empty or whitespace-only printer name blocks printing. The message dialog
            // is modal and owned by the given window, so the caller waits until the user closes it
            // and then gets false.
            if (String.IsNullOrWhiteSpace(PrintConfig.Get("printer_name")))
            {
                new MessageWindow("请先在设置中选择打印机！", false, false, window, MessageType.Info).ShowDialog();
                return false;
            }
            return true;
        }

        /// <summary>
        /// 判断：是否设置了启用打印
        /// </summary>
        /// <returns></returns>
        public static bool HasEnablePrint()
        {
            // Only the exact string "1" enables printing; any other value, including null, counts
            // as disabled.
            if (PrintConfig.Get("do_print") != "1")
            {
                return false;
            }
            return true;
        }
        
        /// <summary>
        /// Finds a queue by partial name: it returns a queue on the local print server for the
        /// installed printer whose name contains printerName. It returns null if nothing matches or
        /// if any step throws.
        /// </summary>
        private static PrintQueue SelectedPrintServer(string printerName)
        {
            try
            {
                var installedPrinters = PrinterSettings.InstalledPrinters;
                string realPrinterName = printerName;
                PrintServer printServer = null;
                // The loop does not stop at the first hit, so when several installed names contain
                // printerName, the last one enumerated is used.
                foreach (string printer in installedPrinters)
                {
                    if (printer.Contains(printerName))
                    {
                        realPrinterName = printer;
                        printServer = new PrintServer();
                    }
                }

                if (printServer == null)
                {
                    return null;
                }

                // The queue is looked up by the full installed name found above, not by the
                // partial name passed in.
                PrintQueue pq = printServer.GetPrintQueue(realPrinterName);

                return pq;
            }
            catch (Exception e)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns at once; the whole layout and print job runs on a thread-pool task, so a failure
        /// inside it does not reach the caller. isDirectly is only passed on to the wide path.
        /// </summary>
        public static void PrintOrder(NoticeOrder noticeOrder, bool isDirectly)
        {
            //采用线程静默处理
            Task.Run(() =>
            {
                // In wide mode the narrow layout below is skipped completely.
                if (PrintConfig.Get("print_ticket_mode") == "w")
                {
                    PrintOrderWide(noticeOrder, isDirectly);
                    return;
                }

                // A null dialog from CheckPrinter ends the task quietly, and nothing is printed.
                PrintDialog pDialog = CheckPrinter();
                if (pDialog == null)
                {
                    return;
                }
				
                string xaml = PrintTemplate.OrderTemplate;

                // The #{FontSizeTitle} token is left inside this paragraph as a placeholder.
                var tenantName = "<Paragraph TextAlignment='Center' FontSize='#{FontSizeTitle}'>" + MakeTenantName("DD", true) + "</Paragraph>";

                xaml = xaml.Replace("#{TenantName}", tenantName);

                string header = "<Paragraph Margin='0 5 0 0' TextAlignment='Left'>";
                // A missing creation time falls back to the default DateTime value instead of
                // failing.
                var time = noticeOrder.CreatedTime.GetValueOrDefault().ToString("yyyy-MM-dd HH:mm:ss");
                string orderCode = noticeOrder.OrderCode;
                // The order comes from the customer; the employee printed is the one logged in, as
                // on the wide slip.
                var employeeName = TenantInfoCache.Employee.EmployeeName;
                var description = noticeOrder.Description;
                // Free text from the order is passed through SecurityElement.Escape because it
                // goes into XAML markup. Characters such as < or & would otherwise break the
                // document.
                header += $"时间:{time}<LineBreak/>单号:{SecurityElement.Escape(orderCode)}<LineBreak/>职员:{SecurityElement.Escape(employeeName)}<LineBreak/>";
                if (!String.IsNullOrWhiteSpace(description))
                {
                    header += $"备注:{SecurityElement.Escape(description)}<LineBreak/>";
                }
                header += "</Paragraph>";
                xaml = xaml.Replace("#{Header}", header);

                // Read once, before the loop, and used as the suffix for every item weight.
                string weightUnit = TenantConfig.GetProductWeightUnit();
                string product = "";

                foreach (var item in noticeOrder.ProductList)
                {
                    product += "<Paragraph BorderBrush='#666' BorderThickness='0 1 0 0' Margin='0 2 0 0' TextAlignment='Left'>";

                    // 取整十
                    var tenproductName = MathCalculateUtil.ToString(item.ProductName.Length / 10, "0");
                    // Splits the product name into 10-character pieces, each on its own line, to
                    // fit the narrow slip. The integer division picks how many pieces there are.
                    // For a 25-character name, 25/10 = 2, so i = 0 and 1 take 10 characters each
                    // and i = 2 takes the last 5. Every piece starts with a LineBreak, so the name
                    // begins on a new line under "货名:".
                    string productName = "";
                    for (int i = 0; i <= int.Parse(tenproductName); i++)
                    {
                        if (i == int.Parse(tenproductName))
                        {
                            productName += "<LineBreak/>" + SecurityElement.Escape(item.ProductName.Substring(i * 10));
                        }
                        else
                        {
                            productName += "<LineBreak/>" + SecurityElement.Escape(item.ProductName.Substring(i * 10, 10));
                        }
                    }

                    string count = string.Empty;
                    // 采购数量（备货数量），重量
                    if (item.ProductCount > new decimal(0) || item.ProductWeight > new decimal(0))
                    {
                        // Count and weight are each added only when positive. For count 3 and
                        // weight 12.5 this gives "3件 12.5" plus the unit. With weight alone, the
                        // text starts with a space.
                        if (item.ProductCount > new decimal(0))
                        {
                            count += MathCalculateUtil.ToString(item.ProductCount, "0.####") + "件";
                        }
                        if (item.ProductWeight > new decimal(0))
                        {
                            count += " " + MathCalculateUtil.ToString(item.ProductWeight, "0.####") + weightUnit;
                        }
                    }

                    // When both count and weight are zero, the purchase label prints with an empty
                    // value. Owner, batch and price are the columns of the wide slip
                    // (MakeNoticeOrderContentWide).
                    product +=
                        $"货主:{SecurityElement.Escape(item.SupplierName)}" +
                        $"<LineBreak/>批次:{SecurityElement.Escape(item.SupplyBatchCode)}" +
                        $"<LineBreak/>货名:{productName}" +
                        $"<LineBreak/>单价:{item.ProductPriceAsString}" +
                        $"<LineBreak/>采购:{count}";

                    product += "</Paragraph>";
                }

                xaml = xaml.Replace("#{Product}", product);
                xaml = xaml.Replace("#{Description}", "");

                // Tenant info (with the QR images) is filled after all order placeholders, just
                // before the document is built.
                xaml = PrintTemplate.MakeTenantInfo(xaml, true);
                // Tenant info is filled in last, and the finished string becomes a flow document
                // keyed by the order's document type.
                DoPrint(pDialog, PrintTemplate.MakeFlowDocument(noticeOrder.DocumentType, xaml, true));
            });
        }

        /// <summary>
        /// Runs on the calling thread. Once a printer dialog exists, any exception during layout or
        /// printing is logged and swallowed, so the caller never sees a failure. A null dialog from
        /// CheckPrinter returns before anything is built.
        /// </summary>
        private static void PrintSaleTestSync(Sale sale, decimal vipAccountBalance)
        {
            PrintDialog pDialog = CheckPrinter();
            if (pDialog == null)
            {
                return;
            }
            //将销售单数据打印
            try
            {
                // Each Replace below fills one placeholder of the sale template. Placeholders this
                // method does not use are still replaced with "" so no token is left in the
                // markup.
                string xaml = PrintTemplate.SaleTemplate;

                // 填充表头
                xaml = xaml.Replace("#{TenantName}", "<Paragraph TextAlignment='Center' FontSize='#{FontSizeTitle}'>丰和农产品商行</Paragraph>");

                // 填充订单基本信息
                var isShowVip = sale.VipCode != "0000";
                // The customer line is added only when the VIP code differs from "0000". The same
                // flag later decides whether the balance paragraph appears.
                string header =
                    $"<Paragraph Margin='0 5 0 0' TextAlignment='Left'>" +
                    $"时间:{sale.CreatedTime.GetValueOrDefault().ToString("yyyy-MM-dd HH:mm:ss")}" +
                    $"<LineBreak/>单号:{SecurityElement.Escape(sale.SaleCode)}" +
                    $"<LineBreak/>职员:{SecurityElement.Escape(sale.EmployeeName)}" +
                    $"<LineBreak/>货主:张三" +
                    $"{(isShowVip ? $"<LineBreak/>客户:{SecurityElement.Escape(sale.VipName)}" : "")}" +
                    $"</Paragraph>";
                xaml = xaml.Replace("#{Header}", header);

                // 填充商品
                var weightUnit = TenantConfig.GetProductWeightUnit();
                string product = "";
                // When print_horizontal is not set, items are stacked as paragraphs; otherwise
                // they go into a four-column table.
                if (!PrintConfig.IsPrintItem("print_horizontal"))
                {
                    // 竖版布局
                    for (var i = 0; i < sale.ProductList.Count; i++)
                    {
                        var saleProduct = sale.ProductList[i];
                        // Only the first item paragraph has a top border, which divides the item
                        // list from the header.
                        if (i == 0)
                        {
                            product += "<Paragraph BorderBrush='#666' BorderThickness='0 1 0 0' Margin='0 5 0 0' Padding='0 5 0 0' TextAlignment='Left'>";
                        }
                        else
                        {
                            product += "<Paragraph Padding='0 5 0 0' TextAlignment='Left'>";
                        }

                        string productCount = string.Empty;
                        // This shows whichever of count and weight is positive, and both when both
                        // are. Values are made positive with Math.Abs first, so negative
                        // quantities print as positive ones. If both are zero, the field stays
                        // empty.
                        if (PrintConfig.IsPrintItem("print_sale_count"))
                        {
                            var saleProductCount = Math.Abs(saleProduct.ProductCount.GetValueOrDefault());
                            var saleProductWeight = Math.Abs(saleProduct.ProductWeight.GetValueOrDefault());

                            if (saleProductCount > 0 && saleProductWeight > 0)
                            {
                                productCount =
                                    $"{MathCalculateUtil.ToString(saleProductCount, "0.####")}件" +
                                    $"/{MathCalculateUtil.ToString(saleProductWeight, "0.####")}{weightUnit}";
                            }
                            else if (saleProductCount > 0)
                            {
                                productCount =
                                    $"{MathCalculateUtil.ToString(saleProductCount, "0.####")}件";
                            }
                            else if (saleProductWeight > 0)
                            {
                                productCount =
                                    $"{MathCalculateUtil.ToString(saleProductWeight, "0.####")}{weightUnit}";
                            }
                        }
                        else
                        {
                            // When a column is switched off in the print settings, "***" is
                            // printed in its place, and the same holds for price and amount below.
                            productCount = "***";
                        }

                        var productPrice = PrintConfig.IsPrintItem("print_sale_price") ?
                            MathCalculateUtil.RoundAsStringWithDecimalExactly(saleProduct.ProductPrice.GetValueOrDefault()) :
                            "***";

                        // The doubled braces give a literal #{LargeFontSize} token inside the
                        // interpolated string, so the line amount keeps a placeholder for its font
                        // size.
                        var productSaleMoney = PrintConfig.IsPrintItem("print_sale_money") ?
                            $"<Run FontSize='#{{LargeFontSize}}'>" +
                            $"{MathCalculateUtil.RoundAsStringWithDecimalExactly(Math.Abs(saleProduct.SaleMoney.GetValueOrDefault()))}</Run>" :
                            "***";

                        product +=
                            $"{SecurityElement.Escape(saleProduct.ProductName)}" +
                            $"<LineBreak/>数量:{productCount}" +
                            $"<LineBreak/>单价:{productPrice}" +
                            $"<LineBreak/>金额:{productSaleMoney}";
                        product += "</Paragraph>";

                        // A thin bottom-border paragraph is placed between items but not after the
                        // last one.
                        if (i != sale.ProductList.Count - 1)
                        {
                            product += $"<Paragraph BorderBrush='#666' FontSize='1' BorderThickness='0 0 0 1' Padding='0 5 0 0' Margin='#{{HalfMargin}}'/>";
                        }
                    }
                }
                else
                {
                    // 横版布局
                    string tableXaml =
                                        @"    <Table BorderBrush='#666' BorderThickness='0 1 0 0' Margin='0 2 0 0'>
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
                    <Paragraph TextAlignment='Right'>数量</Paragraph>
                </TableCell>
                <TableCell >
                    <Paragraph TextAlignment='Right'>单价</Paragraph>
                </TableCell>
                <TableCell >
                    <Paragraph TextAlignment='Right'>金额</Paragraph>
                </TableCell>
            </TableRow>
";
                    foreach (var saleProduct in sale.ProductList)
                    {
                        string productCount = string.Empty;
                        if (PrintConfig.IsPrintItem("print_sale_count"))
                        {
                            var saleProductCount = Math.Abs(saleProduct.ProductCount.GetValueOrDefault());
                            var saleProductWeight = Math.Abs(saleProduct.ProductWeight.GetValueOrDefault());
                            // In the table, count and weight together print as "3/12.5" with no
                            // units, unlike the stacked layout. A single value keeps its unit.
                            if (saleProductCount > 0 && saleProductWeight > 0)
                            {
                                productCount =
                                    $"{MathCalculateUtil.ToString(saleProductCount, "0.####")}" +
                                    $"/{MathCalculateUtil.ToString(saleProductWeight, "0.####")}";
                            }
                            else if (saleProductCount > 0)
                            {
                                productCount =
                                    $"{MathCalculateUtil.ToString(saleProductCount, "0.####")}件";
                            }
                            else if (saleProductWeight > 0)
                            {
                                productCount =
                                    $"{MathCalculateUtil.ToString(saleProductWeight, "0.####")}{weightUnit}";
                            }
                        }
                        else
                        {
                            productCount = "***";
                        }

                        var productPrice = PrintConfig.IsPrintItem("print_sale_price") ?
                            MathCalculateUtil.RoundAsStringWithDecimalExactly(saleProduct.ProductPrice.GetValueOrDefault()) :
                            "***";

                        var productSaleMoney = PrintConfig.IsPrintItem("print_sale_money") ?
                            MathCalculateUtil.RoundAsStringWithDecimalExactly(Math.Abs(saleProduct.SaleMoney.GetValueOrDefault())) :
                            "***";

                        // One table row per item, in the same column order as the header row:
                        // name, quantity, price, amount.
                        tableXaml +=
                    $@"<TableRow>
                                <TableCell>
                                    <Paragraph TextAlignment='Left'>{SecurityElement.Escape(saleProduct.ProductName)}</Paragraph>
                                </TableCell>
                                <TableCell>
                                    <Paragraph TextAlignment='Right'>{productCount}</Paragraph>
                                </TableCell>
                                <TableCell >
                                    <Paragraph TextAlignment='Right'>{productPrice}</Paragraph>
                                </TableCell>
                                <TableCell >
                                    <Paragraph TextAlignment='Right'>{productSaleMoney}</Paragraph>
                                </TableCell>
                            </TableRow>
";
                    }
                    // The row group and table are closed only after every item row is added. With
                    // an empty product list, the table holds just the header row.
                    tableXaml += "        </TableRowGroup>\n    </Table>";
                    product += tableXaml;
                }
                xaml = xaml.Replace("#{Product}", product);

                // 填充其他信息
                xaml = xaml.Replace("#{ExtraInfo}", "");
                // Basket and extra-info sections are not shown on this slip, so their placeholders
                // are cleared.
                xaml = xaml.Replace("#{BasketInfo}", "");
                xaml = xaml.Replace("#{ZcInfo}", "");

                // 填充合计
                var sumSaleProductCount = "***";
                var sumSaleProductWeight = "***";
                //数量统计
                if (PrintConfig.IsPrintItem("print_sale_count"))
                {
                    // Each total is shown only when positive. A zero total, or a switched-off
                    // count setting, leaves "***" in that spot.
                    var sumProductCount = Math.Abs(sale.ProductCount.GetValueOrDefault());
                    var sumProductWeight = Math.Abs(sale.ProductWeight.GetValueOrDefault());
                    if (sumProductCount > 0)
                    {
                        sumSaleProductCount = MathCalculateUtil.ToString(sumProductCount, "0.####");
                    }
                    if (sumProductWeight > 0)
                    {
                        sumSaleProductWeight = MathCalculateUtil.ToString(sumProductWeight, "0.####");
                    }
                }
                var sumProductMoney = "***";
                if (PrintConfig.IsPrintItem("print_sale_money"))
                {
                    // The total amount is made positive with Math.Abs and wrapped so it prints in
                    // the large font.
                    sumProductMoney = PrintTemplate.WrapperByLargeFontSizeRun(MathCalculateUtil.RoundAsStringWithDecimalExactly(Math.Abs(sale.SaleMoney.GetValueOrDefault())));
                }
                header =
                    $"<Paragraph BorderBrush='#666' BorderThickness='0 1 0 0' Margin='0 5 0 0' Padding='0 5 0 0' TextAlignment='Left'>" +
                    $"件数:{sumSaleProductCount} 重量:{sumSaleProductWeight}" +
                    $"<LineBreak/>金额:{sumProductMoney}" +
                    $"</Paragraph>";
                xaml = xaml.Replace("#{Summary}", header);

                //支付方式
                header = $"<Paragraph BorderBrush='#666' BorderThickness='0 1 0 0' Margin='0 5 0 0' Padding='0 5 0 0' TextAlignment='Left'>" +
                         $"支付方式:{sale.ZFFS}" +
                         $"</Paragraph>";
                // The payment method text goes into the markup without SecurityElement.Escape,
                // unlike the other free-text fields.
                xaml = xaml.Replace("#{PayInfo}", header);

                if (isShowVip)
                {
                    // The balance is printed with its sign reversed, so a balance of -150 shows
                    // 150 as the amount owed.
                    header = $"<Paragraph BorderBrush='#666' BorderThickness='0 1 0 0' Margin='0 5 0 0' Padding='0 5 0 0' TextAlignment='Left'>" +
                             $"应收欠款:{MathCalculateUtil.RoundAsStringWithDecimalExactly(-vipAccountBalance)}" +
                             $"</Paragraph>";
                    xaml = xaml.Replace("#{VipInfo}", header);
                }
                else
                {
                    xaml = xaml.Replace("#{VipInfo}", "");
                }

                // 填充备注
                header = "";
                // The remark paragraph stays open here so that a void note can be added to the
                // same paragraph below.
                string description = sale.Description;
                if (!String.IsNullOrWhiteSpace(description))
                {
                    header +=
                        $"<Paragraph BorderBrush='#666' BorderThickness='0 1 0 0' Margin='0 5 0 0' Padding='0 5 0 0' TextAlignment='Left'>" +
                        $"备注:{SecurityElement.Escape(description)}";
                }

                // When IsZf returns true for the document type, the void note either opens the
                // paragraph or is added after the remark on a new line.
                if (IsZf(sale.DocumentType))
                {
                    //作废单
                    if (header == "")
                    {
                        header += $"<Paragraph BorderBrush='#666' BorderThickness='0 1 0 0' Margin='0 5 0 0' Padding='0 5 0 0' TextAlignment='Left'>" +
                                  $"作废:";
                    }
                    else
                    {
                        header += $"<LineBreak/>作废:";
                    }

                    // A missing void time falls back to the default DateTime value, shown as
                    // month-day hour:minute.
                    header += $"({SecurityElement.Escape(sale.RejectedEmployeeName)} {sale.RejectedTime.GetValueOrDefault().ToString("MM-dd HH:mm")}){SecurityElement.Escape(sale.RejectedDescription)}";
                }
                // The paragraph is closed only if the remark or the void branch opened it.
                // Otherwise #{Description} is replaced with an empty string.
                if (header != "")
                {
                    header += "</Paragraph>";
                }

                xaml = xaml.Replace("#{Description}", header);

                // Tenant info is filled in only after every other placeholder, right before the
                // document is built.
                xaml = PrintTemplate.MakeTenantInfoForTest(xaml);

                DoPrint(pDialog, PrintTemplate.MakeFlowDocument(sale.DocumentType, xaml, true));
            }
            catch (Exception e3)
            {
                // Only the message and stack trace are logged; the exception is not rethrown.
                App.log.Error(e3.Message);
                App.log.Error(e3.StackTrace);
            }
        }

        /// <summary>
        /// Picks where the test slip is printed. Wide mode and narrow mode without either template
        /// image run on the thread pool and return at once. When WmImageSource or SkImageSource is
        /// not null, the narrow slip is built and printed on the caller's thread.
        /// </summary>
        public static void PrintSaleTest(Sale sale, decimal vipAccountBalance)
        {
            // The wide path does not use vipAccountBalance.
            if (PrintConfig.Get("print_ticket_mode") == "w")
            {
                Task.Run(() =>
                    {
                        PrintSaleTestWide(sale);
                    });

                return;
            }
            else if (PrintTemplate.WmImageSource() == null && PrintTemplate.SkImageSource() == null)
            {
                // Neither image is present here, so the work can run on a background task.
                Task.Run(() =>
                {
                    PrintSaleTestSync(sale, vipAccountBalance);
                });

                return;
            }

            // 同步打印，直接对专用打印进行兼容处理
            PrintSaleTestSync(sale, vipAccountBalance);
        }
    }
}
