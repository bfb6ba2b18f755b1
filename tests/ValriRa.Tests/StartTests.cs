/*
 * Tests that read shop parameters and the current employee from static in-memory state instead of
 * the database: building a shift from the stored login time, and the shop's extra-charge label.
 * Each test seeds ParamCacheUtils through reflection and resets that cache and
 * TenantInfoCache.Employee in finally, because static state would otherwise leak into later tests.
 */
using System;
using System.Collections.Concurrent;
using System.Reflection;
using ValriRa.common.cache;
using ValriRa.employee.model;
using ValriRa.shift.service;
using ValriRa.tenant.model;
using Xunit;

namespace ValriRa.Tests
{
    public class StartTests
    {
        /// <summary>
        /// Puts a t_system_param value into ParamCacheUtils' memory cache, which Get answers from
        /// without the database.
        /// </summary>
        private static void Cache(string map, string key, string value)
        {
            // The map name must match a private static field exactly; a wrong name leaves field
            // null and the next line throws.
            var field = typeof(ParamCacheUtils).GetField(map, BindingFlags.NonPublic | BindingFlags.Static);
            ((ConcurrentDictionary<string, string>)field.GetValue(null))[key] = value;
        }

        [Fact]
        public void MakeShift_RunsFromLoginTimeToNowForTheEmployee_NoneWithoutEmployee()
        {
            try
            {
                Cache("SystemParamMap", "login_time", "2026-03-01 08:30:00");
                TenantInfoCache.Employee = null;
                Assert.Null(ShiftService.MakeShift());

                TenantInfoCache.Employee = new Employee { Id = "e1", EmployeeCode = "01" };
                var before = DateTime.Now;
                var shift = ShiftService.MakeShift();

                Assert.Equal(new DateTime(2026, 3, 1, 8, 30, 0), shift.OnDutyTime);
                // OffDutyTime is taken at the moment of the call, so it is bounded by clock reads
                // before and after it, with a second of slack.
                Assert.InRange(shift.OffDutyTime.Value, before.AddSeconds(-1), DateTime.Now.AddSeconds(1));
                Assert.Equal("e1", shift.CreatedUser);
                Assert.False(string.IsNullOrEmpty(shift.Id));
            }
            finally
            {
                TenantInfoCache.Employee = null;
                ParamCacheUtils.Clear();
            }
        }

        [Theory]
        [InlineData("筐费", "筐费")]
        [InlineData("  ", "附加费")]
        public void ExtraName_IsTheShopsAlias_ElseTheDefaultLabel(string stored, string expected)
        {
            try
            {
                // A stored value of only spaces counts as unset and falls back to the default
                // label.
                Cache("TenantConfigMap", TenantConfig.ExtraName, stored);
                Assert.Equal(expected, TenantConfig.GetExtraName());
            }
            finally
            {
                ParamCacheUtils.Clear();
            }
        }
    }
}
