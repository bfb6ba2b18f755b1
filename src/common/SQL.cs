/*
 * Defines the database schema as constant SQL text, one CREATE TABLE statement and one matching
 * DELETE statement per table, with nothing here that executes them. The CREATE statements have no
 * IF NOT EXISTS, so running one against a database that already has that table fails. The DELETE
 * statements empty a table but keep its structure. The quick-note statements use SQLite's
 * AUTOINCREMENT and sqlite_sequence table. SQLite stores columns by type affinity, so sizes such
 * as VARCHAR(64) or DECIMAL(14,2) describe the intended range but are not enforced.
 */
namespace ValriRa.common
{
    /// <summary>
    /// Every member is a const string, so C# copies each value into the code that uses it at
    /// compile time; after editing a statement, rebuild every assembly that reads it.
    /// </summary>
    public class SQL
    {

        /// <summary>
        /// Shared order-audit columns spliced into an order table's column list. The text has no
        /// leading or trailing comma, so the including statement must supply the comma before it
        /// and the one after it, as NoticeOrderCreate does with ",PRIMARY KEY".
        /// </summary>
        const string OrderBaseCreate =
            "`description` VARCHAR(256)," +
            "`created_time` DATETIME," +
            "`created_timestamp` BIGINT(20)," +
            "`created_user` VARCHAR(64)";

        /// <summary>
        /// Unlike OrderBaseCreate, this ends with a comma, so anything that includes it must follow
        /// it with another column or key definition.
        /// </summary>
        const string EntityBaseCreate =
            "`enable_flag` TINYINT(1) NOT NULL default 1," +
            "`description` VARCHAR(256),";

        /// <summary>
        /// Key-value table with one row per key: the primary key rejects a second plain INSERT with
        /// the same key, so changing a value needs an UPDATE or a replacing insert.
        /// </summary>
        public const string SystemParamCreate = "CREATE TABLE t_system_param(" +
            "`key` VARCHAR(64) NOT NULL," +
            "`value` VARCHAR(128)," +
            "PRIMARY KEY(key));";

        /// <summary>
        /// Has no WHERE clause, so it removes every parameter row.
        /// </summary>
        public const string SystemParamDelete = "DELETE FROM t_system_param";


        public const string TenantConfigCreate = "CREATE TABLE t_tenant_config(" +
            "`key` VARCHAR(64) NOT NULL," +
            "`value` VARCHAR(128)," +
            "PRIMARY KEY(key));";

        public const string TenantConfigDelete = "DELETE FROM t_tenant_config";



        /// <summary>
        /// Keyed by the numeric tenant_id rather than a text id like most other tables here, so a
        /// tenant row is looked up and replaced by that number.
        /// </summary>
        public const string TenantInfoCreate = "CREATE TABLE t_tenant_info(" +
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
            "`wm_link_code` TINYINT," +
            "`open_id` VARCHAR(64)," +
            "`wxacode_url` VARCHAR(128)," +
            "`supplier_wxacode_url` VARCHAR(128)," +
            " PRIMARY KEY (`tenant_id`));";
        public const string TenantInfoDelete = "DELETE FROM t_tenant_info";

        /// <summary>
        /// Prices and stock default to 0 and must not be NULL. cost_price keeps 8 decimal places
        /// (for example 3.14159265) where the other money columns keep 2. The enable_* switches
        /// default to 0, so peel, basket and extra charges are off unless an insert turns them on.
        /// </summary>
        public const string ProductCreate = "CREATE TABLE t_product(" +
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
            "`enable_peel` TINYINT(1) NOT NULL default 0," +
            "`unit_peel_weight` DECIMAL(14, 1)," +
            "`enable_basket` TINYINT(1) NOT NULL default 0," +
            "`basket_price` DECIMAL(14, 2)," +
            "`enable_extra` TINYINT(1) NOT NULL default 0," +
            "`extra_price` DECIMAL(14, 2) NOT NULL default 0," +
            "`enable_flag` TINYINT(1) NOT NULL default 1," +
            "`description` VARCHAR(256)," +
            "PRIMARY KEY (`id`));";

        public const string ProductDelete = "DELETE FROM t_product";


        public const string ProductTypeCreate = "CREATE TABLE t_product_type(" +
            "`id` VARCHAR(64) NOT NULL," +
            "`product_type_name` VARCHAR(64) NOT NULL," +
            "`px` INTEGER(3)," +
            "PRIMARY KEY (`id`));";

        public const string ProductTypeDelete = "DELETE FROM t_product_type";


        public const string ProductPackageCreate = "CREATE TABLE t_product_package(" +
            "`id` VARCHAR(64) NOT NULL," +
            "`product_package_name` VARCHAR(64) NOT NULL," +
            "`enable_flag` TINYINT(1) NOT NULL default 1," +
            "`description` VARCHAR(256)," +
            "PRIMARY KEY (`id`));";

        public const string ProductPackageDelete = "DELETE FROM t_product_package";


        /// <summary>
        /// package_weight is text here, while the column of the same name in t_product is DECIMAL,
        /// so copying it across needs a numeric parse.
        /// </summary>
        public const string ProductTemplateCreate = "CREATE TABLE t_product_template(" +
            "`id` VARCHAR(64) NOT NULL," +
            "`px` INTEGER(5)," +
            "`product_type_id` VARCHAR(64)," +
            "`product_code` VARCHAR(64) NOT NULL," +
            "`product_name` VARCHAR(64) NOT NULL," +
            "`product_package_id` VARCHAR(64)," +
            "`package_weight` VARCHAR(64)," +
            "`first_address` VARCHAR(64)," +
            "`second_address` VARCHAR(64)," +
            "`produce_address` VARCHAR(128)," +
            "`product_spec` VARCHAR(64) ," +
            "`product_model` VARCHAR(64) ," +
            "`shelf_life` VARCHAR(64)," +
            "`pinyin` VARCHAR(64)," +
            "`image_name` VARCHAR(128)," +
            "`supply_mode` TINYINT(1) NOT NULL default 0," +
            "`enable_flag` TINYINT(1) NOT NULL default 1," +
            "`description` VARCHAR(256)," +
            "PRIMARY KEY (`id`));";

        public const string ProductTemplateDelete = "DELETE FROM t_product_template";
        public const string EmployeeCreate = "CREATE TABLE t_employee(" +
            "`id` VARCHAR(64) NOT NULL," +
            "`employee_code` VARCHAR(64) NOT NULL," +
            "`employee_name` VARCHAR(64) NOT NULL," +
            "`password` VARCHAR(64) NOT NULL," +
            "`mobile_phone` VARCHAR(20)," +
            "`permission` VARCHAR(256)," +
            "`enable_flag` TINYINT(1) NOT NULL default 1," +
            "`description` VARCHAR(256)," +
            "PRIMARY KEY(id));";
        public const string EmployeeDelete = "DELETE FROM t_employee";

        /// <summary>
        /// Counters and money totals default to 0, and credit is off by default (allow_credit 0,
        /// max_credit 0). The three last_* times stay NULL until something writes them.
        /// </summary>
        public const string VipCreate = "CREATE TABLE t_vip(" +
            "`id` VARCHAR(64) NOT NULL," +
            "`px` INTEGER(5) NOT NULL DEFAULT 0," +
            "`vip_code` VARCHAR(64) NOT NULL," +
            "`vip_name` VARCHAR(64) NOT NULL," +
            "`pinyin` VARCHAR(64)," +
            "`mobile_phone` VARCHAR(16)," +
            "`account_balance` DECIMAL(14,2) NOT NULL DEFAULT 0," +
            "`tag` VARCHAR(64)," +
            "`wechat` VARCHAR(32)," +
            "`qq` VARCHAR(20)," +
            "`address` VARCHAR(128)," +
            "`email` VARCHAR(128)," +
            "`telephone` VARCHAR(32)," +
            "`allow_credit` TINYINT(1) NOT NULL DEFAULT 0," +
            "`max_credit` DECIMAL(14,2) NOT NULL DEFAULT 0," +
            "`last_bought_time` DATETIME," +
            "`last_balance_time` DATETIME," +
            "`last_balance_clear_time` DATETIME," +
            "`total_bought_money` DECIMAL(14,2) NOT NULL DEFAULT 0," +
            "`total_bought_times` INTEGER NOT NULL DEFAULT 0," +
            "`enable_flag` TINYINT(1) NOT NULL default 1," +
            "`description` VARCHAR(256)," +
            "PRIMARY KEY(id));";
        public const string VipDelete = "DELETE FROM t_vip";
        /// <summary>
        /// Same contact and balance layout as t_vip, with supply counters instead of purchase
        /// counters. supplier_role is also copied into t_supply_batch and t_notice_order_detail.
        /// </summary>
        public const string SupplierCreate = "CREATE TABLE t_supplier(" +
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
            "PRIMARY KEY(id));";

        public const string SupplierDelete = "DELETE FROM t_supplier";



        /// <summary>
        /// Only id is required; did_data starts at 0 for every new batch unless the insert sets it.
        /// </summary>
        public const string SupplyBatchCreate = "CREATE TABLE t_supply_batch(" +
            "`id` VARCHAR(64) NOT NULL," +
            "`batch_code` VARCHAR(64)," +
            "`supply_code` VARCHAR(64)," +
            "`supplier_id` VARCHAR(64)," +
            "`supplier_role` INTEGER(1)," +
            "`car_no` VARCHAR(10)," +
            "`car_mode` INTEGER(1)," +
            "`state` TINYINT," +
            "`did_data` TINYINT NOT NULL DEFAULT 0," +
            "PRIMARY KEY(id));";

        public const string SupplyBatchDelete = "DELETE FROM t_supply_batch";

        /// <summary>
        /// enable_flag and default_flag have defaults but no NOT NULL, so an insert that passes
        /// NULL explicitly stores NULL rather than 1 or 0.
        /// </summary>
        public const string SzTypeCreate =
            "CREATE TABLE t_sz_type(" +
            "`id` VARCHAR(64) NOT NULL," +
            "`sz_type_code` VARCHAR(64)," +
            "`sz_type_name` VARCHAR(64) NOT NULL," +
            "`document_type` VARCHAR(64) NOT NULL," +
            "`last_using` TINYINT NOT NULL DEFAULT 0," +
            "`enable_flag` TINYINT(1) default 1," +
            "`default_flag` TINYINT(1) default 0," +
            "`default_money` DECIMAL(14, 2) NOT NULL default 0," +
            "PRIMARY KEY (`id`))";

        public const string SzTypeDelete = "DELETE FROM t_sz_type";
        /// <summary>
        /// The last column before OrderBaseCreate ends with a comma, and the text after it starts
        /// with one, which keeps the spliced list valid.
        /// </summary>
        public const string NoticeOrderCreate = "CREATE TABLE t_notice_order(" +
            "`id` VARCHAR(64) NOT NULL ," +
            "`order_code` VARCHAR(64) NOT NULL," +
            "`vip_id` VARCHAR(64)," +
            "`device` VARCHAR(64)," +
            "`nick_name` VARCHAR(64) ," +
            "`alias_name` VARCHAR(64) ," +
            "`state` TINYINT(1) NOT NULL," +
            "`product_count` DECIMAL(12, 1) NOT NULL DEFAULT 0," +
            "`product_weight` DECIMAL(12, 1) NOT NULL DEFAULT 0," +
            "`address` VARCHAR(256)," +
            OrderBaseCreate +
            ",PRIMARY KEY(id));";

        public const string NoticeOrderDelete = "DELETE FROM t_notice_order";

        /// <summary>
        /// Links to its order only through order_id text, with no FOREIGN KEY clause, so the
        /// database neither checks nor cascades it. Product, supplier and batch are stored as names
        /// and codes, not ids, so later edits to those rows leave existing detail lines unchanged.
        /// </summary>
        public const string NoticeOrderDetailCreate = "CREATE TABLE t_notice_order_detail(" +
            "`id` VARCHAR(64) NOT NULL," +
            "`px` INTEGER NOT NULL," +
            "`order_id` VARCHAR(64) NOT NULL ," +
            "`product_count` DECIMAL(12, 1) NOT NULL ," +
            "`product_weight` DECIMAL(12, 1) NOT NULL ," +
            "`product_price` DECIMAL(14, 2) NOT NULL ," +
            "`product_sale_mode` TINYINT(1) NOT NULL," +
            "`product_name` VARCHAR(64) NOT NULL," +
            "`supplier_name` VARCHAR(64) NOT NULL," +
            "`supplier_role` INTEGER NOT NULL," +
            "`supply_batch_code` VARCHAR(64) NOT NULL," +
            "`supply_car_no` VARCHAR(64)," +
            "PRIMARY KEY(id));";


        /// <summary>
        /// Needed alongside NoticeOrderDelete. Emptying t_notice_order alone leaves every detail
        /// row in place.
        /// </summary>
        public const string NoticeOrderDetailDelete = "DELETE FROM t_notice_order_detail";

        /// <summary>
        /// Both duty times are NOT NULL, so a shift row can only be inserted once its off-duty time
        /// is known.
        /// </summary>
        public const string ShiftCreate = "CREATE TABLE t_shift(" +
            "`id` VARCHAR(64) NOT NULL," +
            "`on_duty_time` DATETIME NOT NULL," +
            "`off_duty_time` DATETIME NOT NULL," +
            "`created_user` VARCHAR(64) NOT NULL," +
            "PRIMARY KEY (`id`));";

        public const string ShiftDelete = "DELETE FROM t_shift";


        /// <summary>
        /// Same one-row-per-key layout as t_system_param and t_tenant_config.
        /// </summary>
        public const string PrinterConfigCreate = "CREATE TABLE t_print_config(" +
            "`key` VARCHAR(64) NOT NULL," +
            "`value` VARCHAR(128)," +
            "PRIMARY KEY (`key`))";
        public const string PrinterConfigDelete = "DELETE FROM t_print_config";

        /// <summary>
        /// INTEGER PRIMARY KEY AUTOINCREMENT makes SQLite assign ids above the largest it has ever
        /// handed out for this table, tracked in sqlite_sequence. For example, after ids 1 to 5 and
        /// a delete of row 5, the next id is 6.
        /// </summary>
        public const string QuickNoteCreate = "CREATE TABLE t_quick_note(" +
            "`id` INTEGER PRIMARY KEY autoincrement," +
            "`content` VARCHAR(64)," +
            "`created_time` DATETIME," +
            "`created_timestamp` BIGINT)";

        /// <summary>
        /// Removes the rows but leaves the table's sqlite_sequence counter, so ids keep counting up
        /// from the old maximum.
        /// </summary>
        public const string QuickNoteDelete = "DELETE FROM t_quick_note";

        /// <summary>
        /// Removing this table's counter row makes the next insert into an empty t_quick_note get
        /// id 1; run it after QuickNoteDelete, since while rows remain new ids still continue above
        /// the current largest id.
        /// </summary>
        public const string QuickNoteSeqDelete = "DELETE FROM sqlite_sequence WHERE name = 't_quick_note'";
    }
}
