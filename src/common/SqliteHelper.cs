/*
 * Keeps one SQLite database file next to the executable and maps objects to and from its rows
 * using ByTable attributes read by reflection. Init creates the file and all tables on first run.
 * Insert, Update and Delete turn an object's annotated properties into parameterised SQL through
 * the Generate*Sql helpers, then send a single statement to ExecuteNonQuery or a list to
 * ExecWithoutTransaction. InsertOrUpdate first counts rows with the same primary key to choose
 * between update and insert, and Query fills new T instances by converting each column's text to
 * the property's type. Every public call opens and disposes its own connection, and SQLite errors
 * mostly end up logged through App.log and turned into 0, null or the rows read so far, rather
 * than thrown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using ValriRa.app;
using ValriRa.common.annotation;
using ValriRa.system.model;

namespace ValriRa.common
{
    //SQLite帮助类
    class SqliteHelper
    {
        /// <summary>
        /// The single lazily created instance; callers reach it only through Instance.
        /// </summary>
        private static SqliteHelper _instance;
        /// <summary>
        /// Built once in the constructor. Each method opens a fresh SQLiteConnection with it, so no
        /// connection stays open between calls.
        /// </summary>
        private readonly string _conStr;
        /// <summary>
        /// Static, yet assigned only in the private constructor. It stays null until Instance has
        /// been read at least once, and Init needs it to test for and create the file.
        /// </summary>
        private static string _dbPath;

        //构造函数私有化
        private SqliteHelper()
        {
            //数据库连接字符串设置
            var directoryInfo = AppDomain.CurrentDomain.BaseDirectory;
            // BaseDirectory ends with a directory separator, so plain concatenation yields a valid
            // path next to the executable. For example, C:\app\ becomes C:\app\ValriRa.db.
            _conStr = "Data Source=" + directoryInfo + "ValriRa.db";
            // The same file as in _conStr but without the "Data Source=" prefix, because
            // File.Exists and SQLiteConnection.CreateFile take a plain path.
            _dbPath = directoryInfo + "ValriRa.db";
        }

        //获取SqliteHelper对象
        public static SqliteHelper Instance
        {
            // The instance is built on the first read. Later reads return that same object.
            get
            {
                // Double-checked locking. The outer test skips the lock once the instance exists.
                // The inner test, under the lock, keeps two threads that both saw null from each
                // building an instance.
                if (_instance == null)
                    lock (O)
                        if (_instance == null)
                            _instance = new SqliteHelper();
                return _instance;
            }
        }

        /// <summary>
        /// Lock object for the first creation in Instance. As a static field initializer it is set
        /// during type initialization, before any static member runs, even though it is declared
        /// after the getter.
        /// </summary>
        private static readonly object O = new object();

        /**
         * 数据库初始化，建立表，第一次时使用
         */
        #region Init
        public void Init()
        {

            // The schema is built only when the database file is missing. An existing file is left
            // exactly as it is, and no table is added to it here. After the tables are created,
            // the version row is written on a thread-pool task, so Init returns before that insert
            // has finished.
            if (File.Exists(_dbPath))
            {
            }
            else
            {
                //创建数据库
                SQLiteConnection.CreateFile(_dbPath);

                // One CREATE TABLE per table, each wrapped in a TransModel without parameters.
                // SQLite accepts the backtick-quoted names and the MySQL-style type names such as
                // VARCHAR(64), TINYINT(1) or DECIMAL(14,2), and maps them to its own type
                // affinities.
                var transModelList = new List<TransModel>
                {
                    new TransModel{ Sql = "CREATE TABLE t_system_param(" +
                    "`key` VARCHAR(64) NOT NULL," +
                    "`value` VARCHAR(128)," +
                    "PRIMARY KEY(key));"},
                    new TransModel{ Sql = "CREATE TABLE t_tenant_config(" +
                    "`key` VARCHAR(64) NOT NULL," +
                    "`value` VARCHAR(128)," +
                    "PRIMARY KEY(key));"},
                    new TransModel{ Sql = "CREATE TABLE t_tenant_info(" +
                    "`tenant_id` BIGINT(20) NOT NULL," +
                    "`username` VARCHAR(64) NOT NULL," +
                    "`tenant_name` VARCHAR(64)," +
                    "`mobile_phone` VARCHAR(20)," +
                    "`tel_phone` VARCHAR(20)," +
                    "`first_address` VARCHAR(64)," +
                    "`second_address` VARCHAR(64)," +
                    "`third_address` VARCHAR(64)," +
                    "`fourth_address` VARCHAR(128)," +
                    "`address` VARCHAR(128)," +
                    "`industry` VARCHAR(64)," +
                    "`personal_alipay_code_link` VARCHAR(128)," +
                    "`personal_wechat_code_link` VARCHAR(128)," +
                    "`personal_ylk_code_link` VARCHAR(128)," +
                    "`wm_link_code` TINYINT,"+
                    "`open_id` VARCHAR(64),"+
                    "`wxacode_url` VARCHAR(128),"+
                    "`supplier_wxacode_url` VARCHAR(128), PRIMARY KEY (`tenant_id`));"},
                    new TransModel{ Sql = "CREATE TABLE t_employee(" +
                        "`id` VARCHAR(64) NOT NULL," +
                        "`employee_code` VARCHAR(64) NOT NULL," +
                        "`employee_name` VARCHAR(64) NOT NULL," +
                        "`password` VARCHAR(64) NOT NULL," +
                        "`mobile_phone` VARCHAR(20)," +
                        "`permission` VARCHAR(256)," +
                        "`enable_flag` TINYINT(1) NOT NULL default 1," +
                        "`description` VARCHAR(256)," +
                        "PRIMARY KEY(id));"},
                    new TransModel{ Sql = "CREATE TABLE t_product(" +
                        "`id` VARCHAR(64) NOT NULL," +
                        "`product_type_id` VARCHAR(64)," +
                        "`product_template_id` VARCHAR(64) NOT NULL," +
                        "`supplier_id` VARCHAR(64) NOT NULL," +
                        "`supply_batch_id` VARCHAR(64) NOT NULL," +
                        "`supply_mode` TINYINT(1) NOT NULL," +
                        "`sale_mode` TINYINT(1) NOT NULL DEFAULT 0," +
                        "`package_price` DECIMAL(14,2) NOT NULL DEFAULT 0," +
                        "`weight_price` DECIMAL(14,2) NOT NULL DEFAULT 0," +
                        "`package_weight` DECIMAL(14, 2) NOT NULL DEFAULT 0," +
                        "`inventory_count` DECIMAL(14, 2) NOT NULL DEFAULT 0," +
                        "`inventory_weight` DECIMAL(14, 2) NOT NULL DEFAULT 0," +
                        "`cost_price` DECIMAL(20,8) NOT NULL DEFAULT 0," +
                        "`enable_peel` TINYINT(1) NOT NULL default 0,"+
                        "`unit_peel_weight` DECIMAL(14, 1),"+ //该属性已弃用，当多包装的方式启用之后，就无法起作用，所以现在通过在产品包装中设置
                        "`enable_basket` TINYINT(1) NOT NULL default 0,"+
                        "`basket_price` DECIMAL(14, 2)," +
                        "`enable_extra` TINYINT(1) NOT NULL default 0," +  //是否有其他费用信息，这里的其他费用信息是会加在售卖的价格上面的
                        "`extra_price` DECIMAL(14, 2) NOT NULL default 0," +  //其他费用
                        "`enable_flag` TINYINT(1) NOT NULL default 1," +
                        "`description` VARCHAR(256)," +
                        "PRIMARY KEY (`id`));"},
                    new TransModel{ Sql =  "CREATE TABLE t_product_type("+
                        "`id` VARCHAR(64) NOT NULL,"+
                        "`product_type_name` VARCHAR(64) NOT NULL,"+
                        "`px` INTEGER(3)," +
                        "PRIMARY KEY (`id`));"},
                    new TransModel{ Sql = "CREATE TABLE t_product_package("+
                        "`id` VARCHAR(64) NOT NULL," +
                        "`product_package_name` VARCHAR(64) NOT NULL," +
                        "`enable_flag` TINYINT(1) NOT NULL default 1," +
                        "`description` VARCHAR(256)," +
                        "PRIMARY KEY (`id`));"},
                    new TransModel{ Sql =  "CREATE TABLE t_product_template("+
                        "`id` VARCHAR(64) NOT NULL," +
                        "`px` INTEGER(5)," +
                        "`product_type_id` VARCHAR(64)," +
                        "`product_code` VARCHAR(64) NOT NULL," +
                        "`product_name` VARCHAR(64) NOT NULL," +
                        "`product_package_id` VARCHAR(64)," +
                        "`package_weight` VARCHAR(64)," +    //这里其实没有用，保存包装规格，
                        "`first_address` VARCHAR(64)," +
                        "`second_address` VARCHAR(64)," +
                        "`produce_address` VARCHAR(128)," +
                        "`product_spec` VARCHAR(64) ," + //规格
                        "`product_model` VARCHAR(64) ," + //型号
                        "`shelf_life` VARCHAR(64)," +
                        "`pinyin` VARCHAR(64)," +
                        "`image_name` VARCHAR(128)," +
                        "`supply_mode` TINYINT(1) NOT NULL default 0,"  +
                        "`enable_flag` TINYINT(1) NOT NULL default 1," +
                        "`description` VARCHAR(256)," +
                        "PRIMARY KEY (`id`));"},
                    new TransModel{ Sql =  "CREATE TABLE t_vip("+
                        "`id` VARCHAR(64) NOT NULL,"+
                        "`px` INTEGER(5) NOT NULL DEFAULT 0," +
                        "`vip_code` VARCHAR(64) NOT NULL,"+
                        "`vip_name` VARCHAR(64) NOT NULL,"+
                        "`pinyin` VARCHAR(64),"+
                        "`mobile_phone` VARCHAR(16)," +
                        "`account_balance` DECIMAL(14,2) NOT NULL DEFAULT 0,"+
                        "`tag` VARCHAR(64),"+
                        "`wechat` VARCHAR(32),"+
                        "`qq` VARCHAR(20),"+
                        "`address` VARCHAR(128),"+
                        "`email` VARCHAR(128)," +
                        "`telephone` VARCHAR(32)," +
                        "`allow_credit` TINYINT(1) NOT NULL DEFAULT 0,"+
                        "`max_credit` DECIMAL(14,2) NOT NULL DEFAULT 0,"+
                        "`last_bought_time` DATETIME,"+
                        "`last_balance_time` DATETIME,"+  //这个时间没有按照正常的保留，只在结账的时候，才会更新
                        "`last_balance_clear_time` DATETIME,"+
                        "`total_bought_money` DECIMAL(14,2) NOT NULL DEFAULT 0,"+
                        "`total_bought_times` INTEGER NOT NULL DEFAULT 0,"+
                        "`enable_flag` TINYINT(1) NOT NULL default 1," +
                        "`description` VARCHAR(256)," +
                        "PRIMARY KEY(id));"},
                    new TransModel{ Sql =  "CREATE TABLE t_supplier("+
                        "`id` VARCHAR(64) NOT NULL," +
                        "`px` INTEGER(5) NOT NULL DEFAULT 0," +
                        "`supplier_role` INTEGER(1)," +
                        "`supplier_code` VARCHAR(64) NOT NULL," +
                        "`supplier_name` VARCHAR(64) NOT NULL," +
                        "`pinyin` VARCHAR(64)," +
                        "`mobile_phone` VARCHAR(16)," +
                        "`account_balance` DECIMAL(14,2) NOT NULL DEFAULT 0," +
                        "`tag` VARCHAR(64)," +
                        "`wechat` VARCHAR(32)," +
                        "`qq` VARCHAR(20)," +
                        "`address` VARCHAR(128)," +
                        "`email` VARCHAR(128)," +
                        "`telephone` VARCHAR(32)," +
                        "`last_supplied_time` DATETIME," +
                        "`last_balance_clear_time` DATETIME," +
                        "`total_supplied_times` INTEGER NOT NULL DEFAULT 0," +
                        "`total_supplied_money` DECIMAL(14,2) NOT NULL DEFAULT 0," +
                        "`enable_flag` TINYINT(1) NOT NULL default 1," +
                        "`description` VARCHAR(256)," +
                        "PRIMARY KEY(id));"},
                    new TransModel{ Sql = "CREATE TABLE t_supply_batch("+
                        "`id` VARCHAR(64) NOT NULL,"+
                        "`batch_code` VARCHAR(64),"+
                        "`supply_code` VARCHAR(64),"+
                        "`supplier_id` VARCHAR(64),"+
                        "`supplier_role` INTEGER(1)," +
                        "`car_no` VARCHAR(10),"+
                        "`car_mode` INTEGER(1)," +
                        "`state` TINYINT," +
                        "`did_data` TINYINT NOT NULL DEFAULT 0,"+
                        "PRIMARY KEY(id));"},
                    new TransModel{ Sql = "CREATE TABLE t_sz_type(" +
                        "`id` VARCHAR(64) NOT NULL," +
                        "`sz_type_code` VARCHAR(64)," +
                        "`sz_type_name` VARCHAR(64) NOT NULL," +
                        "`document_type` VARCHAR(64) NOT NULL," +
                        "`last_using` TINYINT NOT NULL DEFAULT 0,"+
                        "`enable_flag` TINYINT(1) default 1,"+
                        "`default_flag` TINYINT(1) default 0,"+ //只有一个可以为1，如果有多个，会选择最前面的那个
                        "`default_money` DECIMAL(14, 2) NOT NULL default 0,"+ //成交金额为0的时候 设置为空， 和string类型设置为"" 一样的，
                        "PRIMARY KEY (`id`))"},
                    new TransModel{ Sql = "CREATE TABLE t_shift(" +
                        "`id` VARCHAR(64) NOT NULL," +
                        "`on_duty_time` DATETIME NOT NULL," +
                        "`off_duty_time` DATETIME NOT NULL," +
                        "`created_user` VARCHAR(64) NOT NULL,"+
                        "PRIMARY KEY (`id`));"},
                    new TransModel{ Sql = "CREATE TABLE t_print_config("+
                        "`key` VARCHAR(64) NOT NULL,"+
                        "`value` VARCHAR(128),"+
                        "PRIMARY KEY (`key`))"},
                    new TransModel{ Sql = "CREATE TABLE t_notice_order(" +
                        "`id` VARCHAR(64) NOT NULL ,"+
                        "`order_code` VARCHAR(64) NOT NULL,"+
                        "`vip_id` VARCHAR(64),"+
                        "`device` VARCHAR(64),"+
                        "`nick_name` VARCHAR(64) ,"+
                        "`alias_name` VARCHAR(64) ,"+
                        "`state` TINYINT(1) NOT NULL,"+
                        "`product_count` DECIMAL(12, 1) NOT NULL DEFAULT 0,"+
                        "`product_weight` DECIMAL(12, 1) NOT NULL DEFAULT 0,"+
                        "`address` VARCHAR(256),"+
                        "`description` VARCHAR(256)," +
                        "`created_time` DATETIME," +
                        "`created_timestamp` BIGINT(20)," +
                        "`created_user` VARCHAR(64)," +
                        "PRIMARY KEY(id));" },
                    new TransModel{ Sql = "CREATE TABLE t_notice_order_detail("+
                        "`id` VARCHAR(64) NOT NULL," +
                        "`px` INTEGER NOT NULL," +
                        "`order_id` VARCHAR(64) NOT NULL ,"+
                        "`product_count` DECIMAL(12, 1) NOT NULL ,"+
                        "`product_weight` DECIMAL(12, 1) NOT NULL ,"+
                        "`product_price` DECIMAL(14, 2) NOT NULL ,"+
                        "`product_sale_mode` TINYINT(1) NOT NULL,"+
                        "`product_name` VARCHAR(64) NOT NULL,"+
                        "`supplier_name` VARCHAR(64) NOT NULL,"+
                        "`supplier_role` INTEGER NOT NULL,"+
                        "`supply_batch_code` VARCHAR(64) NOT NULL,"+
                        "`supply_car_no` VARCHAR(64)," +
                        "PRIMARY KEY(id));" },
                    new TransModel{ Sql = "CREATE TABLE t_quick_note(" +
                        "`id` INTEGER PRIMARY KEY autoincrement,"+
                        "`content` VARCHAR(64)," +
                        "`created_time` DATETIME,"+
                        "`created_timestamp` BIGINT)",
                    },
                    new TransModel{ Sql = "CREATE TABLE t_inventory(" +
                        "`id` VARCHAR(64) NOT NULL," +
                        "`inventory_code` VARCHAR(64)," +
                        "`supplier_id` VARCHAR(64)," +
                        "`inventory_money` DECIMAL(14,2)," +
                        "`employee_name` VARCHAR(64)," +
                        "`employee_code` VARCHAR(64)," +
                        "`document_type` VARCHAR(16)," +
                        "`recorded_time` DATETIME," +
                        "`modified_time` DATETIME," +
                        "`rejected_time` DATETIME," +
                        "`rejected_user` VARCHAR(64)," +
                        "`rejected_description` VARCHAR(256)," +
                        "`description` VARCHAR(256)," +
                        "`created_time` DATETIME," +
                        "`created_timestamp` BIGINT(20)," +
                        "`created_user` VARCHAR(64)," +
                        "PRIMARY KEY(id));" },
                    new TransModel{ Sql = "CREATE TABLE t_inventory_product(" +
                        "`id` VARCHAR(64) NOT NULL," +
                        "`px` INTEGER," +
                        "`inventory_id` VARCHAR(64) NOT NULL," +
                        "`product_id` VARCHAR(64) NOT NULL," +
                        "`inventory_before` DECIMAL(14,2)," +
                        "`inventory_after` DECIMAL(14,2)," +
                        "`changed_count` DECIMAL(14,2)," +
                        "`inventory_money` DECIMAL(14,2)," +
                        "`supply_batch_code` VARCHAR(64)," +
                        "`supply_mode` TINYINT(1)," +
                        "PRIMARY KEY(id));" },
                };

                // Opens the file that CreateFile has just made and runs the DDL in list order on
                // one reused command.
                using (var cn = new SQLiteConnection(_conStr))
                {
                    // If opening the connection throws an SQLiteException, the outer catch ignores
                    // it silently, and the new file is left without tables.
                    try
                    {
                        // Opening an empty file created by CreateFile gives a database with no
                        // tables yet.
                        cn.Open();
                        // One command is shared by all statements; only its CommandText changes
                        // per table.
                        using (var cmd = new SQLiteCommand(cn))
                        {
                            // Each statement has its own try. A failing CREATE TABLE, such as one
                            // for a table name that already exists, is skipped silently and the
                            // rest still run.
                            foreach (var tm in transModelList)
                                try
                                {
                                    // The statements run in the order the list declares them. No
                                    // table here references another, so the order has no effect on
                                    // success.
                                    cmd.CommandText = tm.Sql;
                                    // None of the schema models set parameters, so for the list
                                    // built above nothing is added here.
                                    if (tm.SqLiteParameters != null)
                                        cmd.Parameters.AddRange(tm.SqLiteParameters);
                                    // The return value is not used; success is judged only by
                                    // whether an exception is thrown.
                                    cmd.ExecuteNonQuery();
                                }
                                catch (SQLiteException)
                                {
                                    //这个实际应该是出现了两个表名，打印error的日志就不需要了
                                }
                        }
                    }
                    catch (SQLiteException)
                    {
                    }
                }

                //异步进行数据内容初始化操作
                Task.Run(() =>
                {
                    //插入版本信息，并且，后面版本如果为空，则用这个作为基准，如果有的话，就按照规则，升级新版本。
                    Insert(new SystemParam("inner_version", "100"));
                });
            }
        }

        #endregion


        /**
         * 清空全部数据
         */
        public int DropAllData() {
            // Empties every table but keeps the schema. The statements run in list order through
            // ExecWithoutTransaction, so one failure, such as a missing table, is logged and the
            // others still run. Deleting t_quick_note's row from sqlite_sequence resets that
            // table's AUTOINCREMENT counter, so new notes start numbering from 1 again.
            List<TransModel> transModels = new List<TransModel>()
            {
                new TransModel
                {
                    // An interpolated string with no placeholders, so it is the same constant text
                    // as a plain literal.
                    Sql = $"DELETE FROM t_system_param"
                },
                new TransModel
                {
                    Sql = "DELETE FROM t_tenant_config"
                },
                new TransModel
                {
                    Sql = "DELETE FROM t_tenant_info"
                },
                new TransModel
                {
                    Sql = "DELETE FROM t_employee"
                },
                new TransModel
                {
                    Sql = "DELETE FROM t_product"
                },
                new TransModel
                {
                    Sql = $"DELETE FROM t_product_type"
                },
                new TransModel
                {
                    Sql = $"DELETE FROM t_product_package"
                },
                new TransModel
                {
                    Sql = $"DELETE FROM t_product_template"
                },
                new TransModel
                {
                    Sql = $"DELETE FROM t_vip"
                },
                new TransModel
                {
                    Sql = $"DELETE FROM t_supplier"
                },
                new TransModel
                {
                    Sql = $"DELETE FROM t_supply_batch"
                },
                new TransModel()
                {
                    Sql = $"DELETE FROM t_sz_type",
                },
                new TransModel()
                {
                    Sql = "DELETE FROM t_shift",
                },
                new TransModel()
                {
                    Sql = "DELETE FROM t_print_config",
                },
                new TransModel()
                {
                    Sql = $"DELETE FROM t_notice_order"
                },
                new TransModel()
                {
                    Sql = $"DELETE FROM t_notice_order_detail"
                },
                new TransModel()
                {
                    Sql = $"DELETE FROM t_quick_note"
                },
                new TransModel()
                {
                    Sql = $"DELETE FROM sqlite_sequence WHERE name = 't_quick_note'"
                },
                new TransModel()
                {
                    Sql = "DELETE FROM t_inventory"
                },
                new TransModel()
                {
                    Sql = "DELETE FROM t_inventory_product"
                }
            };

            // The count of successful statements is discarded; this call only performs the
            // deletes.
            ExecWithoutTransaction(transModels);

            // The version parameter is written again as "100" on a thread-pool task. The caller
            // gets control back before that row exists, so an immediate read of the parameter may
            // not find it.
            Task.Run(() =>
            {
                //插入版本信息，并且，后面版本如果为空，则用这个作为基准，如果有的话，就按照规则，升级新版本。
                Insert(new SystemParam("inner_version", "100"));
            });
            // Always 1, whether or not any DELETE succeeded.
            return 1;
        }


        #region Insert

        //插入单个或多个数据
        public int Insert(object obj)
        {
            // A null object writes nothing and counts as 0 rows.
            if (obj == null)
            {
                return 0;
            }

            //先判断是否为泛型
            if (obj.GetType().IsGenericType && obj.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                // A List<X> of any element type arrives here as object, so it is copied into a
                // List<object>.
                var oldResult = (IEnumerable)obj;
                var newResult = oldResult.Cast<object>().ToList();
                // A List<object> argument binds to the generic Insert<T>(List<T>) with T as
                // object, because that overload matches exactly. Each item is then inserted by its
                // own statement.
                return Insert(newResult);
            }

            // GenerateInsertSql returns null when no ByTable property is both insertable and
            // non-null. That case counts as 0 rows.
            var sqlObjs = GenerateInsertSql(obj);
            if (sqlObjs == null)
                return 0;

            // Element 0 is the SQL text and element 1 the SQLiteParameter array. The result is the
            // number of rows affected, or 0 when ExecuteNonQuery catches an SQLiteException.
            return ExecuteNonQuery((string) sqlObjs[0], (SQLiteParameter[]) sqlObjs[1]);
        }

        //插入一个集合
        public int Insert<T>(List<T> list)
        {
            // A null or empty list inserts nothing.
            if (list == null || list.Count == 0)
            {
                return 0;
            }

            var transModelList = new List<TransModel>();
            // Objects that produce no SQL are left out of the batch instead of stopping it.
            foreach (var o in list)
            {
                var sqlObjs = GenerateInsertSql(o);
                if (sqlObjs == null)
                    continue;

                transModelList.Add(new TransModel
                {
                    Sql = (string) sqlObjs[0],
                    SqLiteParameters = (SQLiteParameter[]) sqlObjs[1]
                });
            }

            // The result counts statements that ran without an SQLiteException, not rows. Each
            // insert is committed on its own, so rows written before a failing item stay in the
            // table.
            return ExecWithoutTransaction(transModelList);
        }
        #endregion

        #region Update

        //更新一组数据
        public int Update<T>(List<T> list)
        {
            // A null or empty list updates nothing.
            if (list == null || list.Count == 0)
            {
                return 0;
            }

            var transModelList = new List<TransModel>();
            foreach (var o in list)
            {
                // GenerateUpdateSql returns null when a primary key is null, when no key column
                // exists, or when no non-key value is set. Such items are skipped.
                var sqlObjs = GenerateUpdateSql(o);
                if (sqlObjs == null)
                    continue;

                transModelList.Add(new TransModel
                {
                    Sql = (string) sqlObjs[0],
                    SqLiteParameters = (SQLiteParameter[]) sqlObjs[1]
                });
            }

            // The result counts statements that ran without an exception. An update whose key
            // matches no row still counts as 1 here.
            return ExecWithoutTransaction(transModelList);
        }

        //更新一个或多个数据
        public int Update(object obj)
        {
            // A null object updates nothing.
            if (obj == null)
            {
                return 0;
            }

            // A list takes the same route as in Insert(object): it is copied into a List<object>
            // and handled by Update<T>(List<T>) with T as object.
            if (obj.GetType().IsGenericType && obj.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                var oldResult = (IEnumerable)obj;
                var newResult = oldResult.Cast<object>().ToList();
                return Update(newResult);
            }

            // A null result means there is no usable key or no column to set, so nothing is run.
            var sqlObjs = GenerateUpdateSql(obj);
            if (sqlObjs == null)
                return 0;

            // Returns the rows affected. This is 0 when no row has that key or when the statement
            // fails.
            return ExecuteNonQuery((string) sqlObjs[0], (SQLiteParameter[]) sqlObjs[1]);
        }

        #endregion


        #region Delete

        //删除一组数据
        public int Delete<T>(List<T> list)
        {
            // A null or empty list deletes nothing.
            if (list == null || list.Count == 0)
            {
                return 0;
            }

            var transModelList = new List<TransModel>();
            foreach (var o in list)
            {
                // Items whose primary key is null, or whose type has no primary-key column, give
                // null and are skipped.
                var sqlObjs = GenerateDeleteSql(o);
                if (sqlObjs == null)
                    continue;

                transModelList.Add(new TransModel
                {
                    Sql = (string) sqlObjs[0],
                    SqLiteParameters = (SQLiteParameter[]) sqlObjs[1]
                });
            }

            // A delete that matches no row still counts as one successful statement.
            return ExecWithoutTransaction(transModelList);

        }

        //删除一个或多个
        public int Delete(object obj)
        {
            // A null object deletes nothing.
            if (obj == null)
            {
                return 0;
            }


            // A list is copied into a List<object> and handled by Delete<T>(List<T>) with T as
            // object.
            if (obj.GetType().IsGenericType && obj.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                var oldResult = (IEnumerable)obj;
                var newResult = oldResult.Cast<object>().ToList();
                return Delete(newResult);
            }

            // Only primary-key properties go into the WHERE clause, so a type without a key never
            // reaches ExecuteNonQuery.
            var sqlObjs = GenerateDeleteSql(obj);
            if (sqlObjs == null)
                return 0;

            // The rows removed; this is 0 when no row has that key.
            return ExecuteNonQuery((string) sqlObjs[0], (SQLiteParameter[]) sqlObjs[1]);
        }

        #endregion

        #region InsertOrUpdate

        //修改或添加单个数据
        public int InsertOrUpdate(object obj)
        {
            // A null object writes nothing.
            if (obj == null)
            {
                return 0;
            }

            // A list is copied into a List<object> and handled by InsertOrUpdate<T>(List<T>) with
            // T as object.
            if (obj.GetType().IsGenericType && obj.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                var oldResult = (IEnumerable)obj;
                var newResult = oldResult.Cast<object>().ToList();
                return InsertOrUpdate(newResult);
            }

            // This connection only hosts the command passed to DoInsertOrUpdate. The existence
            // check and the write each open their own connection through ExecuteScalar and
            // ExecuteNonQuery.
            using (var cn = new SQLiteConnection(_conStr))
            {
                try
                {
                    cn.Open();
                    using (var cmd = new SQLiteCommand(cn))
                    {
                        // Returns the rows affected by whichever insert or update was chosen.
                        return DoInsertOrUpdate(obj, cmd);
                    }
                }
                catch (SQLiteException e)
                {
                    App.log.Error(e.Message);
                    App.log.Error(e.StackTrace);
                }

                // Reached when an SQLiteException is caught above.
                return 0;
            }
        }

        //批量修改或添加数据
        public int InsertOrUpdate<T>(List<T> list)
        {
            // A null or empty list returns 0 without opening a connection.
            if (list == null || list.Count == 0)
            {
                return 0;
            }

            // Counts list items that finished without an SQLiteException reaching this loop. An
            // item that produced no SQL or changed no row is still counted.
            var i = 0;

            using (var cn = new SQLiteConnection(_conStr))
            {
                try
                {
                    cn.Open();
                    // A single command is shared by all items; DoInsertOrUpdate only sets its text
                    // during the existence check.
                    using (var cmd = new SQLiteCommand(cn))
                    {
                        foreach (var o in list)
                        {
                            // The per-item try lets the rest of the list continue after one item
                            // fails.
                            try
                            {
                                DoInsertOrUpdate(o, cmd);

                                i++;
                            }
                            catch (SQLiteException e)
                            {
                                App.log.Error(e.Message);
                                App.log.Error(e.StackTrace);
                            }
                        }
                    }
                }
                catch (SQLiteException e)
                {
                    App.log.Error(e.Message);
                    App.log.Error(e.StackTrace);
                }
            }


            // This is 0 for a null or empty list, or when the outer catch runs before any item is
            // processed.
            return i;
        }

        #endregion

        #region Query
        //查询
        public List<T> Query<T>(string cmdText, params SQLiteParameter[] parameters)
        {
            // The column mapping is built once per call from T's public properties, before any row
            // is read.
            var obj = typeof(T);
            var properties = obj.GetProperties();

            var byTables = new List<ByTable>();
            var byProperties = new List<PropertyInfo>();
            
            var s = new List<T>();

            // Properties with no custom attribute, no ByTable among their attributes, or an empty
            // Column are not filled. byTables[i] and byProperties[i] stay paired by index for the
            // copy loop below.
            foreach (var objProperty in properties)
            {
                //判断属性上是否带有自定义的数据库对应属性
                var attributes = objProperty.GetCustomAttributes(false);
                if (attributes.Length > 0)
                {
                    //遍历该元素上所带有的自定义特性
                    var byTable = FindByTable(attributes);
                    if (byTable == null || byTable.Column == "")
                    {
                        //没有对应列的属性直接跳过
                        continue;
                    }

                    byTables.Add(byTable);
                    byProperties.Add(objProperty);
                }
            }

            using (var cn = new SQLiteConnection(_conStr))
            {
                try
                {
                    // An open failure is caught below and returns the empty list.
                    cn.Open();
                    using (var cmd = new SQLiteCommand(cn))
                    {
                        cmd.CommandText = cmdText;
                        // With no extra arguments, params gives an empty array, so AddRange adds
                        // nothing.
                        cmd.Parameters.AddRange(parameters);
                        // CommandBehavior.CloseConnection closes the connection when the reader is
                        // closed. The using block around cn also disposes it when the method
                        // returns.
                        var r = cmd.ExecuteReader(CommandBehavior.CloseConnection);

                        //读取记录
                        while (r.Read())
                        {
                            //实例化一个对象对象
                            var entity = Activator.CreateInstance<T>();

                            //将数据存入值集合 
                            NameValueCollection values = r.GetValues();

                            // For each row, every mapped property is tried separately, so one bad
                            // column does not block the others.
                            for (int i = 0,k = byTables.Count; i < k; i++)
                            {
                                //获取值
                                try
                                {
                                    // NameValueCollection keys by result column name and ignores
                                    // case. The SELECT therefore has to yield the ByTable column
                                    // name, either directly or as an alias. A missing column
                                    // returns null, and that property keeps its default value.
                                    var outputInfo = values[byTables[i].Column];
                                    if (outputInfo == null)
                                    {
                                        continue;
                                    }

                                    // This stays null for any property type not named in the
                                    // switch below, and that null is what gets assigned.
                                    object value = null;
                                    // A string property takes the text as read, including empty
                                    // text.
                                    if (byProperties[i].PropertyType.ToString() == "System.String")
                                    {
                                        value = Convert.ToString(outputInfo);
                                    }
                                    else
                                    {
                                        // For non-string types, empty or whitespace text is
                                        // skipped so the property keeps its default instead of
                                        // failing to convert.
                                        if (string.IsNullOrWhiteSpace(outputInfo))
                                        {
                                            continue;
                                        }

                                        // Matching uses Type.ToString(), so a nullable property
                                        // appears as "System.Nullable`1[...]" and needs its own
                                        // case label next to the plain type.
                                        switch (byProperties[i].PropertyType.ToString())
                                        {
                                            case "System.Int64":
                                            case "System.Nullable`1[System.Int64]":
                                                value = Convert.ToInt64(outputInfo);
                                                break;
                                            case "System.Int32":
                                            case "System.Nullable`1[System.Int32]":
                                                value = Convert.ToInt32(outputInfo);
                                                break;
                                            case "System.Int16":
                                            case "System.Nullable`1[System.Int16]":
                                                value = Convert.ToInt16(outputInfo);
                                                break;
                                            case "System.Byte":
                                            case "System.Nullable`1[System.Byte]":
                                                value = Convert.ToByte(outputInfo);
                                                break;
                                            case "System.Double":
                                            case "System.Nullable`1[System.Double]":
                                                value = Convert.ToDouble(outputInfo);
                                                break;
                                            case "System.Decimal":
                                            case "System.Nullable`1[System.Decimal]":
                                                // Convert parses the text with the current culture.
                                                // For example, "12.50" from a DECIMAL(14,2) column
                                                // becomes 12.50m where the culture uses a dot as its
                                                // decimal separator.
                                                value = Convert.ToDecimal(outputInfo);
                                                break;
                                            case "System.String":
                                                value = Convert.ToString(outputInfo);
                                                break;
                                            case "System.DateTime":
                                            case "System.Nullable`1[System.DateTime]":
                                                // Reads back the "yyyy-MM-dd HH:mm:ss" text that
                                                // GenerateInsertSql and GenerateUpdateSql store for
                                                // DateTime values.
                                                value = Convert.ToDateTime(outputInfo);
                                                break;
                                            case "System.Boolean":
                                            case "System.Nullable`1[System.Boolean]":
                                                // Convert.ToBoolean on a string accepts only "True"
                                                // or "False" in any case, so the 0/1 stored in TINYINT
                                                // flag columns is mapped first.
                                                value = outputInfo == "0" || outputInfo == "1" ? outputInfo == "1" : Convert.ToBoolean(outputInfo);
                                                break;
                                        }
                                    }

                                    //给对象赋值
                                    byProperties[i].SetValue(entity, value);
                                }
                                catch (Exception e)
                                {
                                    // A failed conversion or assignment is logged, and only that
                                    // property stays unset; the entity is still added to the
                                    // result.
                                    App.log.Error(e.Message);
                                    App.log.Error(e.StackTrace);
                                }
                            }
                            // Every row read becomes an entity, even one whose mapped columns all
                            // failed or were absent.
                            s.Add(entity);
                        }
                    }
                }
                catch (SQLiteException e)
                {
                    // When the command fails partway through, the rows read before the error are
                    // still returned.
                    App.log.Error(e.Message);
                    App.log.Error(e.StackTrace);
                }

                return s;
            }
        }

        #endregion

        //操作数据，有多个返回结果
        #region ExecuteNonQuery
        //执行一个数据库操作，返回影响的行数
        public int ExecuteNonQuery(string cmdText, params SQLiteParameter[] parameters)
        {
            // Each call opens and disposes its own connection, so the statement commits on its
            // own, outside any shared transaction.
            using (var cn = new SQLiteConnection(_conStr))
            {
                try
                {
                    cn.Open();
                    using (var cmd = new SQLiteCommand(cn))
                    {
                        cmd.CommandText = cmdText;
                        // A null parameter array is accepted here; the Generate*Sql callers always
                        // pass an array.
                        if (parameters != null)
                            cmd.Parameters.AddRange(parameters);
                        // Returns SQLite's count of rows changed by the statement.
                        return cmd.ExecuteNonQuery();
                    }
                }
                catch (SQLiteException e)
                {
                    App.log.Error(e.Message);
                    App.log.Error(e.StackTrace);
                }

                // Failure also yields 0, so callers cannot tell it apart from a statement that
                // changed no rows.
                return 0;
            }
        }

        //执行一个数据库操作，返回第一行第一列的值
        public object ExecuteScalar(string cmdText, params SQLiteParameter[] parameters)
        {
            using (SQLiteConnection cn = new SQLiteConnection(_conStr))
            {
                try
                {
                    cn.Open();
                    using (var cmd = new SQLiteCommand(cn))
                    {
                        cmd.CommandText = cmdText;
                        // With no extra arguments, params gives an empty array.
                        cmd.Parameters.AddRange(parameters);
                        // Returns the first column of the first row, such as the long produced by
                        // CheckIfExist's count(1).
                        return cmd.ExecuteScalar();
                    }
                }
                catch (SQLiteException e)
                {
                    App.log.Error(e.Message);
                    App.log.Error(e.StackTrace);
                }
                // Null here means an SQLiteException was caught and logged.
                return null;
            }
        }
        #endregion

        #region ExecWithoutTransaction
        //执行一组数据库操作，返回成功执行的语句数
        private int ExecWithoutTransaction(List<TransModel> models)
        {
            // Counts statements that ran without throwing. Each one commits by itself, so there is
            // no rollback when a later statement fails.
            var i = 0;
            using (var cn = new SQLiteConnection(_conStr))
            {
                try
                {
                    // One connection and one command serve the whole batch, and the statements run
                    // in list order.
                    cn.Open();
                    using (var cmd = new SQLiteCommand(cn))
                    {
                        foreach (var tm in models)
                        {
                            try
                            {
                                cmd.CommandText = tm.Sql;
                                // The command is reused across models, so the previous statement's
                                // parameters are removed first. Otherwise they would stay in the
                                // collection next to the new ones.
                                cmd.Parameters.Clear();
                                if (tm.SqLiteParameters != null) 
                                    cmd.Parameters.AddRange(tm.SqLiteParameters);
                                cmd.ExecuteNonQuery();
                                // Counts a statement as successful even when it changed no rows.
                                i++;
                            }
                            catch (SQLiteException e)
                            {
                                App.log.Error(e.Message);
                                App.log.Error(e.StackTrace);
                            }
                        }
                    }
                }
                catch (SQLiteException e)
                {
                    // A failure to open the connection returns 0, since no statement has run yet.
                    App.log.Error(e.Message);
                    App.log.Error(e.StackTrace);
                }
            }

            return i;
        }
        #endregion


        /**
         * 这里是工具函数，帮助生成各个类型的SQL语句和SQL的参数
         */
        #region GenerateSql
        //生成insert语句和参数
        //返回参数 0 为插入语句，1为参数
        private object[] GenerateInsertSql(object obj)
        {
            // Both strings collect one comma-terminated entry per written property; the trailing
            // commas are trimmed at the end.
            var columns = "";
            var values = "";

            var objType = obj.GetType();
            //判断是否自定义了表名
            var tableName = FindByTable(objType.GetCustomAttributes(false)).Table;

            var properties = objType.GetProperties();
            var index = 0;

            var result = new List<SQLiteParameter>();

            // Each ByTable property without IgnoreAdd and with a non-null value adds one column
            // and one parameter. The parameters are named @p0, @p1 and so on in property order.
            foreach (var objProperty in properties)
            {
                //判断属性上是否带有自定义的数据库对应属性
                var attributes = objProperty.GetCustomAttributes(false);
                if (attributes.Length <= 0) continue;
                var byTable = FindByTable(attributes);
                // Properties marked IgnoreAdd never appear in the INSERT, so those columns take
                // their table defaults.
                if (byTable == null || byTable.IgnoreAdd) continue;

                //得到参数对象的值，如果为空则不持久化该字段  
                var valueObject = objProperty.GetValue(obj, null);
                //这里的数据现在全部都是可空类型，也就是如果为空，会被当成null处理，就不会在数据库里面有值，不会有默认值
                if (valueObject == null) continue;

                columns += byTable.Column + ",";

                if (valueObject is DateTime)
                {
                    //日期字段需特殊处理，统一保存为yyyy-MM-dd HH:mm:ss格式，否则SQLite会保存为Ticks
                    values += "@p" + index + ",";
                    result.Add(new SQLiteParameter("@p" + index, ((DateTime) valueObject).ToString("yyyy-MM-dd HH:mm:ss")));
                    index++;
                }
                else
                {
                    values += "@p" + index + ",";
                    result.Add(new SQLiteParameter("@p" + index, valueObject));
                    index++;
                }
            }

            // When no column qualified, null tells the callers to skip this object.
            if (columns.Length <= 0) return null;
            // The trailing commas are cut. For example, a type mapped to table T with key and
            // value set yields "insert into T(key,value) values(@p0,@p1)".
            columns = columns.Substring(0, columns.Length - 1);
            values = values.Substring(0, values.Length - 1);
            return new object[]
            {
                string.Format("insert into {0}({1}) values({2})", tableName, columns, values), result.ToArray()
            };
        }

        //生成update语句和参数
        //返回参数 0 为待执行语句，1为参数
        private object[] GenerateUpdateSql(object obj)
        {
            // Builds a single-row update keyed by the primary-key properties. Every other non-null
            // ByTable property goes into SET.
            var objType = obj.GetType();
            //判断是否自定义了表名
            var tableName = FindByTable(objType.GetCustomAttributes(false)).Table;

            var properties = objType.GetProperties();

            var where = "";
            var values = "";
            var index = 0;

            var result = new List<SQLiteParameter>();
            // Key and SET parameters share one counter, so names follow property order across both
            // clauses. For example, properties id (the primary key) then name give "update T set
            // name=@p1 where id=@p0".
            foreach (var objProperty in properties)
            {
                //判断属性上是否带有自定义的数据库对应属性
                var attributes = objProperty.GetCustomAttributes(false);
                if (attributes.Length <= 0) continue;
                var byTable = FindByTable(attributes);
                // A property marked IgnoreUpdate is left out entirely. A key column with that flag
                // is therefore not used in WHERE either.
                if (byTable == null || byTable.IgnoreUpdate) continue;

                //得到参数对象的值，如果为空则不持久化该字段
                var valueObject = objProperty.GetValue(obj, null);

                // Each key column adds "col=@pN and " to WHERE, so a composite key matches on all
                // of its columns.
                if (byTable.PrimaryKey)
                {
                    if (valueObject == null)
                    {
                        //如果为空，则直接放弃，必须要有主键才能修改
                        return null;
                    }
                    where += byTable.Column + "=@p" + index + " and ";
                    result.Add(new SQLiteParameter("@p" + index, valueObject));
                    index++;
                }
                else
                {
                    // Null non-key values are left out of SET, so a null property never clears a
                    // stored value.
                    if (valueObject == null) continue;

                    if (valueObject is DateTime)
                    {
                        //日期字段需特殊处理，统一保存为yyyy-MM-dd HH:mm:ss格式，否则SQLite会保存为Ticks
                        values += byTable.Column + "=@p" + index + ",";
                        result.Add(new SQLiteParameter("@p" + index, ((DateTime) valueObject).ToString("yyyy-MM-dd HH:mm:ss")));
                        index++;
                    }
                    else
                    {
                        values += byTable.Column + "=@p" + index + ",";
                        result.Add(new SQLiteParameter("@p" + index, valueObject));
                        index++;
                    }
                }
            }

            //如果更新的属性为空，或者不存在主键，则直接返回null
            if (values.Length <= 0 || where.Length <= 0) return null;

            // Trims the trailing comma from SET. The next line removes the five characters of the
            // final " and " from WHERE, so "id=@p0 and " becomes "id=@p0".
            values = values.Substring(0, values.Length - 1);
            where = where.Substring(0, where.Length - 5);

            return new object[]
            {
                string.Format("update {0} set {1} where {2}", tableName, values, where), result.ToArray()
        };
        }

        //生成delete语句和参数
        //返回参数 0 为待执行语句，1为参数
        private object[] GenerateDeleteSql(object obj)
        {
            // Uses only primary-key properties. Any null key cancels the delete by returning null.
            var objType = obj.GetType();
            //判断是否自定义了表名
            var tableName = FindByTable(objType.GetCustomAttributes(false)).Table;
            var properties = objType.GetProperties();

            var where = "";
            var result = new List<SQLiteParameter>();
            var index = 0;

            foreach (var objProperty in properties)
            {
                //判断属性上是否带有自定义的数据库对应属性
                var attributes = objProperty.GetCustomAttributes(false);
                if (attributes.Length <= 0) continue;
                var byTable = FindByTable(attributes);
                // Non-key properties play no part in a delete, whatever their ByTable flags.
                if (byTable == null || !byTable.PrimaryKey) continue;
                
                //得到主键的值，如果为空则直接放弃
                var valueObject = objProperty.GetValue(obj, null);

                if (valueObject == null)
                {
                    return null;
                }
                where += byTable.Column + "=@p" + index + " and ";
                result.Add(new SQLiteParameter("@p" + index, valueObject));
                index++;
            }

            //如果不存在主键，则直接返回null
            if (where.Length <= 0 || where.Length <= 0) return null;

            where = where.Substring(0, where.Length - 5);

            // A type with no primary-key column has already returned null above, so this statement
            // always carries a key condition.
            return new object[]
            {
                string.Format("delete from {0} where {1}", tableName, where), result.ToArray()
        };
        }

        //检测是否已存在
        private bool CheckIfExist(object obj, SQLiteCommand cmd)
        {
            // Decides between update and insert for DoInsertOrUpdate by counting rows that share
            // the object's primary-key values.
            var objType = obj.GetType();
            //判断是否自定义了表名
            var tableName = FindByTable(objType.GetCustomAttributes(false)).Table;
            var properties = objType.GetProperties();

            var where = "";
            var result = new List<SQLiteParameter>();
            var index = 0;
            
            foreach (PropertyInfo objProperty in properties)
            {
                //判断属性上是否带有自定义的数据库对应属性
                object[] attributes = objProperty.GetCustomAttributes(false);
                if (attributes.Length <= 0) continue;
                var byTable = FindByTable(attributes);
                if (byTable == null || !byTable.PrimaryKey) continue;

                //得到主键的值，如果为空则视为不存在
                object valueObject = objProperty.GetValue(obj, null);

                // A null key means the object is treated as new, which sends it to the insert
                // path.
                if (valueObject == null|| valueObject == (object)"")
                {
                    return false;
                }
                where += byTable.Column + "=@p" + index + " and ";
                result.Add(new SQLiteParameter("@p" + index, valueObject));
                index++;
            }

            if (where.Length > 0)
            {
                where = where.Substring(0, where.Length - 5);
                // cmd only receives the query text. The count itself runs through ExecuteScalar on
                // a separate connection.
                cmd.CommandText = string.Format("select count(1) from {0} where {1}", tableName, where);
                var count = ExecuteScalar(string.Format("select count(1) from {0} where {1}", tableName, where),
                    result.ToArray());
                // count(1) comes back as a long. A null from a failed query counts as 0, so the
                // object is then treated as new.
                var num = count != null ? (long) count : 0;
                //根据数量判断是否存在
                return num > 0;
            }

            // With no primary-key column, the object is always treated as missing.
            return false;
        }

        //修改或新增一个对象
        private int DoInsertOrUpdate(object obj, SQLiteCommand cmd)
        {
            // The existence check has to run before building SQL, because it chooses which
            // generator applies.
            object[] sqlObjs = null;
            if (CheckIfExist(obj, cmd))
            {
                //如果数据存在则修改
                sqlObjs = GenerateUpdateSql(obj);
            }
            else
            {
                //否则插入
                sqlObjs = GenerateInsertSql(obj);
            }

            // Null means the chosen generator found nothing to write, such as an update with no
            // non-key value set.
            if (sqlObjs == null)
                return 0;

            // Runs on its own connection and returns the rows affected.
            return ExecuteNonQuery((string) sqlObjs[0], (SQLiteParameter[]) sqlObjs[1]);
        }
        //从列属性自定义数组中回去自定义的属性节点
        private ByTable FindByTable(object[] attr)
        {
            // A null or empty attribute array returns null.
            if (attr != null && attr.Length > 0) 
            {
                foreach (var at in attr)
                {
                    var tmpAt = at as ByTable;
                    if (tmpAt != null)
                    {
                        // Returns the first ByTable found; any later ByTable on the same member is
                        // ignored.
                        return tmpAt;
                    }
                }
            }

            // Null when none of the attributes is a ByTable.
            return null;
        }

        #endregion
    }
}
