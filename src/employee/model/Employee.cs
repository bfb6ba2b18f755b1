/*
 * Maps an employee record onto the t_employee table through ByTable attributes, with id as primary
 * key. EmployeeName is the only property that raises a change notification, through the inherited
 * OnPropertyChanged. SyncPermission carries no ByTable column.
 */
using ValriRa.common.annotation;
using ValriRa.common.model;

namespace ValriRa.employee.model
{
    [ByTable(Table = "t_employee")]
    public class Employee : EnableEntityBaseModel
    {
        /// <summary>
        /// EmployeeName needs an explicit backing field because its setter runs extra code, which
        /// an auto-property cannot do.
        /// </summary>
        private string _employeeName;

        /// <summary>
        /// id
        /// </summary>
        [ByTable(Column = "id", PrimaryKey = true)]
        public string Id { get; set; }

        /// <summary>
        /// 员工码
        /// </summary>
        [ByTable(Column = "employee_code")]
        public string EmployeeCode { get; set; }

        /// <summary>
        /// 员工姓名
        /// </summary>
        [ByTable(Column = "employee_name")]
        public string EmployeeName
        {
            get { return this._employeeName; }
            set
            {
                // The value is stored before notifying, so listeners that read EmployeeName see
                // the new name; the notification fires on every assignment, even an unchanged one.
                this._employeeName = value;
                OnPropertyChanged("EmployeeName");
            }
        }

        /// <summary>
        /// 口令
        /// </summary>
        [ByTable(Column = "password")]
        public string Password { get; set; }

        /// <summary>
        /// 手机号码
        /// </summary>
        [ByTable(Column = "mobile_phone")]
        public string MobilePhone { get; set; }

        /// <summary>
        /// 权限
        /// </summary>
        [ByTable(Column = "permission")]
        public string Permission { get; set; }

        /// <summary>
        /// 权限是否已同步至服务器
        /// </summary>
        public bool? SyncPermission { get; set; }
    }
}
