// STAND-IN for the vendor's server, which can't be had. A small working replacement, not the real thing: an ASP.NET
// Core minimal API listening on 127.0.0.1 only (port 5000, or --port N), serving every path ValriRa calls under
// <url>/api with the client's envelope {code, message, data, sysTime, others, total}, on the in-memory store of
// Store.cs seeded from seed.json beside it. Login checks the stored MD5 password and gives a token in the `token`
// header; tenant calls without a known token answer code login.000000. Documents sent are stored, listed (filters,
// paging, the Lcyg-* headers), changed and voided, moving customer/supplier balances; a sale books its basket deposit
// and expense documents (XSSY/XTTY, HYZC, by saleId), which change and void with it. Start: dotnet run --project stubs/server
using System.Net;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using static Store;

var builder = WebApplication.CreateBuilder(args);
var port = builder.Configuration.GetValue("port", 5000);
builder.WebHost.ConfigureKestrel(o => o.Listen(IPAddress.Loopback, port));
var app = builder.Build();
var store = new Store(Path.Combine(AppContext.BaseDirectory, "seed.json"));
var json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

// Null members are left out, as the client's own requests do: Newtonsoft can't put a null into an int.
JsonNode NoNulls(JsonNode n)
{
    if (n is JsonObject o) foreach (var (k, v) in o.ToList()) { if (v == null) o.Remove(k); else NoNulls(v); }
    if (n is JsonArray a) foreach (var v in a) NoNulls(v);
    return n;
}

IResult Reply(string code, string message, JsonNode data = null, JsonObject others = null, long total = 0) =>
    Results.Text(NoNulls(new JsonObject
    {
        ["code"] = code, ["message"] = message, ["data"] = data?.DeepClone(), ["sysTime"] = Fmt(DateTime.Now),
        ["others"] = others, ["total"] = total,
    }).ToJsonString(json), "application/json; charset=utf-8");

IResult Ok(JsonNode data = null, JsonObject others = null, long total = 0) => Reply("1", "", data, others, total);

async Task<JsonNode> Body(HttpRequest r)
{
    var text = await new StreamReader(r.Body).ReadToEndAsync();
    return string.IsNullOrWhiteSpace(text) ? null : JsonNode.Parse(text);
}

Session S(HttpContext c) => (Session)c.Items["session"];
string Base(HttpRequest r) => $"{r.Scheme}://{r.Host}";

// Tenant calls need a token from a login; the two logins and logout don't.
var open = new HashSet<string> { "/api/tenant/client/login", "/api/tenant/client/employee/login", "/api/tenant/logout" };
app.Use(async (c, next) =>
{
    var path = c.Request.Path.Value ?? "";
    if ((path.StartsWith("/api/tenant/") && !open.Contains(path)) || path.StartsWith("/api/platform/tenant/config/"))
    {
        Session s;
        lock (store.Lock) store.Sessions.TryGetValue(c.Request.Headers["token"].ToString(), out s);
        if (s == null)
        {
            await Reply("login.000000", "登录已失效，请重新登录！").ExecuteAsync(c);
            return;
        }
        c.Items["session"] = s;
    }
    await next();
});

app.MapGet("/api/sysTime", () => Ok(Fmt(DateTime.Now)));

// ---- logins ----
// Shop login {username, password(md5), device}; employee login adds {employeeCode, employeePassword(md5)}.
IResult Login(JsonNode b, HttpContext c, bool withEmployee)
{
    lock (store.Lock)
    {
        var tenant = store.TenantByName(Str(b, "username"));
        if (tenant == null || Str(tenant, "enabled") == "0") return Reply("login.000003", "账户不存在或未启用！");
        if (!string.Equals(Str(tenant, "password"), Str(b, "password"), StringComparison.OrdinalIgnoreCase))
            return Reply("login.000001", "用户名或密码错误！");
        var info = tenant["tenantinfo"].AsObject();
        var tenantId = (long)info["tenantId"];
        JsonObject emp = null;
        if (withEmployee)
        {
            emp = store.Of("employee", tenantId).FirstOrDefault(e => Str(e, "employeeCode") == Str(b, "employeeCode"));
            if (emp == null || Str(emp, "enableFlag") == "0" ||
                !string.Equals(Str(emp, "password"), Str(b, "employeePassword"), StringComparison.OrdinalIgnoreCase))
                return Reply("login.000002", "员工编号或密码错误！");
        }
        var token = Guid.NewGuid().ToString("N");
        store.Sessions[token] = new Session
            { TenantId = tenantId, EmployeeId = Str(emp, "id"), EmployeeName = Str(emp, "employeeName") };
        c.Response.Headers["token"] = token;
        var data = new JsonObject
        {
            ["loginTime"] = Fmt(DateTime.Now), ["tenantId"] = tenantId, ["tenantName"] = Str(info, "tenantName"),
            ["openId"] = Str(info, "openId"), ["employeeId"] = Str(emp, "id"), ["employeeCode"] = Str(emp, "employeeCode"),
            ["employeeName"] = Str(emp, "employeeName"), ["permission"] = Str(emp, "permission"),
        };
        return Ok(data);
    }
}
app.MapPost("/api/tenant/client/login", async Task<IResult> (HttpContext c) => Login(await Body(c.Request), c, false));
app.MapPost("/api/tenant/client/employee/login", async Task<IResult> (HttpContext c) => Login(await Body(c.Request), c, true));
app.MapPost("/api/tenant/logout", (HttpContext c) =>
{
    lock (store.Lock) store.Sessions.Remove(c.Request.Headers["token"].ToString());
    return Ok();
});

// ---- sync: what changed since lstmp (ms); everything on the first sync (lstmp of 1970) ----
app.MapGet("/api/tenant/sync-data", (HttpContext c, long? lstmp) =>
{
    var s = S(c);
    var since = lstmp ?? 0;
    lock (store.Lock)
    {
        var data = new JsonObject();
        var tenant = store.Tenant(s.TenantId);
        if (store.SystemParamStamp >= since)
        {
            var sp = new JsonObject();
            foreach (var (k, v) in store.SystemParam)
            {
                var text = v?.ToString() ?? "";
                sp[k] = text.StartsWith("/") ? Base(c.Request) + text : text; // paths on this server get its address
            }
            data["systemparam"] = sp;
        }
        if (store.Stamp(tenant) >= since)
        {
            data["tenantconfig"] = tenant["tenantconfig"].DeepClone();
            data["tenantinfo"] = tenant["tenantinfo"].DeepClone();
        }
        if (Str(tenant, "clear") == "1") data["Clear"] = "1";
        foreach (var coll in SyncColls)
        {
            var rows = store.Of(coll, s.TenantId).Where(r => store.Stamp(r) >= since).Select(r => (JsonNode)r.DeepClone()).ToArray();
            if (rows.Length > 0) data[coll] = new JsonArray(rows);
        }
        return Ok(data);
    }
});

app.MapGet("/api/platform/tenant/config/{key}", (HttpContext c, string key) =>
{
    lock (store.Lock)
    {
        var v = Str(store.Tenant(S(c).TenantId)["tenantconfig"], key);
        return v == null ? Reply("data.000002", "没有该配置！") : Ok(v);
    }
});

// ---- documents: one set of routes per kind ----
JsonArray Page(List<JsonObject> rows, bool withItems) => new(rows.Select(r =>
{
    var copy = r.DeepClone().AsObject();
    if (!withItems) copy.Remove("productList");
    return (JsonNode)copy;
}).ToArray());

bool Flag(HttpRequest r, params string[] names) => names.Any(n => r.Headers[n].ToString() == "1");

IResult Listing(HttpContext c, string coll, bool items)
{
    lock (store.Lock)
    {
        var (rows, count) = store.List(coll, S(c).TenantId, c.Request.Query);
        var withItems = items || c.Request.Headers["Lcyg-Request-Items"].ToString().Contains("product");
        return Ok(Page(rows, withItems), null, Flag(c.Request, "Lcyg-Query-Count", "Bellanix-Query-Count") ? count : 0);
    }
}

IResult One(HttpContext c, string coll, string id)
{
    lock (store.Lock)
    {
        var row = store.Find(coll, S(c).TenantId, id);
        return row == null ? Reply("data.000002", "数据不存在！") : Ok(row);
    }
}

foreach (var (path, kind) in Kinds)
{
    var route = "/api/tenant/" + path;
    app.MapGet(route, (HttpContext c) => Listing(c, kind.Coll, false));
    app.MapGet(route + "/{id}", (HttpContext c, string id) => One(c, kind.Coll, id));
    app.MapGet(route + "/{id}/u", (HttpContext c, string id) => One(c, kind.Coll, id));
    app.MapPost(route, async Task<IResult> (HttpContext c) =>
    {
        var body = await Body(c.Request);
        lock (store.Lock)
        {
            if (body is JsonArray many) // shifts come as a list; the answer is their ids
            {
                var ids = new JsonArray();
                foreach (var one in many)
                {
                    var doc = one.DeepClone().AsObject();
                    doc["id"] = store.NextId();
                    store.Create(kind, doc, S(c));
                    ids.Add(long.Parse(Str(doc, "id")));
                }
                return Ok(ids);
            }
            var (code, msg, row, others) = store.Create(kind, body as JsonObject ?? new JsonObject(), S(c));
            return Reply(code, msg, row, others);
        }
    });
    app.MapPut(route, async Task<IResult> (HttpContext c) =>
    {
        var body = await Body(c.Request) as JsonObject ?? new JsonObject();
        lock (store.Lock)
        {
            var (code, msg, row, others) = store.Modify(kind, body, S(c));
            return Reply(code, msg, row, others);
        }
    });
    app.MapDelete(route, async Task<IResult> (HttpContext c) =>
    {
        var body = await Body(c.Request) as JsonObject ?? new JsonObject();
        lock (store.Lock)
        {
            var (code, msg, row, others) = store.Void(kind, body, S(c));
            return Reply(code, msg, row, others);
        }
    });
}

// Edit check: a document may be changed only while it is neither voided nor already in state {state}.
app.MapGet("/api/tenant/docs/{documentType}/{id}/check/{state:int}", (HttpContext c, string documentType, string id, int state) =>
{
    lock (store.Lock)
    {
        var doc = Kinds.Values.Select(k => store.Find(k.Coll, S(c).TenantId, id)).FirstOrDefault(d => d != null);
        if (doc == null) return Reply("data.000002", "单据不存在！");
        var now = State(doc);
        if (now == 0) return Reply("sync.000001", "单据已作废！", null, new JsonObject { ["state"] = now });
        if (now == state) return Reply("sync.000001", "单据已结账或已修改，不能再修改！", null, new JsonObject { ["state"] = now });
        return Ok(new JsonObject { ["state"] = now });
    }
});

// A consignor's batch to settle: its products with what they sold, and its charges (none are booked here, so none).
app.MapGet("/api/tenant/supply-batches/{id}", (HttpContext c, string id) =>
{
    lock (store.Lock)
    {
        var batch = store.Find("supplybatch", S(c).TenantId, id);
        if (batch == null) return Reply("data.000002", "批次不存在！");
        var row = batch.DeepClone().AsObject();
        row["productList"] = store.BatchProducts(S(c).TenantId, id);
        row["szList"] ??= new JsonArray();
        return Ok(row);
    }
});

// The sales a customer payment settled (its vipQkList).
app.MapGet("/api/tenant/vip/pays/{id}/sales", (HttpContext c, string id) =>
{
    lock (store.Lock)
    {
        var pay = store.Find("vippay", S(c).TenantId, id);
        if (pay == null) return Reply("data.000002", "单据不存在！");
        var sales = store.SettledDocs(pay, S(c).TenantId).Where(d => d != null && Str(d, "saleCode") != null).ToList();
        return Ok(Page(sales, false));
    }
});

// Customers: list (kw over names/codes/phones, withDefault=0 leaves out 临时客户), one by id, new and changed.
app.MapGet("/api/tenant/vips", (HttpContext c) => Listing(c, "vip", true));
app.MapGet("/api/tenant/vips/{id}", (HttpContext c, string id) => One(c, "vip", id));
// Customer details from the customer window: a new one gets the next code and no balance; a change sets every
// detail field from the form (a field left blank is not sent, so it is cleared). The local copies follow through sync-data.
string[] vipFields = { "vipName", "mobilePhone", "telephone", "tag", "address", "description" };
IResult SaveVip(JsonObject b, HttpContext c, bool isNew)
{
    if (string.IsNullOrWhiteSpace(Str(b, "vipName"))) return Reply("vip.000001", "客户名称不能为空！");
    var tenantId = S(c).TenantId;
    var rows = store.Of("vip", tenantId).ToList();
    if (rows.Any(v => Str(v, "vipName") == Str(b, "vipName") && Str(v, "id") != Str(b, "id")))
        return Reply("vip.000002", "客户名称已存在！");
    JsonObject row;
    if (isNew)
    {
        var next = rows.Select(v => int.TryParse(Str(v, "vipCode"), out var n) ? n : 0).DefaultIfEmpty(0).Max() + 1;
        row = new JsonObject
        {
            ["id"] = store.NextId(), ["tenantId"] = tenantId, ["vipCode"] = next.ToString("D4"), ["px"] = next,
            ["accountBalance"] = 0, ["allowCredit"] = 1, ["enableFlag"] = 1,
        };
        store.Rows["vip"].Add(row);
    }
    else
    {
        row = store.Find("vip", tenantId, Str(b, "id"));
        if (row == null) return Reply("data.000002", "客户不存在！");
    }
    foreach (var f in vipFields) row[f] = b[f]?.DeepClone();
    store.Touch(row);
    return Ok(row);
}
app.MapPost("/api/tenant/vips", async Task<IResult> (HttpContext c) =>
{
    var b = await Body(c.Request) as JsonObject ?? new JsonObject();
    lock (store.Lock) return SaveVip(b, c, true);
});
app.MapPut("/api/tenant/vips", async Task<IResult> (HttpContext c) =>
{
    var b = await Body(c.Request) as JsonObject ?? new JsonObject();
    lock (store.Lock) return SaveVip(b, c, false);
});

// Products shown again / hidden: each [{id, enableFlag,...}] is merged into the stored product.
app.MapPatch("/api/tenant/products/batch", async Task<IResult> (HttpContext c) =>
{
    var body = await Body(c.Request) as JsonArray ?? new JsonArray();
    lock (store.Lock)
    {
        var n = 0;
        foreach (var p in body)
        {
            var row = store.Find("product", S(c).TenantId, Str(p, "id"));
            if (row == null) continue;
            foreach (var (k, v) in p.AsObject()) if (v != null && k != "id") row[k] = v.DeepClone();
            store.Touch(row);
            n++;
        }
        return Ok(n);
    }
});

// Notice (phone) orders: state change and a dated, paged list.
app.MapPatch("/api/tenant/notice-orders", async Task<IResult> (HttpContext c) =>
{
    var body = await Body(c.Request) as JsonObject ?? new JsonObject();
    lock (store.Lock)
    {
        var row = store.Find("noticeorder", S(c).TenantId, Str(body, "id"));
        if (row == null) return Reply("data.000002", "单据不存在！");
        if (body["state"] != null) row["state"] = body["state"].DeepClone();
        store.Touch(row);
        return Ok(row);
    }
});
app.MapGet("/api/tenant/notice-orders/web", (HttpContext c) => Listing(c, "noticeorder", true));

// Suppliers: a change of the details the shop keeps (name, phones, address, tag, note).
app.MapPut("/api/tenant/suppliers", async Task<IResult> (HttpContext c) =>
{
    var body = await Body(c.Request) as JsonObject ?? new JsonObject();
    lock (store.Lock)
    {
        var row = store.Find("supplier", S(c).TenantId, Str(body, "id"));
        if (row == null) return Reply("data.000002", "供商不存在！");
        foreach (var key in new[] { "supplierName", "mobilePhone", "telephone", "address", "tag", "description" })
            row[key] = body[key]?.DeepClone();
        store.Touch(row);
        return Ok(row);
    }
});

// What a supplier payment settled: the documents named in its supplierQkList (supplies, or settlements), and
// for each supply named there its batch's 核算单 (DXHS).
foreach (var (path, coll) in new[] { ("supplies", "supply"), ("supply-balances", "supplybalance") })
    app.MapGet("/api/tenant/supplier/pays/{id}/" + path, (HttpContext c, string id) =>
    {
        lock (store.Lock)
        {
            var pay = store.Find("supplierpay", S(c).TenantId, id);
            if (pay == null) return Reply("data.000002", "单据不存在！");
            var ids = (pay["supplierQkList"]?.AsArray() ?? new JsonArray()).Select(q => Str(q, "id")).ToHashSet();
            var batches = store.Of("supply", S(c).TenantId).Where(d => ids.Contains(Str(d, "id")))
                .Select(d => Str(d, "supplyBatchId")).ToHashSet();
            return Ok(new JsonArray(store.Of(coll, S(c).TenantId).Where(d => ids.Contains(Str(d, "id"))
                    || Str(d, "documentType") == "DXHS" && batches.Contains(Str(d, "supplyBatchId")))
                .Select(d => (JsonNode)d.DeepClone()).ToArray()));
        }
    });

// ---- registration of a new shop ----
app.MapGet("/api/platform/tenant/exist-account", (string username) =>
{
    lock (store.Lock) return store.TenantByName(username) == null ? Ok("1") : Reply("register.000004", "用户名已存在！");
});
app.MapGet("/api/platform/tenant/exist-phone", (string mobilePhone) =>
{
    lock (store.Lock)
        return store.Tenants.Any(t => Str(t["tenantinfo"], "mobilePhone") == mobilePhone)
            ? Reply("register.000005", "手机号已存在！") : Ok("1");
});
// No SMS here: the code is written to the stand-in's console.
app.MapGet("/api/captcha/phone", (string operateType, string mobilePhone) =>
{
    if (string.IsNullOrWhiteSpace(mobilePhone)) return Reply("captcha.000001", "手机号不能为空！");
    var id = Guid.NewGuid().ToString("N");
    var code = Random.Shared.Next(100000, 1000000).ToString();
    lock (store.Lock) store.Captchas[id] = (mobilePhone, code);
    app.Logger.LogWarning("SMS to {phone} ({type}): captcha {code}", mobilePhone, operateType, code);
    return Ok(id);
});
app.MapPost("/api/platform/tenant/register", async (HttpContext c, string captchaId, string captcha) =>
{
    var b = await Body(c.Request);
    lock (store.Lock)
    {
        var username = Str(b, "username");
        var phone = Str(b, "mobilePhone");
        if (!store.Captchas.TryGetValue(captchaId ?? "", out var sent) || sent.Code != captcha || sent.Phone != phone)
            return Reply("register.000003", "验证码错误！");
        if (string.IsNullOrWhiteSpace(username) || string.IsNullOrWhiteSpace(Str(b, "password")))
            return Reply("register.000001", "用户名和密码不能为空！");
        if (store.TenantByName(username) != null) return Reply("register.000004", "用户名已存在！");
        if (store.Tenants.Any(t => Str(t["tenantinfo"], "mobilePhone") == phone)) return Reply("register.000005", "手机号已存在！");
        store.Captchas.Remove(captchaId);
        var tenantId = store.Tenants.Max(t => (long)t["tenantinfo"]["tenantId"]) + 1;
        var tenant = new JsonObject
        {
            ["password"] = Str(b, "password"), ["device"] = Str(b, "device"), ["rt"] = Str(b, "rt"), ["referrer"] = Str(b, "referrer"),
            ["tenantconfig"] = store.Tenants[0]["tenantconfig"].DeepClone(),
            ["tenantinfo"] = new JsonObject
            {
                ["tenantId"] = tenantId, ["username"] = username, ["tenantName"] = username, ["mobilePhone"] = phone,
                ["openId"] = "T" + tenantId,
            },
        };
        store.Tenants.Add(tenant);
        store.Touch(tenant);
        // A new shop gets one manager, employee 0001, whose password is the shop's.
        var emp = new JsonObject
        {
            ["id"] = store.NextId(), ["tenantId"] = tenantId, ["employeeCode"] = "0001", ["employeeName"] = "店长",
            ["password"] = Str(b, "password"), ["mobilePhone"] = phone, ["permission"] = Str(store.Rows["employee"][0], "permission"),
            ["enableFlag"] = 1,
        };
        store.Rows["employee"].Add(emp);
        store.Touch(emp);
        return Ok((int)tenantId);
    }
});
app.MapGet("/api/platform/urls", (HttpContext c) =>
    Ok(new JsonObject { ["register_referrer_url"] = Base(c.Request) + "/api/platform/users/referrers" }));
app.MapGet("/api/platform/users/referrers", () => { lock (store.Lock) return Ok(store.Referrers); });

// ---- absolute URLs handed out in systemparam ----
app.MapGet("/api/platform/announcements", () => { lock (store.Lock) return Ok(store.Announcements); });
app.MapGet("/api/platform/announcements/count", (long? lt) =>
{
    lock (store.Lock)
        return Ok(store.Announcements.Count(a =>
            lt == null || new DateTimeOffset(DateTime.Parse(Str(a, "createdTime"))).ToUnixTimeMilliseconds() > lt));
});
app.MapGet("/api/platform/client-ip", (HttpContext c) => Ok(c.Connection.RemoteIpAddress?.MapToIPv4().ToString()));
app.MapGet("/api/platform/upgrade/latest", (int? type, string appType) => { lock (store.Lock) return Ok(store.Upgrade); });

app.Run();
