// In-memory store of the stand-in server (see Program.cs): seeded from seed.json, every row a JSON object with
// camelCase names as the client's Newtonsoft models read them. Rows carry tenantId; each change stamps the row so
// that sync-data hands out what changed since the client's lstmp. One lock guards everything.
using System.Text.Json.Nodes;

public class Session
{
    public long TenantId;
    public string EmployeeId;
    public string EmployeeName;
}

/// <summary>A document kind served under /api/tenant/{path}: its rows, whose balance it moves, its default type.</summary>
public record Kind(string Coll, string Party, string DefaultType);

public class Store
{
    public static readonly Dictionary<string, Kind> Kinds = new()
    {
        ["sales"] = new("sale", "vip", "XS"),
        ["pending-sales"] = new("pendingsale", "vip", "GD"),
        ["baskets"] = new("basket", "vip", null),
        ["vip/pays"] = new("vippay", "vip", "HYJS"),
        ["vip/szs"] = new("vipsz", "vip", "HYZC"),
        ["sz-orders"] = new("szorder", "vip", "ZC"),
        ["supplies"] = new("supply", "supplier", "JH"),
        ["supplier/pays"] = new("supplierpay", "supplier", "GSJS"),
        ["supply-balances"] = new("supplybalance", "supplier", "DXHS"),
        ["inventories"] = new("inventory", "supplier", "PD"),
        ["shifts"] = new("shift", null, null),
    };

    /// <summary>Row sets handed out by sync-data (lists), besides systemparam, tenantconfig and tenantinfo.</summary>
    public static readonly string[] SyncColls = { "employee", "supplybatch", "producttype", "productpackage",
        "producttemplate", "product", "vip", "supplier", "sztype", "noticeorder" };

    public readonly object Lock = new();
    public JsonObject SystemParam, Upgrade;
    public JsonArray Referrers, Announcements;
    public long SystemParamStamp;
    public readonly List<JsonObject> Tenants = new();
    public readonly Dictionary<string, List<JsonObject>> Rows = new();
    public readonly Dictionary<string, Session> Sessions = new();
    public readonly Dictionary<string, (string Phone, string Code)> Captchas = new();
    readonly Dictionary<JsonObject, long> _stamps = new(ReferenceEqualityComparer.Instance);
    readonly Dictionary<string, decimal> _effects = new();
    long _seq = 1000;

    public Store(string seedFile)
    {
        var seed = JsonNode.Parse(File.ReadAllText(seedFile)).AsObject();
        var now = NowMs();
        SystemParam = seed["systemparam"].AsObject();
        SystemParamStamp = now;
        Upgrade = seed["upgrade"]?.AsObject() ?? new JsonObject();
        Referrers = seed["referrers"]?.AsArray() ?? new JsonArray();
        Announcements = seed["announcements"]?.AsArray() ?? new JsonArray();
        foreach (var t in seed["tenants"].AsArray()) { Tenants.Add(t.AsObject()); _stamps[t.AsObject()] = now; }
        var firstTenant = (long)Tenants[0]["tenantinfo"]["tenantId"];
        foreach (var coll in SyncColls.Concat(Kinds.Values.Select(k => k.Coll)).Distinct())
        {
            var list = new List<JsonObject>();
            foreach (var n in seed[coll]?.AsArray() ?? new JsonArray())
            {
                var row = n.AsObject();
                row["tenantId"] ??= firstTenant;
                if (row["createdTime"] != null)
                    row["createdTimestamp"] ??= new DateTimeOffset(DateTime.Parse(Str(row, "createdTime"))).ToUnixTimeMilliseconds();
                list.Add(row);
                _stamps[row] = now;
            }
            Rows[coll] = list;
        }
    }

    // ---- small helpers ----
    public static long NowMs() => DateTimeOffset.Now.ToUnixTimeMilliseconds();
    public static string Fmt(DateTime t) => t.ToString("yyyy-MM-dd HH:mm:ss");
    public static string Str(JsonNode n, string key) => n?[key] is JsonValue v ? v.ToString() : null;
    public static decimal Dec(JsonNode n, string key) => decimal.TryParse(Str(n, key), out var d) ? d : 0m;
    public string NextId() => (++_seq).ToString();
    public void Touch(JsonObject row) => _stamps[row] = NowMs();
    public long Stamp(JsonObject row) => _stamps.TryGetValue(row, out var s) ? s : 0;

    public JsonObject Tenant(long tenantId) => Tenants.First(t => (long)t["tenantinfo"]["tenantId"] == tenantId);
    public JsonObject TenantByName(string username) =>
        Tenants.FirstOrDefault(t => Str(t["tenantinfo"], "username") == username);

    public IEnumerable<JsonObject> Of(string coll, long tenantId) =>
        Rows[coll].Where(r => (long)r["tenantId"] == tenantId);

    public JsonObject Find(string coll, long tenantId, string id) =>
        id == null ? null : Of(coll, tenantId).FirstOrDefault(r => Str(r, "id") == id);

    public static int State(JsonObject doc) => int.TryParse(Str(doc, "state"), out var s) ? s : 1;

    // ---- balances ----

    /// <summary>Money of the pay lines paid on credit (SZ) or from the prepaid balance (YE).</summary>
    static decimal CreditMoney(JsonObject d)
    {
        decimal m = 0;
        foreach (var p in d["payList"]?.AsArray() ?? new JsonArray())
            if (Str(p, "payMode") is "SZ" or "YE") m += Math.Abs(Dec(p, "money") != 0 ? Dec(p, "money") : Dec(p, "payMoney"));
        if (Str(d, "payModes") is "SZ" or "YE") m += Math.Abs(Dec(d, "payMoney"));
        return m;
    }

    static decimal PaidMoney(JsonObject d)
    {
        if (d["payMoney"] != null) return Math.Abs(Dec(d, "payMoney"));
        return (d["payList"]?.AsArray() ?? new JsonArray()).Sum(p => Math.Abs(Dec(p, "money")));
    }

    /// <summary>
    /// How far a document moves its party's account balance. A customer's balance below 0 is what the customer
    /// owes (the receipts print 应收欠款 as -balance); a supplier's balance is what the shop owes the supplier.
    /// </summary>
    static decimal Effect(Kind k, JsonObject d)
    {
        var type = Str(d, "documentType") ?? "";
        var back = type is "XT" or "XTTY" or "TY" or "JT";
        // a sale's basket and expense documents are paid by the sale's pay lines, which move the balance
        if (k.Coll is "basket" or "vipsz" && Str(d, "saleId") != null) return 0;
        switch (k.Coll)
        {
            case "sale":
            case "basket":
                return back ? CreditMoney(d) : -CreditMoney(d);
            case "vippay":
                // a settlement's discount (mlMoney) clears debt as the money paid does
                return type is "HYTK" or "HYQK" ? -PaidMoney(d) : PaidMoney(d) + Math.Abs(Dec(d, "mlMoney"));
            case "vipsz":
                return -CreditMoney(d);
            case "szorder":
                return type == "SR" && Str(d, "vipId") != null ? -CreditMoney(d) : 0;
            case "supply":
                return type == "JH" ? CreditMoney(d) : type == "JT" ? -CreditMoney(d) : 0;
            case "supplierpay":
                // a settlement's discount (mlMoney) clears debt as the money paid does
                return type == "GSTK" ? PaidMoney(d) : -(PaidMoney(d) + Math.Abs(Dec(d, "mlMoney")));
            case "supplybalance":
                return type == "DXHS" ? Dec(d, "hsMoney") : 0;
        }
        return 0;
    }

    JsonObject Party(Kind k, JsonObject d, long tenantId) =>
        k.Party == "vip" ? Find("vip", tenantId, Str(d, "vipId"))
        : k.Party == "supplier" ? Find("supplier", tenantId, Str(d, "supplierId")) : null;

    void Move(Kind k, JsonObject d, long tenantId, decimal delta)
    {
        var party = Party(k, d, tenantId);
        if (party == null || delta == 0) return;
        party["accountBalance"] = Math.Round(Dec(party, "accountBalance") + delta, 2);
        Touch(party);
    }

    void Apply(Kind k, JsonObject d, long tenantId)
    {
        var e = Effect(k, d);
        _effects[Str(d, "id")] = e;
        Move(k, d, tenantId, e);
        if (k.Coll == "sale") MoveStock(d, tenantId, -1);
    }

    void Reverse(Kind k, JsonObject d, long tenantId)
    {
        if (!_effects.Remove(Str(d, "id"), out var e)) return;
        Move(k, d, tenantId, -e);
        if (k.Coll == "sale") MoveStock(d, tenantId, 1);
    }

    /// <summary>A sale takes its lines' count and weight off the products' stock (a return, XT, puts them back);
    /// sign -1 applies the sale, 1 undoes it.</summary>
    void MoveStock(JsonObject d, long tenantId, int sign)
    {
        if (Str(d, "documentType") is "XT") sign = -sign;
        foreach (var line in d["productList"]?.AsArray() ?? new JsonArray())
        {
            var p = Find("product", tenantId, Str(line, "productId"));
            if (p == null) continue;
            p["inventoryCount"] = Dec(p, "inventoryCount") + sign * Dec(line, "productCount");
            p["inventoryWeight"] = Dec(p, "inventoryWeight") + sign * (Dec(line, "productWeight") + Dec(line, "peelWeight"));
            Touch(p);
        }
    }

    public JsonObject Others(Kind k, JsonObject d, long tenantId)
    {
        var o = new JsonObject { ["state"] = State(d) };
        var party = Party(k, d, tenantId);
        if (party != null) o["accountBalance"] = Dec(party, "accountBalance");
        return o;
    }

    // ---- supply batches and their products ----

    void SetBatchState(long tenantId, string batchId, int state)
    {
        var batch = Find("supplybatch", tenantId, batchId);
        if (batch != null) { batch["state"] = state; Touch(batch); }
        foreach (var p in Of("product", tenantId).Where(p => Str(p, "supplyBatchId") == batchId))
        {
            p["supplyBatchState"] = state;
            Touch(p);
        }
    }

    /// <summary>A supplier payment gets its code and the supplier's code, name, phone and role.</summary>
    void FillSupplierPay(JsonObject pay, long tenantId)
    {
        var supplier = Find("supplier", tenantId, Str(pay, "supplierId"));
        pay["payCode"] ??= Code(pay);
        pay["supplierCode"] = Str(supplier, "supplierCode");
        pay["supplierName"] = Str(supplier, "supplierName");
        pay["supplierMobilePhone"] = Str(supplier, "mobilePhone");
        pay["supplierRole"] = supplier?["supplierRole"]?.DeepClone();
    }

    /// <summary>A supply's lines become the batch's products (new lines added, changed ones updated, dropped ones
    /// marked 9), and the supply's productList is answered with those products.</summary>
    void BuildProducts(JsonObject supply, long tenantId)
    {
        var batchId = Str(supply, "supplyBatchId") ?? Str(supply, "id");
        supply["supplyBatchId"] = batchId;
        var batch = Find("supplybatch", tenantId, batchId);
        var supplier = Find("supplier", tenantId, Str(supply, "supplierId"));
        if (batch == null)
        {
            batch = new JsonObject
            {
                ["id"] = batchId, ["tenantId"] = tenantId, ["batchCode"] = "P" + batchId, ["supplyCode"] = Str(supply, "supplyCode"),
                ["supplierId"] = Str(supply, "supplierId"), ["supplierName"] = Str(supplier, "supplierName"),
                ["supplierRole"] = supplier?["supplierRole"]?.DeepClone(), ["carMode"] = supply["carMode"]?.DeepClone(), ["state"] = 1,
            };
            Rows["supplybatch"].Add(batch);
        }
        if (supply["carNo"] != null) batch["carNo"] = Str(supply, "carNo");
        Touch(batch);
        supply["supplyCode"] ??= Code(supply);
        supply["supplyBatchCode"] = Str(batch, "batchCode");
        supply["supplyBatchState"] = State(batch);
        supply["supplierCode"] = Str(supplier, "supplierCode");
        supply["supplierName"] = Str(supplier, "supplierName");
        supply["supplierMobilePhone"] = Str(supplier, "mobilePhone");
        supply["supplierRole"] = supplier?["supplierRole"]?.DeepClone();
        var lines = supply["productList"]?.AsArray();
        if (lines == null) return;
        // the lines as the document shows them (itemList), with their money and totals
        var items = new JsonArray();
        foreach (var line in lines)
        {
            var tpl = Find("producttemplate", tenantId, Str(line, "productTemplateId"));
            var qty = Str(line, "supplyMode") == "1" ? Dec(line, "supplyWeight") : Dec(line, "supplyCount");
            var item = line.DeepClone().AsObject();
            item["productCode"] = Str(tpl, "productCode");
            item["productName"] = Str(tpl, "productName");
            item["productPackageName"] = Str(Find("productpackage", tenantId, Str(tpl, "productPackageId")), "productPackageName");
            item["supplyMoney"] = Math.Round(qty * Dec(line, "supplyPrice"), 2);
            item["saleOrderCount"] = 0;
            items.Add(item);
        }
        supply["itemList"] = items;
        supply["supplyCount"] = lines.Sum(l => Dec(l, "supplyCount"));
        supply["supplyWeight"] = lines.Sum(l => Dec(l, "supplyWeight"));
        var old = Of("product", tenantId).Where(p => Str(p, "supplyBatchId") == batchId).ToList();
        var answer = new JsonArray();
        foreach (var line in lines)
        {
            var tplId = Str(line, "productTemplateId");
            var tpl = Find("producttemplate", tenantId, tplId);
            var p = old.FirstOrDefault(o => Str(o, "productTemplateId") == tplId);
            if (p == null)
            {
                p = new JsonObject
                {
                    ["id"] = NextId(), ["tenantId"] = tenantId, ["productTemplateId"] = tplId, ["supplyBatchId"] = batchId,
                    ["supplyBatchCode"] = Str(batch, "batchCode"), ["supplierId"] = Str(supply, "supplierId"),
                    ["supplierName"] = Str(supplier, "supplierName"), ["supplierRole"] = supplier?["supplierRole"]?.DeepClone(),
                    ["productTypeId"] = Str(tpl, "productTypeId"), ["productCode"] = Str(tpl, "productCode"),
                    ["productName"] = Str(tpl, "productName"), ["pinyin"] = Str(tpl, "pinyin"),
                    ["productPackageId"] = Str(tpl, "productPackageId"), ["packageWeight"] = Dec(tpl, "packageWeight"),
                    ["saleMode"] = 0, ["packagePrice"] = 0, ["weightPrice"] = 0, ["enableFlag"] = 1,
                };
                Rows["product"].Add(p);
            }
            else old.Remove(p);
            p["supplyBatchState"] = State(batch);
            p["supplyMode"] = line["supplyMode"]?.DeepClone();
            p["supplyPrice"] = line["supplyPrice"]?.DeepClone();
            p["supplyCount"] = Dec(line, "supplyCount");
            p["supplyWeight"] = Dec(line, "supplyWeight");
            p["inventoryCount"] = Dec(line, "supplyCount");
            p["inventoryWeight"] = Dec(line, "supplyWeight");
            p["costPrice"] = Dec(line, "supplyPrice");
            Touch(p);
            answer.Add(p.DeepClone());
        }
        foreach (var gone in old) { gone["supplyBatchState"] = 9; Touch(gone); answer.Add(gone.DeepClone()); }
        supply["productList"] = answer;
    }

    // ---- consignment settlement (DXHS), income/expense (ZC/SR) and stock-taking (PD) ----

    static string Code(JsonObject doc) => Str(doc, "documentType") + DateTime.Now.ToString("yyyyMMdd") + Str(doc, "id");

    /// <summary>A batch's products (dropped ones, state 9, left out), each with what it sold over the sales in the
    /// normal state: count, weight, money, real money and the number of sales (a return, XT, counts back).</summary>
    public JsonArray BatchProducts(long tenantId, string batchId)
    {
        var sales = Of("sale", tenantId).Where(d => State(d) == 1).ToList();
        var answer = new JsonArray();
        foreach (var p in Of("product", tenantId).Where(p => Str(p, "supplyBatchId") == batchId && Str(p, "supplyBatchState") != "9"))
        {
            decimal count = 0, weight = 0, money = 0, real = 0;
            var orders = 0;
            foreach (var sale in sales)
            {
                var sign = Str(sale, "documentType") is "XT" ? -1 : 1;
                var lines = (sale["productList"]?.AsArray() ?? new JsonArray()).Where(l => Str(l, "productId") == Str(p, "id")).ToList();
                if (lines.Count == 0) continue;
                orders += sign;
                foreach (var l in lines)
                {
                    count += sign * Dec(l, "productCount");
                    weight += sign * Dec(l, "productWeight");
                    money += sign * Dec(l, "saleMoney");
                    real += sign * (l["realMoney"] != null ? Dec(l, "realMoney") : Dec(l, "saleMoney"));
                }
            }
            var row = p.DeepClone().AsObject();
            row["saleCount"] = count;
            row["saleWeight"] = weight;
            row["saleMoney"] = money;
            row["saleRealMoney"] = real;
            row["saleOrderCount"] = orders;
            answer.Add(row);
        }
        return answer;
    }

    /// <summary>A settlement gets its code, supplier and car, the batch's product lines with what they sold (fee per
    /// unit sold, by weight for supply mode 1, else by count), the named charges and the totals.</summary>
    void FillBalance(JsonObject doc, long tenantId)
    {
        var batch = Find("supplybatch", tenantId, Str(doc, "supplyBatchId"));
        var supplier = Find("supplier", tenantId, Str(doc, "supplierId"));
        doc["balanceCode"] ??= Code(doc);
        doc["supplierName"] ??= Str(supplier, "supplierName");
        doc["supplierCode"] ??= Str(supplier, "supplierCode");
        doc["carNo"] ??= Str(batch, "carNo");
        doc["carMode"] ??= batch?["carMode"]?.DeepClone();
        var fees = new Dictionary<string, decimal>();
        foreach (var l in doc["productList"]?.AsArray() ?? new JsonArray()) fees[Str(l, "productId") ?? ""] = Dec(l, "unitDxFee");
        var lines = BatchProducts(tenantId, Str(doc, "supplyBatchId"));
        decimal sale = 0, dx = 0;
        foreach (var l in lines)
        {
            var fee = fees.GetValueOrDefault(Str(l, "id") ?? "");
            var sold = Str(l, "supplyMode") == "1" ? Dec(l, "saleWeight") : Dec(l, "saleCount");
            l["unitDxFee"] = fee;
            l["dxMoney"] = Math.Round(fee * sold, 2);
            dx += Math.Round(fee * sold, 2);
            sale += Dec(l, "saleRealMoney");
        }
        doc["productList"] = lines;
        doc["saleRealMoney"] = sale;
        if (Str(doc, "hsType") == "2") doc["dxMoney"] = dx;
        decimal sz = 0;
        foreach (var l in doc["szList"]?.AsArray() ?? new JsonArray())
        {
            l["szTypeName"] ??= Str(Find("sztype", tenantId, Str(l, "szTypeId")), "szTypeName");
            sz += Dec(l, "payMoney");
        }
        doc["szMoney"] = sz;
    }

    void FillSz(JsonObject doc, long tenantId)
    {
        doc["szCode"] ??= Code(doc);
        doc["szTypeName"] ??= Str(Find("sztype", tenantId, Str(doc, "szTypeId")), "szTypeName");
    }

    /// <summary>A stock-taking sets each counted product's stock (pieces for supply mode 2, weight for 1) to the count;
    /// each line keeps before/after, the change and its money at the product's cost price, and the document the sum.</summary>
    void TakeStock(JsonObject doc, long tenantId)
    {
        doc["inventoryCode"] ??= Code(doc);
        decimal total = 0;
        var px = 0;
        foreach (var line in doc["productList"]?.AsArray() ?? new JsonArray())
        {
            var p = Find("product", tenantId, Str(line, "productId"));
            var after = Dec(line, "inventoryAfter");
            var changed = after - Dec(line, "inventoryBefore");
            var money = Math.Round(changed * Dec(p, "costPrice"), 2);
            line["id"] = NextId();
            line["px"] = ++px;
            line["inventoryId"] = Str(doc, "id");
            line["changedCount"] = changed;
            line["inventoryMoney"] = money;
            line["productName"] = Str(p, "productName");
            line["productCode"] = Str(p, "productCode");
            line["supplyMode"] = p?["supplyMode"]?.DeepClone();
            line["supplyBatchCode"] = Str(p, "supplyBatchCode");
            total += money;
            if (p == null) continue;
            doc["supplierId"] ??= Str(p, "supplierId");
            if (Str(p, "supplyMode") == "2") p["inventoryCount"] = after;
            else if (Str(p, "supplyMode") == "1") p["inventoryWeight"] = after;
            Touch(p);
        }
        doc["inventoryMoney"] = total;
        doc["supplierName"] ??= Str(Find("supplier", tenantId, Str(doc, "supplierId")), "supplierName");
    }

    // ---- documents ----

    void Stamp(JsonObject doc, Session s)
    {
        var now = DateTime.Now;
        doc["id"] ??= NextId();
        doc["tenantId"] = s.TenantId;
        doc["state"] = 1;
        doc["createdTime"] ??= Fmt(now);
        doc["createdTimestamp"] ??= new DateTimeOffset(DateTime.Parse(Str(doc, "createdTime"))).ToUnixTimeMilliseconds();
        doc["recordedTime"] = Fmt(now);
        doc["createdUser"] = s.EmployeeId;
        doc["employeeCode"] ??= Str(Find("employee", s.TenantId, s.EmployeeId), "employeeCode");
        doc["employeeName"] ??= s.EmployeeName;
    }

    /// <summary>Stores a new document. Returns the result code, message, stored row and others.</summary>
    public (string, string, JsonObject, JsonObject) Create(Kind k, JsonObject doc, Session s)
    {
        doc["documentType"] ??= k.DefaultType;
        if (k.Coll == "supplybalance")
        {
            var batch = Find("supplybatch", s.TenantId, Str(doc, "supplyBatchId"));
            if (batch == null) return ("data.000002", "批次不存在！", null, null);
            if (State(batch) != 1)
                return ("sync_batch.000001", "该批次已核算或已作废！", null, new JsonObject { ["state"] = State(batch) });
            doc["supplierId"] ??= Str(batch, "supplierId");
            doc["supplyBatchCode"] ??= Str(batch, "batchCode");
        }
        if (Find(k.Coll, s.TenantId, Str(doc, "id")) != null) return ("data.000001", "数据已存在！", null, null);
        if (k.Coll == "sale" && Str(doc, "pendingSaleId") is string pendingId)
        {
            // checking out a held order settles it (state 2), so it leaves the pending list
            var pending = Find("pendingsale", s.TenantId, pendingId);
            if (pending == null) return ("data.000002", "挂单不存在！", null, null);
            if (State(pending) != 1)
                return ("sync.000001", "挂单已结账或已作废！", null, new JsonObject { ["state"] = State(pending) });
            pending["state"] = 2;
            Touch(pending);
        }
        var settled = k.Coll == "vippay" ? SettledDocs(doc, s.TenantId) : new List<JsonObject>();
        if (settled.Any(d => d == null)) return ("data.000002", "结算的单据不存在！", null, null);
        var notOpen = settled.FirstOrDefault(d => State(d) != 1);
        if (notOpen != null)
            return ("sync.000001", State(notOpen) == 0 ? "单据已作废！" : "单据已结算！", null, new JsonObject { ["state"] = State(notOpen) });
        if (k.Coll is "sale" or "pendingsale" && Str(doc, "vipId") == null)
        {
            // a walk-in sale or held order is booked to the shop's default customer (code 0000)
            var walkIn = Of("vip", s.TenantId).FirstOrDefault(v => Str(v, "vipCode") == "0000");
            doc["vipId"] = Str(walkIn, "id");
            doc["vipName"] ??= Str(walkIn, "vipName");
            doc["vipCode"] ??= Str(walkIn, "vipCode");
        }
        Stamp(doc, s);
        if (k.Coll == "vippay") doc["payCode"] ??= Code(doc);
        if (k.Coll == "basket") doc["basketCode"] ??= Code(doc);
        if (k.Coll == "vipsz") doc["szCode"] ??= Code(doc);
        SetSettled(settled, 9);
        if (k.Coll is "sale" or "pendingsale") doc["saleCode"] ??= Code(doc);
        if (k.Coll == "supply") BuildProducts(doc, s.TenantId);
        if (k.Coll == "supplierpay") FillSupplierPay(doc, s.TenantId);
        if (k.Coll == "supplybalance" && Str(doc, "documentType") == "DXHS") SetBatchState(s.TenantId, Str(doc, "supplyBatchId"), 3);
        if (k.Coll == "supplybalance") FillBalance(doc, s.TenantId);
        if (k.Coll == "szorder") FillSz(doc, s.TenantId);
        if (k.Coll == "inventory") TakeStock(doc, s.TenantId);
        Rows[k.Coll].Add(doc);
        Apply(k, doc, s.TenantId);
        if (k.Coll == "sale") BookLinked(doc, s);
        return ("1", "", doc, Others(k, doc, s.TenantId));
    }

    /// <summary>Changes a document still in the normal state: its old balance move is undone and the new one made.</summary>
    public (string, string, JsonObject, JsonObject) Modify(Kind k, JsonObject body, Session s)
    {
        var doc = Find(k.Coll, s.TenantId, Str(body, "id"));
        if (doc == null) return ("data.000002", "单据不存在！", null, null);
        if (State(doc) != 1) return ("sync.000001", "单据状态已变更！", null, new JsonObject { ["state"] = State(doc) });
        Reverse(k, doc, s.TenantId);
        // a supply keeps the car mode it was booked with: the change form sends carMode 0 (the client's int default)
        foreach (var (key, value) in body.ToList())
            if (value != null && key != "id" && !(k.Coll == "supply" && key == "carMode")) doc[key] = value.DeepClone();
        doc["modifiedTime"] = Fmt(DateTime.Now);
        doc["modifiedUser"] = s.EmployeeId;
        doc["modifiedEmployeeName"] = s.EmployeeName;
        if (k.Coll == "supply") BuildProducts(doc, s.TenantId);
        Apply(k, doc, s.TenantId);
        if (k.Coll == "sale") BookLinked(doc, s);
        return ("1", "", doc, Others(k, doc, s.TenantId));
    }

    /// <summary>Voids one document ({id}) or several ({userPayList:[{id}]}): state 0, its void type, the rejected time,
    /// user and reason set, and the balance move undone; a sale's basket and expense documents still in the normal state
    /// go with it. A document not in the normal state answers sync.000001 + its state.</summary>
    public (string, string, JsonObject, JsonObject) Void(Kind k, JsonObject body, Session s)
    {
        var ids = body["userPayList"] is JsonArray many ? many.Select(p => Str(p, "id")).ToList() : new List<string> { Str(body, "id") };
        var docs = ids.Select(id => Find(k.Coll, s.TenantId, id)).ToList();
        if (docs.Count == 0 || docs.Any(d => d == null)) return ("data.000002", "单据不存在！", null, null);
        var notNormal = docs.FirstOrDefault(d => State(d) != 1);
        if (notNormal != null)
            return ("sync.000001", State(notNormal) == 0 ? "单据已作废！" : "单据状态已变更！", null,
                new JsonObject { ["state"] = State(notNormal) });
        foreach (var doc in docs)
        {
            VoidOne(k, doc, Str(body, "description"), s);
            if (k.Coll == "sale")
                foreach (var (lk, linked) in Linked(doc, s.TenantId).Where(l => State(l.Doc) == 1).ToList())
                    VoidOne(lk, linked, Str(body, "description"), s);
        }
        var last = docs[^1];
        return ("1", "", last, Others(k, last, s.TenantId));
    }

    void VoidOne(Kind k, JsonObject doc, string description, Session s)
    {
        doc["state"] = 0;
        doc["rejectedTime"] = Fmt(DateTime.Now);
        doc["rejectedUser"] = s.EmployeeId;
        doc["rejectedEmployeeName"] = s.EmployeeName;
        doc["rejectedDescription"] = description;
        Reverse(k, doc, s.TenantId);
        doc["documentType"] = VoidType(Str(doc, "documentType"));
        if (k.Coll == "vippay") SetSettled(SettledDocs(doc, s.TenantId).Where(d => d != null).ToList(), 1);
        if (k.Coll == "supplybalance") SetBatchState(s.TenantId, Str(doc, "supplyBatchId"), 1);
        if (k.Coll == "supply") SetBatchState(s.TenantId, Str(doc, "supplyBatchId"), 0);
    }

    // ---- a sale's basket deposit and expense documents ----

    /// <summary>The basket and expense documents booked from a sale (their saleId), with their kinds.</summary>
    IEnumerable<(Kind, JsonObject Doc)> Linked(JsonObject sale, long tenantId) =>
        new[] { Kinds["baskets"], Kinds["vip/szs"] }
            .SelectMany(k => Of(k.Coll, tenantId).Where(d => Str(d, "saleId") == Str(sale, "id")).Select(d => (k, d)));

    /// <summary>
    /// A sale's baskets and expenses stand also as the customer's documents, linked by saleId: the baskets its goods
    /// lines lend out (count above 0) as a deposit XSSY, those that come back (below 0: the goods lines of a return
    /// and the cashier's returned baskets, basketItemList) as XTTY, and its expense lines (vipSzItemList) as HYZC.
    /// A changed sale changes them (a kind left without lines is voided, one that gets lines is booked).
    /// </summary>
    void BookLinked(JsonObject sale, Session s)
    {
        var baskets = (sale["productList"]?.AsArray() ?? new JsonArray())
            .Select(l => new JsonObject
            {
                ["productId"] = Str(l, "productId"), ["basketCount"] = l["basketCount"]?.DeepClone(),
                ["basketPrice"] = l["basketPrice"]?.DeepClone(), ["basketMoney"] = l["basketMoney"]?.DeepClone(),
            })
            .Concat((sale["basketItemList"]?.AsArray() ?? new JsonArray()).Select(b => b.DeepClone().AsObject()))
            .Where(b => Dec(b, "basketCount") != 0).ToList();
        var szs = (sale["vipSzItemList"]?.AsArray() ?? new JsonArray()).Where(z => Dec(z, "szMoney") != 0)
            .Select(z => z.DeepClone().AsObject()).ToList();
        foreach (var z in szs) z["szTypeName"] ??= Str(Find("sztype", s.TenantId, Str(z, "szTypeId")), "szTypeName");
        BookLinked(sale, Kinds["baskets"], "XSSY", "basketItemList", baskets.Where(b => Dec(b, "basketCount") > 0).ToList(), s);
        BookLinked(sale, Kinds["baskets"], "XTTY", "basketItemList", baskets.Where(b => Dec(b, "basketCount") < 0).ToList(), s);
        BookLinked(sale, Kinds["vip/szs"], "HYZC", "vipSzItemList", szs, s);
    }

    void BookLinked(JsonObject sale, Kind k, string type, string listName, List<JsonObject> lines, Session s)
    {
        var doc = Of(k.Coll, s.TenantId).FirstOrDefault(d => Str(d, "saleId") == Str(sale, "id") && Str(d, "documentType") == type && State(d) == 1);
        if (lines.Count == 0)
        {
            if (doc != null) VoidOne(k, doc, null, s);
            return;
        }
        var isNew = doc == null;
        doc ??= new JsonObject { ["saleId"] = Str(sale, "id"), ["documentType"] = type, ["createdTime"] = Str(sale, "createdTime") };
        var vip = Find("vip", s.TenantId, Str(sale, "vipId"));
        doc["vipId"] = Str(sale, "vipId");
        doc["vipCode"] = Str(vip, "vipCode") ?? Str(sale, "vipCode");
        doc["vipName"] = Str(vip, "vipName") ?? Str(sale, "vipName");
        doc["vipMobilePhone"] = Str(vip, "mobilePhone") ?? Str(sale, "vipMobilePhone");
        doc["employeeCode"] = Str(sale, "employeeCode");
        doc["employeeName"] = Str(sale, "employeeName");
        doc["payModes"] = Str(sale, "payModes")
            ?? string.Join(",", (sale["payList"]?.AsArray() ?? new JsonArray()).Select(p => Str(p, "payMode")));
        doc[listName] = new JsonArray(lines.ToArray<JsonNode>());
        if (type == "XSSY")
        {
            doc["basketCount"] = lines.Sum(b => Dec(b, "basketCount"));
            doc["basketMoney"] = lines.Sum(b => Dec(b, "basketMoney"));
        }
        else if (type == "XTTY")
        {
            doc["basketInCount"] = lines.Sum(b => Dec(b, "basketCount"));
            doc["basketInMoney"] = lines.Sum(b => Dec(b, "basketMoney"));
        }
        else
        {
            doc["szTypeName"] = string.Join(",", lines.Select(z => Str(z, "szTypeName")));
            doc["szMoney"] = lines.Sum(z => Dec(z, "szMoney"));
        }
        if (isNew)
        {
            Create(k, doc, s);
            doc["recordedTime"] = Str(sale, "recordedTime");
            return;
        }
        doc["modifiedTime"] = Fmt(DateTime.Now);
        doc["modifiedUser"] = s.EmployeeId;
        doc["modifiedEmployeeName"] = s.EmployeeName;
    }

    /// <summary>A voided document takes its void type (XS to XSFJ; a basket deposit XSSY/SY to SYFJ, a basket return
    /// XTTY/TY to TYFJ), as the client relabels it after a void.</summary>
    static string VoidType(string type) => type switch
    {
        null => null,
        "XSSY" or "SY" => "SYFJ",
        "XTTY" or "TY" => "TYFJ",
        _ when type.EndsWith("FJ") => type,
        _ => type + "FJ",
    };

    /// <summary>The customer's documents (sales, deposits, expenses) a payment settles: its vipQkList; null for an
    /// unknown id.</summary>
    public List<JsonObject> SettledDocs(JsonObject pay, long tenantId) =>
        (pay["vipQkList"]?.AsArray() ?? new JsonArray())
        .Select(q => new[] { "sale", "basket", "vipsz" }.Select(c => Find(c, tenantId, Str(q, "id"))).FirstOrDefault(d => d != null))
        .ToList();

    /// <summary>A settled document is in state 9 (so it can no longer be changed or settled again); voiding the
    /// payment opens it again (1).</summary>
    void SetSettled(List<JsonObject> docs, int state)
    {
        foreach (var d in docs) { d["state"] = state; Touch(d); }
    }

    static readonly HashSet<string> NotFilters = new(StringComparer.OrdinalIgnoreCase)
        { "pageIndex", "pageSize", "sortType", "sortField", "st", "et", "pt", "kw", "qkId", "withDefault" };

    /// <summary>The fields kw searches: names, codes, phones, pinyin and tag (not ids, numbers or times).</summary>
    static bool KwField(string key) =>
        key.EndsWith("Name") || key.EndsWith("Code") || key.EndsWith("Phone") || key is "pinyin" or "telephone" or "tag";

    /// <summary>Rows of a kind filtered by the query (any field named in it, st/et and pt on createdTimestamp, kw,
    /// qkId, withDefault), sorted and paged (pageIndex from 1). Returns the page and the count before paging.</summary>
    public (List<JsonObject>, int) List(string coll, long tenantId, IQueryCollection q)
    {
        var rows = Of(coll, tenantId);
        foreach (var (key, value) in q)
            if (!NotFilters.Contains(key))
                rows = rows.Where(r => r.FirstOrDefault(p => p.Key.Equals(key, StringComparison.OrdinalIgnoreCase)).Value is not JsonValue v
                                       || v.ToString() == value.ToString());
        long L(JsonObject r) => long.TryParse(Str(r, "createdTimestamp"), out var t) ? t : 0;
        if (long.TryParse(q["st"], out var st)) rows = rows.Where(r => L(r) >= st);
        if (long.TryParse(q["et"], out var et)) rows = rows.Where(r => L(r) <= et);
        var desc = q["sortType"] != "asc";
        if (long.TryParse(q["pt"], out var pt)) rows = rows.Where(r => desc ? L(r) < pt : L(r) > pt);
        if (q["withDefault"] == "0") rows = rows.Where(r => Str(r, "vipCode") != "0000");
        string kw = q["kw"];
        if (!string.IsNullOrEmpty(kw))
            rows = rows.Where(r => r.Any(p =>
                p.Value is JsonValue v && KwField(p.Key) && v.ToString().Contains(kw, StringComparison.OrdinalIgnoreCase)));
        string qk = q["qkId"];
        if (!string.IsNullOrEmpty(qk))
            rows = rows.Where(r => new[] { "vipQkList", "supplierQkList", "qkList" }
                .Any(f => r[f] is JsonArray a && a.Any(x => Str(x, "id") == qk)));
        string field = q["sortField"];
        if (string.IsNullOrEmpty(field)) field = "createdTimestamp";
        Func<JsonObject, decimal> key1 = r => decimal.TryParse(Str(r, field), out var d) ? d : 0;
        var all = (desc ? rows.OrderByDescending(key1) : rows.OrderBy(key1)).ToList();
        var index = int.TryParse(q["pageIndex"], out var i) && i > 0 ? i : 1;
        var size = int.TryParse(q["pageSize"], out var z) && z > 0 ? z : 20;
        return (all.Skip((index - 1) * size).Take(size).ToList(), all.Count);
    }
}
