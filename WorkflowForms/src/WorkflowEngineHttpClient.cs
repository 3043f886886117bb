/*
 * Sends requests to the workflow engine, each a path relative to the server address, and turns the
 * JSON replies into the FormObjects types through the shared Get, Post and Read helpers. Logon
 * stores the session's bearer token in the HttpClient's default headers, so only requests made
 * after it carry the token. Any reply with a failing status throws from EnsureSuccessStatusCode.
 * File downloads and the start form skip the JSON step and hand back the raw stream or string.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using FormObjects.WorkflowEngineClientFiles;
using FormObjects.WorkflowEngineClientFiles.About;
using FormObjects.WorkflowEngineClientFiles.RequestFiles;
using FormObjects.WorkflowEngineClientFiles.ResponseFiles;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace WorkflowForms
{
    /// <summary>
    /// Talks to the workflow engine over HTTP with JSON bodies (snake_case names). Internal: only
    /// EngineConnection hands it out, after the licence check.
    /// </summary>
    internal class WorkflowEngineHttpClient : IWorkflowEngineClient
    {
        /// <summary>
        /// A licence that ends within this period sets LicenseExpiringDateTime.
        /// </summary>
        private static readonly TimeSpan LICENSE_WARNING_PERIOD = TimeSpan.FromDays(14);

        /// <summary>
        /// The snake_case naming applies both to request bodies and to reading replies, so a
        /// property UserName travels as "user_name" and LongToken as "long_token". Dictionary keys,
        /// such as those GetMobileApps returns, keep their case because dictionary key processing
        /// is off by default.
        /// </summary>
        private static readonly JsonSerializerSettings JSON_SETTINGS = new JsonSerializerSettings
        {
            ContractResolver = new DefaultContractResolver { NamingStrategy = new SnakeCaseNamingStrategy() }
        };

        /// <summary>
        /// This one client holds the base address and, after Logon, the authorization header that
        /// every later request of this instance sends.
        /// </summary>
        private readonly HttpClient http;

        public DateTime? LicenseExpiringDateTime { get; private set; }

        public WorkflowEngineHttpClient(string serverUrl)
        {
            http = new HttpClient { BaseAddress = new Uri(serverUrl.EndsWith("/") ? serverUrl : serverUrl + "/") };
        }

        /// <summary>
        /// Throws LicenseException when the engine refuses its licence.
        /// </summary>
        internal async Task CheckLicense()
        {
            LicenseCheck check = await Get<LicenseCheck>("license");
            if (!check.Licensed)
                throw new LicenseException(check);
            // This uses local time, and an expiry already past gives a negative span, which also
            // sets the warning. For example, 10 days left is 10 <= 14, so it is set. A later check
            // with more time left does not clear a value set earlier.
            if (check.Expires.HasValue && check.Expires.Value - DateTime.Now <= LICENSE_WARNING_PERIOD)
                LicenseExpiringDateTime = check.Expires;
        }

        /// <summary>
        /// Opens a session for the user (an empty name is the anonymous one); the following requests carry
        /// its token. Returns the user's name and full name as the engine knows them.
        /// </summary>
        internal async Task<(string UserName, string FullName)> Logon(string userName, string password, bool longToken)
        {
            // Null user name or password is sent as an empty string, which the engine takes as the
            // anonymous user.
            JObject reply = await Post<JObject>("logon", new { UserName = userName ?? string.Empty, Password = password ?? string.Empty, LongToken = longToken });
            http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", (string)reply["token"]);
            return ((string)reply["user_name"], (string)reply["full_name"]);
        }

        public Task<InformationResponse> GetInformation(string name)
        {
            // Unlike the other queries, name is not null-coalesced, so a null name makes
            // Uri.EscapeDataString throw ArgumentNullException before any request is sent.
            return Get<InformationResponse>("information?name=" + Uri.EscapeDataString(name));
        }

        public Task<SourceFileList> GetSourceFileList(string mobileAppName)
        {
            return Get<SourceFileList>("sources?app=" + Uri.EscapeDataString(mobileAppName ?? string.Empty));
        }

        public Task<SourceFileList> GetBinaryFileList(string mobileAppName)
        {
            return Get<SourceFileList>("binaries?app=" + Uri.EscapeDataString(mobileAppName ?? string.Empty));
        }

        public async Task<RemoteFileInfo> DownloadSourceFile(SourceFileRequest request)
        {
            // IsBinary is sent as the literal text "true" or "false" in the query string.
            HttpResponseMessage response = await http.GetAsync("file?app=" + Uri.EscapeDataString(request.MobileAppName ?? string.Empty)
                + "&path=" + Uri.EscapeDataString(request.FilePath) + "&binary=" + (request.IsBinary ? "true" : "false")).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
            // The body stream is handed to the caller unread, so the caller owns it and its
            // disposal.
            return new RemoteFileInfo { FileByteStream = await response.Content.ReadAsStreamAsync().ConfigureAwait(false) };
        }

        public Task<UserFormInfoList> GetTableUserFormInfo()
        {
            return Get<UserFormInfoList>("user_forms");
        }

        public Task SetTableUserFormInfo(UserFormInfo formInfo)
        {
            // The reply goes through Read only for the status check and the JSON parse; its value
            // is dropped.
            return Post<JObject>("user_forms", formInfo);
        }

        public Task<Dictionary<string, string>> GetMobileApps()
        {
            return Get<Dictionary<string, string>>("apps");
        }

        public async Task<string> GetMobileAppStartForm(string mobileAppName)
        {
            HttpResponseMessage response = await http.GetAsync("start_form?app=" + Uri.EscapeDataString(mobileAppName ?? string.Empty)).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadAsStringAsync().ConfigureAwait(false);
        }

        private async Task<T> Get<T>(string requestUri)
        {
            HttpResponseMessage response = await http.GetAsync(requestUri).ConfigureAwait(false);
            return await Read<T>(response).ConfigureAwait(false);
        }

        private async Task<T> Post<T>(string requestUri, object body)
        {
            var content = new StringContent(JsonConvert.SerializeObject(body, JSON_SETTINGS), Encoding.UTF8, "application/json");
            HttpResponseMessage response = await http.PostAsync(requestUri, content).ConfigureAwait(false);
            return await Read<T>(response).ConfigureAwait(false);
        }

        private static async Task<T> Read<T>(HttpResponseMessage response)
        {
            // A failing status throws here, before the body is read, so callers never receive a
            // half-parsed error reply.
            response.EnsureSuccessStatusCode();
            return JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync().ConfigureAwait(false), JSON_SETTINGS);
        }
    }
}
