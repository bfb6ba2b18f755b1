/*
 * Pairs an SQL statement's text with its SQLite parameters.
 */
using System.Data.SQLite;

namespace ValriRa.common
{
    public class TransModel
    {
        public string Sql { get; set; }

        public SQLiteParameter[] SqLiteParameters { get; set; }
    }
}
