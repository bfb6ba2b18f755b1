/*
 * Static lookups and deletes on the t_employee table through the shared SqliteHelper instance,
 * using named SQLite parameters. The list and code lookups return only rows whose enable_flag is
 * 1, while the id lookup and the delete ignore that flag. Single-row lookups return null for empty
 * input or no match.
 */
using System;
using System.Data.SQLite;
using System.Collections.Generic;
using ValriRa.common;
using ValriRa.employee.model;

namespace ValriRa.employee.service
{
    public class EmployeeService
    {
        /// <summary>
        /// 查询全部
        /// </summary>
        /// <returns></returns>
        public static List<Employee> SelectAllEmployee()
        {
            // Sorted by employee_code as text.
            return SqliteHelper.Instance.Query<Employee>("select * from t_employee where enable_flag = 1 order by employee_code asc");
        }



        /// <summary>
        /// 条件查询
        /// </summary>
        /// <returns></returns>
        public static Employee SelectById(string id)
        {

            // Null or empty ids give null without a query; whitespace-only ids still reach the
            // database.
            if (String.IsNullOrEmpty(id))
                return null;

            List<Employee> employees = SqliteHelper.Instance.Query<Employee>("select * from t_employee where id = @id",
                new SQLiteParameter("@id", id));
            if (employees == null || employees.Count == 0)
                return null;

            // If several rows match, the first one returned wins.
            return employees[0];
        }

        /// <summary>
        /// 查询id
        /// </summary>
        /// <param name="employeeCode"></param>
        /// <returns></returns>
        public static Employee SelectEmployeeByCode(string employeeCode)
        {
            if (String.IsNullOrEmpty(employeeCode))
                return null;
            // Disabled employees are not found by code even if the code exists.
            List<Employee> employees = SqliteHelper.Instance.Query<Employee>("select * from t_employee where employee_code=@employeeCode AND enable_flag = 1 ",
                new SQLiteParameter("@employeeCode", employeeCode));
            if (employees != null && employees.Count > 0)
            {
                return employees[0];
            }
            return null;
        }


        /// <summary>
        /// 根据id删除数据库的信息
        /// </summary>
        /// <param name="id"> 主键信息 </param>
        public static int DeleteById(string id)
        {
            // Unlike the lookups, whitespace-only ids are also rejected here, returning 0 as if no
            // row matched.
            if (String.IsNullOrWhiteSpace(id))
                return 0;

            // Returns the affected row count from ExecuteNonQuery: 0 when no row has that id.
            return SqliteHelper.Instance.ExecuteNonQuery("DELETE FROM t_employee WHERE id = @id",
                new SQLiteParameter("@id", id));
        }

    }


}
