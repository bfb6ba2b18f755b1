/*
 * Wraps one shared HttpClient so the rest of the app can call the backend synchronously and get a
 * Result<T> back, rather than an exception, for network and parse failures. Each verb method
 * checks connectivity, turns a relative path into a full API URL, sends, blocks until the task
 * ends, and parses the JSON body. A failed send becomes a "RequestTimeout" result and an
 * unparseable or empty body becomes a "0000" result. The token lives in the client's default
 * headers, so ResetToken, RemoveToken and Post's response-header handling change it for every
 * later request. A "login.000000" reply triggers a silent re-login from locally stored credentials
 * and one retry, and HandleErrorMessage turns result codes into dialogs or window changes.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Windows;
using ValriRa.app;
using ValriRa.confirm.window;
using ValriRa.employee.model;
using ValriRa.login.model;
using ValriRa.login.window;
using ValriRa.result;
using ValriRa.sale.window;
using ValriRa.shift.service;
using ValriRa.sync.service;
using ValriRa.common.interval;
using ValriRa.common.cache;
using ValriRa.system.model;

namespace ValriRa.common
{
    /// <summary>
    /// Static, so every caller shares one client, one set of default headers and one current token.
    /// </summary>
    internal static class ByHttpClient
    {
        /// <summary>
        /// Created once and reused for every request. Its DefaultRequestHeaders carry the fixed
        /// headers and the current token into every send, including the fire-and-forget ones.
        /// </summary>
        private static readonly HttpClient HttpClient;

        /// <summary>
        /// Code put in results whose body could not be parsed or parsed to null, so callers can
        /// tell them apart from server codes and from "RequestTimeout".
        /// </summary>
        private static string UnknownErrorCode;

        static ByHttpClient()
        {
            HttpClient = new HttpClient();
            // HttpClient cancels a send that takes longer than 10 seconds; the verb methods then
            // see IsCanceled and return the timeout result.
            HttpClient.Timeout = TimeSpan.FromSeconds(10);
            // Fixed headers sent with every request; this class sets them here and nowhere else.
            HttpClient.DefaultRequestHeaders.Add("sc", 9.ToString());
            HttpClient.DefaultRequestHeaders.Add("v", "P100");
            UnknownErrorCode = "0000";
        }

        /// <summary>
        /// Replaces the token header for all later requests. Remove comes first because Add would
        /// append a second value rather than overwrite it. If Add throws, the exception is only
        /// logged and no token is left set.
        /// </summary>
        public static void ResetToken(string token)
        {
            try
            {
                HttpClient.DefaultRequestHeaders.Remove("token");
                HttpClient.DefaultRequestHeaders.Add("token", token);
            } catch (Exception e)
            {
                App.log.Error(e.Message);
                App.log.Error(e.StackTrace);
            }
        }
        

        /// <summary>
        /// Adds per-call headers to this request only and leaves the shared defaults untouched; a
        /// null or empty dictionary adds nothing.
        /// </summary>
        private static void SetDefaultHeader(HttpRequestMessage request, Dictionary<string, string> headers)
        {
            if (headers != null && headers.Count > 0)
            {
                foreach (KeyValuePair<string, string> pair in headers) request.Headers.Add(pair.Key, pair.Value);
            }
        }

        /// <summary>
        /// Turns a failed result into UI feedback owned by the given window, and does nothing when
        /// either argument is null. Any code not listed falls to the last branch and shows
        /// result.Message, so passing a successful result still shows its message.
        /// </summary>
        public static void HandleErrorMessage<T>(Result<T> result, Window owner, bool shadowInOwner = false)
        {
            if (result == null || owner == null) return;
            if ("RequestTimeout" == result.Code)
            {
                new MessageWindow("网络异常！", false, false, owner).ShowDialog(shadowInOwner);
            }
            else if ("sync.000000" == result.Code)
            {
                // The verb method that received this code has already started a sync; here the
                // user is only asked to repeat the operation.
                new MessageWindow("操作失败  请重新操作！", false, false, owner, MessageType.Error).ShowDialog(shadowInOwner);
            } else if ("session.000000" == result.Code)
            {
                // On an expired session, the login window (unless one is open already) opens before
                // the sale window closes, so the app keeps a window open.
                try
                {
                    new MessageWindow("会话失效  请重新登录！", false, false, owner, MessageType.Info).ShowDialog(false);
                    if (!ClearUtils.IsLoginWindowOn) new LoginWindow().Show();
                    if (ClearUtils.IsSaleWindowOn)
                    {
                        SaleWindow.Current.DoLogoutAndClose();
                    }
                } catch (Exception e)
                {
                    App.log.Error(e.Message);
                    App.log.Error(e.StackTrace);
                }
            } else if ("account_clear.000001" == result.Code)
            {
                try
                {
                    // An account-clear result resets whichever main window is open, with the sale
                    // window taking priority. When neither is open, nothing happens and no message
                    // is shown.
                    if (ClearUtils.IsSaleWindowOn)
                    {
                        SaleWindow.Current.ClearDataAndRestart();
                    } else if (ClearUtils.IsLoginWindowOn)
                    {
                        LoginWindow.Current.ClearAndShowTenantLogin();
                    }
                }
                catch(Exception e)
                {
                    App.log.Error(e.Message);
                    App.log.Error(e.StackTrace);
                }
            }
            else
            {
                // Shows the server's own message for every other code, including "0000" parse
                // failures and login.000000 replies that were not retried.
                new MessageWindow(result.Message, false, false, owner).ShowDialog(shadowInOwner);
            }
        }

        /// <summary>
        /// Builds the network-failure result. The shared NetWorkStatus flag is cleared only while
        /// the sale window is open and the caller asks for it. The verb methods ask when offline or
        /// when the failed URL is on the configured server, so a failed call to some other absolute
        /// URL leaves the flag alone.
        /// </summary>
        private static Result<T> TimeoutResult<T>(bool resetNetworkStatus)
        {
            Result<T> result = new Result<T> { Code = "RequestTimeout", Message = "网络异常！" };
            if (ClearUtils.IsSaleWindowOn && resetNetworkStatus) TimeInterval.GetInstance().NetWorkStatus = false;
            return result;
        }

        /**
         * 无token调用
         * */
        public static Result<T> GetWithoutToken<T>(string url, Dictionary<string, string> headers = null)
        {
            // Without connectivity no request is built, and the caller gets the same timeout
            // result as a failed send.
            if (!NetWorkStatus.IsConnect)
            {
                return TimeoutResult<T>(true);
            }
            url = MakeUrl(url);
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, url);
            SetDefaultHeader(request, headers);
            Task<HttpResponseMessage> task = HttpClient.SendAsync(request);
            // WaitAny blocks this thread until the send finishes, fails or times out, and it does
            // not throw on failure, so the outcome is read from the task state next.
            Task.WaitAny(task);
            // Any fault or cancellation, timeout included, is reported as RequestTimeout. The
            // status flag is reset only when the URL starts with the configured base, as every
            // relative path made absolute by MakeUrl does.
            if (task.IsCanceled || task.IsFaulted) return TimeoutResult<T>(url.StartsWith(SystemParam.GetUrl()));

            HttpResponseMessage response = task.Result;
            // Only the body decides the outcome; the HTTP status code is not examined, so an error
            // status with a JSON body is handled like any other reply.
            string resStr = response.Content.ReadAsStringAsync().Result;
            Result<T> r;
            try
            {
                r = JsonConvert.DeserializeObject<Result<T>>(resStr);
                // A body that parses marks the network as reachable again, even when its code
                // reports an error.
                TimeInterval.GetInstance().NetWorkStatus = true;
            } catch (Exception e)
            {
                App.log.Error(e.Message);
                App.log.Error(e.StackTrace);
                r = new Result<T>
                {
                    Code = UnknownErrorCode,
                    Message = "连接异常！"
                };
                return r;
            }
            // An empty body deserializes to null and is reported with the same unknown-error code
            // as unparseable text.
            if (r == null)
            {
                r = new Result<T>
                {
                    Code = UnknownErrorCode,
                    Message = "连接异常！"
                };
                return r;
            }
            else
            {
                // Unlike Get, this method returns login.000000 and sync.000000 codes untouched: no
                // re-login, no retry and no sync.
                return r;
            }
        }

        /// <summary>
        /// Same pipeline as GetWithoutToken, plus handling of two server codes after parsing.
        /// Passing isCheckToken as false is how the retry after a re-login avoids starting another
        /// one.
        /// </summary>
        public static Result<T> Get<T>(string url, Dictionary<string, string> headers = null, bool isCheckToken = true)
        {
            if (!NetWorkStatus.IsConnect)
            {
                return TimeoutResult<T>(true);
            }
            url = MakeUrl(url);
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, url);
            SetDefaultHeader(request, headers);
            Task<HttpResponseMessage> task = HttpClient.SendAsync(request);
            Task.WaitAny(task);
            if (task.IsCanceled || task.IsFaulted) return TimeoutResult<T>(url.StartsWith(SystemParam.GetUrl()));

            HttpResponseMessage response = task.Result;
            string resStr = response.Content.ReadAsStringAsync().Result;
            Result<T> r;
            try
            {
                r = JsonConvert.DeserializeObject<Result<T>>(resStr);
                TimeInterval.GetInstance().NetWorkStatus = true;
            } catch (Exception e)
            {
                App.log.Error(e.Message);
                App.log.Error(e.StackTrace);
                r = new Result<T>
                {
                    Code = UnknownErrorCode,
                    Message = "连接异常！"
                };
                return r;
            }
            if (r == null)
            {
                r = new Result<T>
                {
                    Code = UnknownErrorCode,
                    Message = "连接异常！"
                };
                return r;
            }
            else if ("login.000000" == r.Code && isCheckToken)
            {
                // Session expired, so re-login and retry once. Example: a GET returns
                // login.000000, DoLoginWhenSessionTimeout logs in, then calls Get with
                // isCheckToken false. Whatever that second call returns, even login.000000 again,
                // goes back to the caller.
                return DoLoginWhenSessionTimeout<T>(url, null, headers, "GET");
            }
            else
            {
                if ("sync.000000" == r.Code)
                {
                    // Starts a sync in reply to sync.000000 but still returns the failed result,
                    // so the caller can show its message through HandleErrorMessage.
                    SyncService.DoSync(false);
                }
                return r;
            }
        }

        /// <summary>
        /// Later requests go out without a token until ResetToken, or a Post response carrying a
        /// token header, sets one.
        /// </summary>
        public static void RemoveToken()
        {
            HttpClient.DefaultRequestHeaders.Remove("token");
        }

        /// <summary>
        /// Like Get but with a JSON body. It also takes a new token from the response headers,
        /// which is how the login call installs its token before DoLoginWhenSessionTimeout retries.
        /// </summary>
        public static Result<T> Post<T>(string url, object obj, Dictionary<string, string> headers = null, bool isCheckToken = true)
        {
            if (!NetWorkStatus.IsConnect)
            {
                return TimeoutResult<T>(true);
            }
            url = MakeUrl(url);
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, url);
            request.Content = GenerateHttpContent(obj);
            SetDefaultHeader(request, headers);
            Task<HttpResponseMessage> task = HttpClient.SendAsync(request);
            Task.WaitAny(task);
            if (task.IsCanceled || task.IsFaulted) return TimeoutResult<T>(url.StartsWith(SystemParam.GetUrl()));

            HttpResponseMessage response = task.Result;
            IEnumerable<string> values = null;
            bool haveToken = response.Headers.TryGetValues("token", out values);
            if (haveToken)
            {
                //新登录  先退旧登录
                SendWithoutResponse("/tenant/logout", null, "POST");
                // Only the first token value is used: the break ends the loop after one pass, even
                // if setting the header failed.
                foreach (string value in values)
                {
                    try
                    {
                        HttpClient.DefaultRequestHeaders.Remove("token");
                        HttpClient.DefaultRequestHeaders.Add("token", value);
                    } catch (Exception e)
                    {
                        App.log.Error(e.Message);
                        App.log.Error(e.StackTrace);
                    }
                    break;
                }
            }
            string resStr = response.Content.ReadAsStringAsync().Result;
            Result<T> r;
            try
            {
                // Unlike the GET methods, null JSON values are skipped during parsing, so those
                // members keep whatever value the Result<T> instance already had.
                r = JsonConvert.DeserializeObject<Result<T>>(resStr, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
                TimeInterval.GetInstance().NetWorkStatus = true;
            } catch (Exception e)
            {
                App.log.Error(e.Message);
                App.log.Error(e.StackTrace);
                r = new Result<T>
                {
                    Code = UnknownErrorCode,
                    Message = "连接异常！"
                };
                return r;
            }
            if (r == null)
            {
                r = new Result<T>
                {
                    Code = UnknownErrorCode,
                    Message = "连接异常！"
                };
                return r;
            }
            else if ("login.000000" == r.Code && isCheckToken)
            {
                // The retry sends the same body and per-call headers again.
                return DoLoginWhenSessionTimeout<T>(url, obj, headers, "POST");
            }
            else
            {
                if ("sync.000000" == r.Code)
                {
                    SyncService.DoSync(false);
                }
                return r;
            }
        }

        /// <summary>
        /// Same pipeline as Post, but it does not pick up a token from the response headers.
        /// </summary>
        public static Result<T> Put<T>(string url, object obj, Dictionary<string, string> headers = null, bool isCheckToken = true)
        {
            if (!NetWorkStatus.IsConnect)
            {
                return TimeoutResult<T>(true);
            }
            url = MakeUrl(url);
            HttpRequestMessage request = new HttpRequestMessage(new HttpMethod("PUT"), url);
            request.Content = GenerateHttpContent(obj);
            SetDefaultHeader(request, headers);
            Task<HttpResponseMessage> task = HttpClient.SendAsync(request);
            Task.WaitAny(task);
            if (task.IsCanceled || task.IsFaulted) return TimeoutResult<T>(url.StartsWith(SystemParam.GetUrl()));

            HttpResponseMessage response = task.Result;
            string resStr = response.Content.ReadAsStringAsync().Result;
            Result<T> r;
            try
            {
                r = JsonConvert.DeserializeObject<Result<T>>(resStr, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
                TimeInterval.GetInstance().NetWorkStatus = true;
            } catch (Exception e)
            {
                App.log.Error(e.Message);
                App.log.Error(e.StackTrace);
                r = new Result<T>
                {
                    Code = UnknownErrorCode,
                    Message = "连接异常！"
                };
                return r;
            }
            if (r == null)
            {
                r = new Result<T>
                {
                    Code = UnknownErrorCode,
                    Message = "连接异常！"
                };
                return r;
            }
            else if ("login.000000" == r.Code && isCheckToken)
            {
                return DoLoginWhenSessionTimeout<T>(url, obj, headers, "PUT");
            }
            else
            {
                if ("sync.000000" == r.Code)
                {
                    SyncService.DoSync(false);
                }
                return r;
            }
        }

        /// <summary>
        /// Same pipeline as Put, using the PATCH verb.
        /// </summary>
        public static Result<T> Patch<T>(string url, object obj, Dictionary<string, string> headers = null, bool isCheckToken = true)
        {
            if (!NetWorkStatus.IsConnect)
            {
                return TimeoutResult<T>(true);
            }
            url = MakeUrl(url);
            HttpRequestMessage request = new HttpRequestMessage(new HttpMethod("PATCH"), url);
            request.Content = GenerateHttpContent(obj);
            SetDefaultHeader(request, headers);
            Task<HttpResponseMessage> task = HttpClient.SendAsync(request);
            Task.WaitAny(task);
            if (task.IsCanceled || task.IsFaulted) return TimeoutResult<T>(url.StartsWith(SystemParam.GetUrl()));

            HttpResponseMessage response = task.Result;
            string resStr = response.Content.ReadAsStringAsync().Result;
            Result<T> r;
            try
            {
                r = JsonConvert.DeserializeObject<Result<T>>(resStr, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
                TimeInterval.GetInstance().NetWorkStatus = true;
            } catch (Exception e)
            {
                App.log.Error(e.Message);
                App.log.Error(e.StackTrace);
                r = new Result<T>
                {
                    Code = UnknownErrorCode,
                    Message = "连接异常！"
                };
                return r;
            }
            if (r == null)
            {
                r = new Result<T>
                {
                    Code = UnknownErrorCode,
                    Message = "连接异常！"
                };
                return r;
            }
            else if ("login.000000" == r.Code && isCheckToken)
            {
                return DoLoginWhenSessionTimeout<T>(url, obj, headers, "PATCH");
            }
            else
            {
                if ("sync.000000" == r.Code)
                {
                    SyncService.DoSync(false);
                }
                return r;
            }
        }

        /// <summary>
        /// Sends DELETE with a JSON body; when obj is null the body is empty text that is still
        /// labelled as JSON.
        /// </summary>
        public static Result<T> Delete<T>(string url, object obj, Dictionary<string, string> headers = null, bool isCheckToken = true)
        {
            if (!NetWorkStatus.IsConnect)
            {
                return TimeoutResult<T>(true);
            }
            url = MakeUrl(url);
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Delete, url);
            request.Content = GenerateHttpContent(obj);
            SetDefaultHeader(request, headers);
            Task<HttpResponseMessage> task = HttpClient.SendAsync(request);
            Task.WaitAny(task);
            if (task.IsCanceled || task.IsFaulted) return TimeoutResult<T>(url.StartsWith(SystemParam.GetUrl()));

            HttpResponseMessage response = task.Result;
            string resStr = response.Content.ReadAsStringAsync().Result;
            Result<T> r;
            try
            {
                r = JsonConvert.DeserializeObject<Result<T>>(resStr, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
                TimeInterval.GetInstance().NetWorkStatus = true;
            } catch (Exception e)
            {
                App.log.Error(e.Message);
                App.log.Error(e.StackTrace);
                r = new Result<T>
                {
                    Code = UnknownErrorCode,
                    Message = "连接异常！"
                };
                return r;
            }
            if (r == null)
            {
                r = new Result<T>
                {
                    Code = UnknownErrorCode,
                    Message = "连接异常！"
                };
                return r;
            }
            else if ("login.000000" == r.Code && isCheckToken)
            {
                return DoLoginWhenSessionTimeout<T>(url, obj, headers, "DELETE");
            }
            else
            {
                if ("sync.000000" == r.Code)
                {
                    SyncService.DoSync(false);
                }
                return r;
            }
        }
        // 不等待应答请求
        public static void SendWithoutResponse(string url, object obj, string method)
        {
            url = MakeUrl(url);
            switch (method) {
                case "POST":
                    HttpClient.PostAsync(url, GenerateHttpContent(obj));
                    break;
                case "GET":
                    HttpClient.GetAsync(url);
                    break;
                case "PATCH":
                    var patchRequest = new HttpRequestMessage(new HttpMethod("PATCH"), url);
                    patchRequest.Content = GenerateHttpContent(obj);
                    HttpClient.SendAsync(patchRequest);
                    break;
                case "DELETE":
                    var deleteRequest = new HttpRequestMessage(new HttpMethod("DELETE"), url);
                    deleteRequest.Content = GenerateHttpContent(obj);
                    HttpClient.SendAsync(deleteRequest);
                    break;
            }
        }

        /// <summary>
        /// Anything starting with http, in any case and so https too, is used as is. Otherwise the
        /// path gets a leading slash and is prefixed with the configured base plus "/api"; for
        /// example, "tenant/logout" becomes base + "/api/tenant/logout".
        /// </summary>
        private static string MakeUrl(string url)
        {
            if (url.ToLower().StartsWith("http")) return url;
            if (!url.StartsWith("/")) url = "/" + url;
            return SystemParam.GetUrl() + "/api" + url;
        }

        /// <summary>
        /// Applies the same rule as MakeUrl for callers outside this class; both produce the same
        /// URL for the same input.
        /// </summary>
        public static string MakeClientLoginUrl(string url)
        {
            if (url.ToLower().StartsWith("http")) return url;
            if (!url.StartsWith("/")) url = "/" + url;
            return SystemParam.GetUrl() + "/api" + url;
        }

        /// <summary>
        /// Serializes the body as indented JSON with camelCase names, dates as "yyyy-MM-dd
        /// HH:mm:ss" and null members dropped. A null obj yields an empty body that still carries
        /// the application/json; charset=utf-8 type.
        /// </summary>
        private static HttpContent GenerateHttpContent(object obj)
        {
            string str = "";
            if (obj != null)
            {
                str = JsonConvert.SerializeObject(obj, Formatting.Indented, new JsonSerializerSettings
                {
                    ContractResolver = new CamelCasePropertyNamesContractResolver(),
                    DateFormatString = "yyyy'-'MM'-'dd' 'HH':'mm':'ss",
                    NullValueHandling = NullValueHandling.Ignore
                });
            }
            HttpContent httpContent = new StringContent(str);
            httpContent.Headers.ContentType = new MediaTypeHeaderValue("application/json")
            {
                CharSet = "utf-8"
            };
            return httpContent;
        }

        /// <summary>
        /// Re-logs in with credentials stored on this device and, on success, repeats the original
        /// call once. Returns "2" when the employee is missing locally, passes
        /// "account_clear.000001" through, and returns "session.000000" for any other login
        /// failure, which HandleErrorMessage turns into the login window.
        /// </summary>
        private static Result<T> DoLoginWhenSessionTimeout<T>(string url, object obj, Dictionary<string, string> headers, string method)
        {
            //session失效时  携带账户密码进行会话更新  
            //重新请求一次  并关闭会话过期检查
            TenantAuth tenantAuth = new TenantAuth();
            string code = ParamCacheUtils.Get("employee_code", "t_system_param");
            // The cached employee code selects a row in the local SQLite t_employee table, and
            // that row supplies the employee password for the login.
            List<Employee> employees = SqliteHelper.Instance.Query<Employee>("select * from t_employee where employee_code = @employee_code", new SQLiteParameter[] { new SQLiteParameter("@employee_code", code) });
            if (employees == null || employees.Count == 0) return new Result<T>{Code = "2", Message = "账户异常  请重新登录！" };
            Employee employee = employees[0];
            tenantAuth.Username = SystemParam.Get("username");
            tenantAuth.Password = SystemParam.Get("password");
            tenantAuth.EmployeeCode = code;
            tenantAuth.EmployeePassword = employee.Password;
            tenantAuth.Device = "P@" + SystemParam.Get("mac");
            // When this succeeds, Post has already stored the token from the response headers, so
            // the retry below carries the new token.
            Result<TenantLoginRes> reLogResult = Post<TenantLoginRes>("/tenant/client/employee/login", tenantAuth, null,true);
            //成功  重试
            if ("1" == reLogResult.Code)
            {
                // The shift upload runs on a background task that is not awaited, so the retry
                // does not wait for it.
                Task.Run(() => ShiftService.UploadShift());
                TenantLoginRes loginRes = reLogResult.Data;
                // login_time is set only when empty, so a silent re-login keeps the earlier time.
                // The response's LoginTime is preferred, falling back to the server's SysTime when
                // Data or LoginTime is missing.
                if (string.IsNullOrWhiteSpace(SystemParam.Get("login_time")))
                {
                    SystemParam.Set("login_time", loginRes == null || string.IsNullOrWhiteSpace(loginRes.LoginTime) ? reLogResult.SysTime : loginRes.LoginTime);
                }

                // Each retry passes isCheckToken as false, so a second expired-session reply is
                // returned instead of looping; an unknown method yields an empty Result<T>.
                switch (method)
                {
                    case "GET":
                        return Get<T>(url, headers, false);
                    case "POST":
                        return Post<T>(url, obj, headers, false);
                    case "PATCH":
                        return Patch<T>(url, obj, headers, false);
                    case "DELETE":
                        return Delete<T>(url, obj, headers, false);
                    case "PUT":
                        return Put<T>(url, obj, headers, false);
                    default: return new Result<T>();
                }
                
            }
            else if ("account_clear.000001" == reLogResult.Code)
            {
                return new Result<T> { Code = "account_clear.000001", Message = "账户已清空  请重新登录！" };
            }
            return new Result<T> { Code = "session.000000", Message = "会话失效  请重新登录！" };
        }
    }
}
