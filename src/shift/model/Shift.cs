/*
 * Maps one row of t_shift through ByTable attributes, with id as the primary key and both duty
 * times nullable.
 */
using System;
using ValriRa.common.annotation;

namespace ValriRa.shift.model
{
    /// <summary>
    /// 交班记录（t_shift）：一次上班到下班的时段，上传后删除
    /// </summary>
    [ByTable(Table = "t_shift")]
    public class Shift
    {
        [ByTable(Column = "id", PrimaryKey = true)]
        public string Id { get; set; }

        /// <summary>
        /// 上班时间（登录时间）
        /// </summary>
        [ByTable(Column = "on_duty_time")]
        public DateTime? OnDutyTime { get; set; }

        /// <summary>
        /// 下班时间
        /// </summary>
        [ByTable(Column = "off_duty_time")]
        public DateTime? OffDutyTime { get; set; }

        /// <summary>
        /// Holds the employee's Id, as ShiftService.MakeShift fills it.
        /// </summary>
        [ByTable(Column = "created_user")]
        public string CreatedUser { get; set; }
    }
}
