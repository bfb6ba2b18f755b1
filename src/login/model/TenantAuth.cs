/*
 * Login request body; the login window fills the employee fields only for employee logins and
 * sends the passwords MD5-hashed.
 */
namespace ValriRa.login.model
{
    /// <summary>
    /// 商户登录（及员工登录）时提交的内容
    /// </summary>
    public class TenantAuth
    {
        public string Username { get; set; }

        public string Password { get; set; }

        public string EmployeeCode { get; set; }

        public string EmployeePassword { get; set; }

        public string Device { get; set; }
    }
}
