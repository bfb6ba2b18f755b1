using System;
using System.Collections.Generic;
using ValriRa.common;
using ValriRa.common.cache;
using ValriRa.shift.model;
using ValriRa.system.model;

namespace ValriRa.shift.service
{
    /// <summary>
    /// 交班：a shift runs from the employee's login time (SystemParam login_time) to now. Shifts
    /// that could not be sent wait in t_shift until UploadShift sends them.
    /// </summary>
    public static class ShiftService
    {
        /// <summary>
        /// 当前班次; null when no employee is logged in or no login time is stored.
        /// </summary>
        public static Shift MakeShift()
        {
            var employee = TenantInfoCache.Employee;
            if (employee == null) return null;
            var loginTime = SystemParam.Get(SystemParam.CurrentLoginTime);
            if (string.IsNullOrWhiteSpace(loginTime)) return null;
            return new Shift
            {
                Id = Guid.NewGuid().ToString("N"),
                OnDutyTime = Convert.ToDateTime(loginTime),
                OffDutyTime = TimeInterval.GetInstance().CurrentTime(),
                CreatedUser = employee.Id
            };
        }

        /// <summary>
        /// 上传本地未上传的班次; the rows are deleted only once the server took them.
        /// </summary>
        public static void UploadShift()
        {
            List<Shift> shifts = SqliteHelper.Instance.Query<Shift>("select * from t_shift");
            if (shifts == null || shifts.Count == 0) return;
            var result = ByHttpClient.Post<List<long?>>("/tenant/shifts", shifts, null, true);
            if (result.Code == "1")
            {
                SqliteHelper.Instance.Delete(shifts);
            }
        }
    }
}
