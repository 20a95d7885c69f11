/*
 * Wraps a RestSharp client for the app's REST API. Each call builds a request with the bearer
 * token from Init, URL segments, and parameters (query string for GET, body otherwise).
 * ExecuteAsync then sends it, checking connectivity first and turning empty bodies and exceptions
 * into failure results instead of throwing; only cancellation escapes. The synchronous Get and
 * Post block on the async versions.
 */
using Com.Ixnotec.SmartDialog.Student.Core;
using Com.Ixnotec.SmartDialog.Student.Models;
using Newtonsoft.Json;
using RestSharp;

namespace Com.Ixnotec.SmartDialog.Student.Services
{
    /// <summary>
    /// REST 客户端: 服务地址取环境变量 API_BASE_URL, 默认为正式服务地址;
    /// 返回 {code, message, data}, 无网络时返回 Offline
    /// </summary>
    public class RestApiService : IRestApiService
    {
        private readonly RestClient client;
        /// <summary>
        /// Null until Init is called. The token is read when each request is built, so a change
        /// affects later requests only.
        /// </summary>
        private string token;

        public RestApiService()
        {
            var baseUrl = Environment.GetEnvironmentVariable("API_BASE_URL");
            // A missing or empty API_BASE_URL falls back to the built-in base address.
            client = new RestClient(string.IsNullOrEmpty(baseUrl) ? RestApi.Common.GetApiUrl(string.Empty) : baseUrl);
        }

        public void Init(string? token = null)
        {
            this.token = token;
        }

        /// <summary>
        /// Blocks the caller until the async request finishes.
        /// </summary>
        public RestApiRequestResult<T> Get<T>(string apiUrl, Dictionary<string, string> param, Dictionary<string, string>? urlSegment = null) =>
            GetAsync<T>(apiUrl, param, urlSegment).GetAwaiter().GetResult();

        public RestApiRequestResult<T> Post<T>(string apiUrl, Dictionary<string, string> param, Dictionary<string, string>? urlSegment = null) =>
            PostAsync<T>(apiUrl, param, urlSegment).GetAwaiter().GetResult();

        public Task<RestApiRequestResult<T>> GetAsync<T>(string apiUrl, Dictionary<string, string> param = null, Dictionary<string, string>? urlSegment = null) =>
            ExecuteAsync<T>(CreateRequest(apiUrl, Method.Get, param, urlSegment), default);

        public Task<RestApiRequestResult<T>> PostAsync<T>(string apiUrl, Dictionary<string, string> param = null, Dictionary<string, string>? urlSegment = null) =>
            ExecuteAsync<T>(CreateRequest(apiUrl, Method.Post, param, urlSegment), default);

        /// <summary>
        /// The first argument is the API path. AlwaysMultipartFormData sends text fields as form
        /// parts as well, and for file items Value is the local file path.
        /// </summary>
        public Task<RestApiRequestResult<T>> PostFormAsync<T>(string urlSegment, List<HttpFormItem> param, CancellationToken cancellation = default)
        {
            var request = CreateRequest(urlSegment, Method.Post, null, null);
            request.AlwaysMultipartFormData = true;
            foreach (var item in param)
            {
                if (item.IsFile)
                    request.AddFile(item.Key, item.Value);
                else
                    request.AddParameter(item.Key, item.Value);
            }
            return ExecuteAsync<T>(request, cancellation);
        }

        private RestRequest CreateRequest(string apiUrl, Method method, Dictionary<string, string> param, Dictionary<string, string> urlSegment)
        {
            var request = new RestRequest(apiUrl, method);
            // Without a token, no Authorization header is added.
            if (!string.IsNullOrEmpty(token))
                request.AddHeader("Authorization", "Bearer " + token);
            // Segments fill {name} placeholders in the path; e.g. key id with value 5 turns {id}
            // into 5.
            foreach (var segment in urlSegment ?? new())
                request.AddUrlSegment(segment.Key, segment.Value);
            foreach (var item in param ?? new())
            {
                // GET puts parameters in the query string. Other methods let RestSharp place them,
                // which for POST is the form body.
                if (method == Method.Get)
                    request.AddQueryParameter(item.Key, item.Value);
                else
                    request.AddParameter(item.Key, item.Value);
            }
            return request;
        }

        private async Task<RestApiRequestResult<T>> ExecuteAsync<T>(RestRequest request, CancellationToken cancellation)
        {
            // Without Internet access, an Offline result is returned and no request is attempted.
            if (Connectivity.Current.NetworkAccess != NetworkAccess.Internet)
                return new RestApiRequestResult<T> { Code = RequestResultCode.Offline, Message = "网络未连接" };
            try
            {
                var response = await client.ExecuteAsync(request, cancellation).ConfigureAwait(false);
                // An empty body turns the HTTP status number into the result code, e.g. 502
                // becomes code 502, with the client's error message or a no-response text.
                if (string.IsNullOrEmpty(response.Content))
                    return new RestApiRequestResult<T> { Code = (RequestResultCode)response.StatusCode, Message = response.ErrorMessage ?? "服务器无响应" };
                // A non-empty body is parsed as {code, message, data}. Invalid JSON throws and is
                // caught below as Unavailable.
                return JsonConvert.DeserializeObject<RestApiRequestResult<T>>(response.Content);
            }
            catch (Exception e) when (e is not OperationCanceledException)
            {
                // Cancellation reaches the caller; every other exception becomes an Unavailable
                // result carrying the exception message.
                return new RestApiRequestResult<T> { Code = RequestResultCode.Unavailable, Message = e.Message };
            }
        }
    }
}
