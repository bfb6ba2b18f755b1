/*
 * Decides whether a VIP or supplier transaction dated at a given time may go ahead. It is refused
 * when the record's last balance-clear time is later than the transaction time.
 */
using System;
using ValriRa.supply.service;
using ValriRa.vip.service;

namespace ValriRa.common.utils
{
    public static class DocumentUtils
    {
        /// <summary>
        /// 判断会员是否能够继续下去,
        /// 例如 员工1刚刚清分好就被他人登录则不能进行此次消费.
        /// </summary>
        private static bool VipCanDo(string vipId, DateTime dateTime)
        {
            var vip = VipService.SelectVipById(vipId);

            // VipCode "0000" is always allowed, without looking at the clear time.
            if (vip.VipCode == "0000")
            {
                return true;
            }
            else
            {
                var lastBalanceClearTimeAsDate = vip.LastBalanceClearTime.GetValueOrDefault();
                // A clear time of exactly 1970-01-01 00:00:00 counts as never cleared. A null
                // clear time becomes DateTime.MinValue, which also passes because its ticks are
                // below any transaction date.
                if (lastBalanceClearTimeAsDate.ToString("yyyy-MM-dd HH:mm:ss") != "1970-01-01 00:00:00")
                {
                    // The transaction is refused only when the clear time is strictly later than
                    // it; equal times are allowed.
                    if (lastBalanceClearTimeAsDate.Ticks - dateTime.Ticks > 0)
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// Same clear-time rule as VipCanDo, with no code that is always allowed.
        /// </summary>
        private static bool SupplierCanDo(string supplierId, DateTime dateTime)
        {
            var supplier = SupplierService.SelectById(supplierId);

            var lastBalanceClearTimeAsDate = supplier.LastBalanceClearTime.GetValueOrDefault();
            if (lastBalanceClearTimeAsDate.ToString("yyyy-MM-dd HH:mm:ss") != "1970-01-01 00:00:00")
            {
                if (lastBalanceClearTimeAsDate.Ticks - dateTime.Ticks > 0)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
