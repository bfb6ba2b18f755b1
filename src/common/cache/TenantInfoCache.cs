/*
 * Holds the current tenant and employee in static properties shared by the whole process. The
 * tenant is loaded lazily from the first row of t_tenant_info, while the employee is only assigned
 * from outside.
 */
using System;
using ValriRa.employee.model;
using ValriRa.tenant.model;
using static ValriRa.common.SqliteHelper;

namespace ValriRa.common.cache
{
    public class TenantInfoCache
    {
        private static TenantInfo _tenantInfo;

        public static void Clear()
        {
            TenantInfo = null;
            Employee = null;
        }

        public static TenantInfo TenantInfo
        {
            get
            {
                // An empty table returns null without caching anything, so every read retries the
                // query until a row exists.
                if (_tenantInfo == null)
                {
                    var result = Instance.Query<TenantInfo>("select * from t_tenant_info");
                    if (result == null || result.Count == 0) return null;
                    _tenantInfo = result[0];
                }
                return _tenantInfo;
            }
            set { _tenantInfo = value; }
        }

        /// <summary>
        /// Requires Employee to be set first. For example, a name A with code 7 gives "A(7)".
        /// </summary>
        public static String EmployeeNameWithCode { get {
                return Employee.EmployeeName + "(" + Employee.EmployeeCode + ")";
            } }

        public static Employee Employee
        {
            get; set;
        }
    }
}
