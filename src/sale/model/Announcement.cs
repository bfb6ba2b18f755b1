/*
 * A system announcement with id, title, content and creation time, held as plain data.
 */
using System;

namespace ValriRa.sale.model
{
    /// <summary>
    /// 系统公告
    /// </summary>
    public class Announcement
    {
        public string Id { get; set; }

        public string Title { get; set; }

        public string Content { get; set; }

        public DateTime CreatedTime { get; set; }
    }
}
