/*
 * Sends JSON requests through one shared RestSharp client and turns the answers into typed
 * responses. Each public verb method builds its request through CreateRequest and runs it through
 * Execute or ExecuteAsync. The typed overloads then pass the raw response to ReadData, which fills
 * Data only from a successful, non-empty body. Callers reach the single instance through Instance,
 * so every call shares this client.
 */
using LanroLia.Utils.Serialization;
using RestSharp;

namespace LanroLia.Utils.Communication
{
    /// <summary>
    /// JSON requests over RestSharp. The authorization travels as a bearer token; bodies and results
    /// go through Newtonsoft, so DataMember names hold. A result is read only from a successful response.
    /// Any answer received counts as Completed, whatever its status code, so that callers map the code.
    /// </summary>
    public class HttpRequest : Singleton<HttpRequest>
    {
        /// <summary>
        /// Built once with the singleton, so every request goes through this one client and its
        /// options.
        /// </summary>
        private readonly RestClient _client = new RestClient(new RestClientOptions
        {
            CalculateResponseStatus = _ => ResponseStatus.Completed,
        });

        /// <summary>
        /// Private so that the only instance comes from Singleton, which builds it through the
        /// non-public constructor.
        /// </summary>
        private HttpRequest()
        {
        }

        public RestResponse Get(string url, string authorization, int? timeoutMs)
        {
            return Execute(Method.Get, url, null, authorization, timeoutMs);
        }

        public RestResponse<T> Get<T>(string url, string authorization, int? timeoutMs)
        {
            return ReadData<T>(Get(url, authorization, timeoutMs));
        }

        public async Task<RestResponse<T>> GetAsync<T>(string url, string authorization, int? timeoutMs)
        {
            // ConfigureAwait(false) lets the continuation run on any thread, so the typed read
            // does not need the caller's context.
            return ReadData<T>(await ExecuteAsync(Method.Get, url, null, authorization, timeoutMs).ConfigureAwait(false));
        }

        public RestResponse Post(string url, object data, string authorization, int? timeoutMs)
        {
            return Execute(Method.Post, url, data, authorization, timeoutMs);
        }

        public RestResponse<T> Post<T>(string url, object data, string authorization, int? timeoutMs)
        {
            return ReadData<T>(Post(url, data, authorization, timeoutMs));
        }

        public async Task<RestResponse<T>> PostAsync<T>(string url, object data, string authorization, int? timeoutMs)
        {
            return ReadData<T>(await ExecuteAsync(Method.Post, url, data, authorization, timeoutMs).ConfigureAwait(false));
        }

        public RestResponse Put(string url, object data, string authorization, int? timeoutMs)
        {
            return Execute(Method.Put, url, data, authorization, timeoutMs);
        }

        public RestResponse<T> Put<T>(string url, object data, string authorization, int? timeoutMs)
        {
            return ReadData<T>(Put(url, data, authorization, timeoutMs));
        }

        /// <summary>
        /// Delete takes a body too; non-null data is sent as JSON exactly as for Post and Put.
        /// </summary>
        public RestResponse Delete(string url, object data, string authorization, int? timeoutMs)
        {
            return Execute(Method.Delete, url, data, authorization, timeoutMs);
        }

        public RestResponse<T> Delete<T>(string url, object data, string authorization, int? timeoutMs)
        {
            return ReadData<T>(Delete(url, data, authorization, timeoutMs));
        }

        /// <summary>
        /// Returns the raw response only, so reading any body is left to the caller.
        /// </summary>
        public RestResponse Patch(string url, object data, string authorization, int? timeoutMs)
        {
            return Execute(Method.Patch, url, data, authorization, timeoutMs);
        }

        private RestResponse Execute(Method method, string url, object data, string authorization, int? timeoutMs)
        {
            return _client.Execute(CreateRequest(method, url, data, authorization, timeoutMs));
        }

        private Task<RestResponse> ExecuteAsync(Method method, string url, object data, string authorization, int? timeoutMs)
        {
            return _client.ExecuteAsync(CreateRequest(method, url, data, authorization, timeoutMs));
        }

        private static RestRequest CreateRequest(Method method, string url, object data, string authorization, int? timeoutMs)
        {
            var request = new RestRequest(url, method);
            // A null timeout leaves the client's own timeout in place; for example, 5000 sets a
            // five-second limit for this request only.
            if (timeoutMs.HasValue)
            {
                request.Timeout = TimeSpan.FromMilliseconds(timeoutMs.Value);
            }
            // A null or empty authorization sends no header at all, so anonymous calls carry no
            // empty Bearer value; a token abc becomes "Authorization: Bearer abc".
            if (!string.IsNullOrEmpty(authorization))
            {
                request.AddHeader("Authorization", "Bearer " + authorization);
            }
            // Null data sends no body; otherwise the object is serialized through ToJsonNew, which
            // skips reference loops instead of failing on them.
            if (data != null)
            {
                request.AddStringBody(data.ToJsonNew(), ContentType.Json);
            }
            return request;
        }

        private static RestResponse<T> ReadData<T>(RestResponse response)
        {
            // FromResponse copies the raw response's fields into the typed one, so a failed call
            // still exposes its status and content, with Data left at its default.
            var typedResponse = RestResponse<T>.FromResponse(response);
            // An error status or an empty body leaves Data unset instead of parsing an error page
            // as T; a body that is not valid JSON for T still throws from FromJsonNew.
            if (response.IsSuccessful && !string.IsNullOrEmpty(response.Content))
            {
                typedResponse.Data = response.Content.FromJsonNew<T>();
            }
            return typedResponse;
        }
    }
}
