using System.Collections.Generic;

namespace ValriRa.result
{
    /// <summary>
    /// The server's reply envelope: Code "1" means success; Data carries the payload, Total the
    /// row count of a paged query and Others extra values such as "state" or "accountBalance".
    /// </summary>
    public class Result<T>
    {
        public string Code { get; set; }

        public string Message { get; set; }

        public T Data { get; set; }

        public string SysTime { get; set; }

        public long Total { get; set; }

        public Dictionary<string, object> Others { get; set; }
    }
}
