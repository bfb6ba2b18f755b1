/*
 * Login reply; the employee login stores its LoginTime as the current login time.
 */
namespace ValriRa.login.model
{
    /// <summary>
    /// 登录返回的内容
    /// </summary>
    public class TenantLoginRes
    {
        public string LoginTime { get; set; }
    }
}
