/*
 * Attribute carrying a table name, a column name, and primary-key, skip-on-update and
 * skip-on-insert flags for a mapped member.
 */
using System;

namespace ValriRa.common.annotation
{
    class ByTable : Attribute
    {
        //对应的表名
        public String Table = "";
        //对应的字段
        public String Column = "";
        //该字段是否是主键
        public Boolean PrimaryKey = false;
        //该字段是否忽略修改
        public Boolean IgnoreUpdate = false;
        //该字段是否忽略添加
        public Boolean IgnoreAdd = false;
    }
}
