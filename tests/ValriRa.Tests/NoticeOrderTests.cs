/*
 * Checks that NoticeOrderService.RefactorProductList numbers detail lines in place and sets which
 * lines show the supplier name on screen and on the printed slip.
 */
using System.Collections.Generic;
using ValriRa.noticeorder.model;
using ValriRa.noticeorder.service;
using Xunit;

namespace ValriRa.Tests
{
    public class NoticeOrderTests
    {
        // lines are numbered; the screen shows the supplier once per supplier, the slip once per supplier and batch
        [Fact]
        public void RefactorProductList_NumbersLines_AndMarksSupplierHeads()
        {
            var list = new List<NoticeOrderDetail>
            {
                new NoticeOrderDetail { SupplierName = "王五", SupplyBatchCode = "P1" },
                new NoticeOrderDetail { SupplierName = "王五", SupplyBatchCode = "P1" },
                new NoticeOrderDetail { SupplierName = "王五", SupplyBatchCode = "P2" },
                new NoticeOrderDetail { SupplierName = "李四", SupplyBatchCode = "P2" },
            };

            NoticeOrderService.RefactorProductList(list);

            Assert.Equal(new[] { "1、", "2、", "3、", "4、" }, list.ConvertAll(d => d.Index));
            Assert.Equal(new[] { true, false, false, true }, list.ConvertAll(d => d.ShowSupplierName));
            Assert.Equal(new[] { true, false, true, true }, list.ConvertAll(d => d.PrintShowSupplierName));
        }
    }
}
