/*
 * Wraps authenticated HTTPS calls to one remote host. Each public Execute*Command method picks a
 * verb and a result shape, then hands a request-building lambda to an ExecuteRequest* helper. That
 * helper runs the lambda, repeats it once after a 401 with a refreshed token, and turns any
 * non-success status into an exception. Each Send*Request method builds the URL from the stored
 * host address, reads the current token, times the call through the shared HttpRequest.Instance
 * and logs the details at debug level. Because the token is read inside the lambda, the repeated
 * call uses whatever RefreshToken produced.
 */
using System;
using System.Net;
using System.Security.Authentication;
using System.Security.Authentication.ExtendedProtection;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using NLog;
using RemoteNodeClient.Exceptions;
using LanroLia.Common.Data.Model;
using VSA.InterfaceProvider.Rest.Api.Models.Attributes;
using LanroLia.Common.Log;
using LanroLia.Common.Response;
using LanroLia.Utils;
using LanroLia.Utils.Communication;
using RestSharp;

namespace RemoteNodeClient
{
    /// <summary>
    /// One instance talks to one host, and all of its requests share one token generator. A token
    /// refresh made for one request therefore affects every later request sent through the same
    /// instance.
    /// </summary>
    public class RemoteHostClient
    {
        /// <summary>
        /// Read before every request and refreshed after a 401. Its Token property must hold a
        /// usable value before the first call.
        /// </summary>
        private ITokenGenerator _authTokenGenerator;

        private string _remoteHostAddress;
        public string Ip
        {
            get
            {
                return _remoteHostAddress;
            }
        }

        /// <summary>
        /// Request and response bodies are logged at Debug level, and the refresh-and-repeat path
        /// at Info level.
        /// </summary>
        private ILogger _logger = PlatformLogManager.GetDefaultLogger();

        /// <summary>
        /// Neither argument is checked here. A null generator or address only fails when the first
        /// request is built.
        /// </summary>
        public RemoteHostClient(ITokenGenerator authTokenGenerator, string ip)
        {
            _authTokenGenerator = authTokenGenerator;
            _remoteHostAddress = ip;
        }

        #region POST
        /// <summary>
        /// Returns the deserialized body of a successful POST. Any status outside 200, 201, 202 and
        /// 204 surfaces as an exception, after at most one retry on 401.
        /// </summary>
        public T ExecutePostCommand <T>(string endpointRoute, object data, int? timeoutMs)
        {
            var response = ExecuteRequest(() => SendPostRequest<T>(endpointRoute, data, timeoutMs));

            return response;
        }

        /// <summary>
        /// Async counterpart of the typed POST, with the same retry and error rules. Exceptions
        /// come out when the returned task is awaited.
        /// </summary>
        public Task<T> ExecutePostCommandAsync<T>(string endpointRoute, object data, int? timeoutMs)
        {
            var responseTask = ExecuteRequestAsync(() => SendPostRequestAsync<T>(endpointRoute, data, timeoutMs));

            return responseTask;
        }

        /// <summary>
        /// Returns the whole RestResponse, so callers can read headers or raw content. It has
        /// already passed the same status checks, so only 200, 201, 202 or 204 responses reach the
        /// caller.
        /// </summary>
        public RestResponse ExecutePostCommandRaw(string endpointRoute, object data, int? timeoutMs)
        {
            var response = ExecuteRequestRaw(() => SendPostRequest(endpointRoute, data, timeoutMs));

            return response;
        }

        /// <summary>
        /// Sends the POST only for its side effect. The response is checked for errors and then
        /// dropped.
        /// </summary>
        public void ExecutePostCommand(string endpointRoute, object data, int? timeoutMs)
        {
            ExecuteRequest(() => SendPostRequest(endpointRoute, data, timeoutMs));
        }
        #endregion

        #region DELETE
        /// <summary>
        /// Fire-and-check DELETE: a failure throws, and a success returns nothing.
        /// </summary>
        public void ExecuteDeleteCommand(string endpointRoute, object data, int? timeoutMs)
        {
            ExecuteRequest(() => SendDeleteRequest(endpointRoute, data, timeoutMs));
        }

        /// <summary>
        /// DELETE whose response body is deserialized into T and returned after the usual status
        /// checks.
        /// </summary>
        public T ExecuteDeleteCommand<T>(string endpointRoute, object data, int? timeoutMs)
        {
            var response = ExecuteRequest(() => SendDeleteRequest<T>(endpointRoute, data, timeoutMs));

            return response;
        }

        /// <summary>
        /// Untyped DELETE that hands back the full response once it has passed the status checks.
        /// </summary>
        public RestResponse ExecuteDeleteCommandRaw(string endpointRoute, object data, int? timeoutMs)
        {
            var response = ExecuteRequestRaw(() => SendDeleteRequest(endpointRoute, data, timeoutMs));
            return response;
        }
        #endregion

        #region PUT
        /// <summary>
        /// Typed PUT, with the same single 401 retry and exception mapping as the other verbs.
        /// </summary>
        public T ExecutePutCommand<T>(string endpointRoute, object data, int? timeoutMs)
        {
            var response = ExecuteRequest(() => SendPutRequest<T>(endpointRoute, data, timeoutMs));
            return response;
        }

        /// <summary>
        /// Raw PUT. The caller gets the complete response object, already known to carry a success
        /// status.
        /// </summary>
        public RestResponse ExecutePutCommandRaw(string endpointRoute, object data, int? timeoutMs)
        {
            var response = ExecuteRequestRaw(() => SendPutRequest(endpointRoute, data, timeoutMs));
            return response;
        }
        #endregion

        #region GET
        /// <summary>
        /// GET takes no body, so only the route and the optional timeout are passed on.
        /// </summary>
        public T ExecuteGetCommand<T>(string endpointRoute, int? timeoutMs)
        {
            var response = ExecuteRequest(() => SendGetRequest<T>(endpointRoute, timeoutMs));

            return response;
        }

        /// <summary>
        /// Async typed GET. Awaiting the task yields the deserialized data or the mapped exception.
        /// </summary>
        public Task<T> ExecuteGetCommandAsync<T>(string endpointRoute, int? timeoutMs)
        {
            var responseTask = ExecuteRequestAsync(() => SendGetRequestAsync<T>(endpointRoute, timeoutMs));

            return responseTask;
        }

        /// <summary>
        /// Raw GET, useful when the caller wants Content as text rather than a deserialized T.
        /// </summary>
        public RestResponse ExecuteGetCommandRaw(string endpointRoute, int? timeoutMs)
        {
            var response = ExecuteRequestRaw(() => SendGetRequest(endpointRoute, timeoutMs));

            return response;
        }
        #endregion

        #region REQUESTS
        //  POST
        private RestResponse<T> SendPostRequest<T>(string endpointRoute, object data, int? timeoutMs)
        {
            string url = "https://" + _remoteHostAddress + endpointRoute;
            var authorization = GetAuthToken();
           
            _logger.Debug($"Send POST request: '{url}'");
            // The lambda overload defers JSON serialization of the body until Debug logging is
            // enabled, so serialization costs nothing otherwise.
            _logger.Debug(() => $"POST data: {data.ToJsonNew()}");

            // The stopwatch brackets only the HTTP call, so token lookup and logging are left out
            // of the measured time.
            var sw = System.Diagnostics.Stopwatch.StartNew();
            var response = HttpRequest.Instance.Post<T>(url, data, authorization, timeoutMs);
            sw.Stop();

            // Logs the full body plus transport details, which helps tell a server error status
            // apart from a connection-level ErrorMessage.
            _logger.Debug($"POST response: {response.Content}. " +
                          $"[Satus: {response.StatusCode}, Error: '{response.ErrorMessage}', " +
                          $"StatusDescription: {response.StatusDescription}, Encoding: {response.ContentEncoding}]");
            // Rounded to two decimals, so an elapsed 1.23456 s is logged as 1.23 sec.
            _logger.Debug($"POST Request time spend: {Math.Round(sw.Elapsed.TotalSeconds, 2)} sec");
            return response;
        }

        /// <summary>
        /// The token is read synchronously before the await, so a refresh made by another caller
        /// mid-flight does not change this request.
        /// </summary>
        private async Task<RestResponse<T>> SendPostRequestAsync<T>(string endpointRoute, object data, int? timeoutMs)
        {
            string url = "https://" + _remoteHostAddress + endpointRoute;
            var authorization = GetAuthToken();
            
            _logger.Debug($"Send POST request: '{url}'");
            _logger.Debug(() => $"POST data: " + data.ToJsonNew());

            var sw = System.Diagnostics.Stopwatch.StartNew();
            // ConfigureAwait(false) resumes the continuation without the caller's synchronization
            // context.
            var response = await HttpRequest.Instance.PostAsync<T>(url, data, authorization, timeoutMs).ConfigureAwait(false);
            sw.Stop();

            _logger.Debug($"POST response: {response.Content}. " +
                          $"[Satus: {response.StatusCode}, Error: '{response.ErrorMessage}', " +
                          $"StatusDescription: {response.StatusDescription}, Encoding: {response.ContentEncoding}]");
            _logger.Debug($"POST Request time spend: {Math.Round(sw.Elapsed.TotalSeconds, 2)} sec");
            return response;
        }

        /// <summary>
        /// Untyped POST. The response is not deserialized and is only returned for status checks or
        /// raw use.
        /// </summary>
        private RestResponse SendPostRequest(string endpointRoute, object data, int? timeoutMs)
        {
            string url = "https://" + _remoteHostAddress + endpointRoute;
            var authorization = GetAuthToken();

            _logger.Debug("Send POST request: '" + url + "'");
            _logger.Debug(() => "POST data: " + data.ToJsonNew());

            var sw = System.Diagnostics.Stopwatch.StartNew();
            var response = HttpRequest.Instance.Post(url, data, authorization, timeoutMs);
            sw.Stop();

            _logger.Debug($"POST response: {response.Content}. " +
                          $"[Satus: {response.StatusCode}, Error: '{response.ErrorMessage}', " +
                          $"StatusDescription: {response.StatusDescription}, Encoding: {response.ContentEncoding}]");
            _logger.Debug($"POST Request time spend: {Math.Round(sw.Elapsed.TotalSeconds, 2)} sec");
            return response;
        }

        /// <summary>
        /// Untyped DELETE that still sends a serialized body, as the other verbs do.
        /// </summary>
        private RestResponse SendDeleteRequest(string endpointRoute, object data, int? timeoutMs)
        {
            string url = "https://" + _remoteHostAddress + endpointRoute;
            var authorization = GetAuthToken();

            _logger.Debug("Send DELETE request: '" + url + "'");
            _logger.Debug(() => "DELETE data: " + data.ToJsonNew());

            var sw = System.Diagnostics.Stopwatch.StartNew();
            var response = HttpRequest.Instance.Delete(url, data, authorization, timeoutMs);
            sw.Stop();

            _logger.Debug($"DELETE response: {response.Content}. " +
                          $"[Satus: {response.StatusCode}, Error: '{response.ErrorMessage}', " +
                          $"StatusDescription: {response.StatusDescription}, Encoding: {response.ContentEncoding}]");
            _logger.Debug($"DELETE Request time spend: {Math.Round(sw.Elapsed.TotalSeconds, 2)} sec");
            return response;
        }

        private RestResponse<T> SendDeleteRequest<T>(string endpointRoute, object data, int? timeoutMs)
        {
            string url = "https://" + _remoteHostAddress + endpointRoute;
            var authorization = GetAuthToken();

            _logger.Debug($"Send DELETE request: '{url}'");
            _logger.Debug(() => $"DELETE data: {data.ToJsonNew()}");

            var sw = System.Diagnostics.Stopwatch.StartNew();
            var response = HttpRequest.Instance.Delete<T>(url, data, authorization, timeoutMs);
            sw.Stop();

            _logger.Debug($"DELETE response: {response.Content}. " +
                          $"[Satus: {response.StatusCode}, Error: '{response.ErrorMessage}', " +
                          $"StatusDescription: {response.StatusDescription}, Encoding: {response.ContentEncoding}]");
            _logger.Debug($"DELETE Request time spend: {Math.Round(sw.Elapsed.TotalSeconds, 2)} sec");
            return response;
        }

        /// <summary>
        /// PATCH follows the same pattern of URL building, token, timing and logging as the other
        /// verbs.
        /// </summary>
        private RestResponse SendPatchRequest(string endpointRoute, object data, int? timeoutMs)
        {
            string url = "https://" + _remoteHostAddress + endpointRoute;
            var authorization = GetAuthToken();
            
            _logger.Debug("Send PATCH request: '" + url + "'");
            _logger.Debug(() => "PATCH data: " + data.ToJsonNew());

            var sw = System.Diagnostics.Stopwatch.StartNew();
            var response = HttpRequest.Instance.Patch(url, data, authorization, timeoutMs);
            sw.Stop();

            _logger.Debug($"PATCH response: {response.Content}. " +
                          $"[Satus: {response.StatusCode}, Error: '{response.ErrorMessage}', " +
                          $"StatusDescription: {response.StatusDescription}, Encoding: {response.ContentEncoding}]");
            _logger.Debug($"PATCH Request time spend: {Math.Round(sw.Elapsed.TotalSeconds, 2)} sec");
            return response;
        }

        /// <summary>
        /// Typed PUT. HttpRequest deserializes the body into T and exposes it as the response's
        /// Data.
        /// </summary>
        private RestResponse<T> SendPutRequest<T>(string endpointRoute, object data, int? timeoutMs)
        {
            string url = "https://" + _remoteHostAddress + endpointRoute;
            var authorization = GetAuthToken();

            _logger.Debug($"Send PUT request: '{url}'");
            _logger.Debug(() => $"PUT data: {data.ToJsonNew()}");

            var sw = System.Diagnostics.Stopwatch.StartNew();
            var response = HttpRequest.Instance.Put<T>(url, data, authorization, timeoutMs);
            sw.Stop();

            _logger.Debug($"PUT response: {response.Content}. " +
                          $"[Satus: {response.StatusCode}, Error: '{response.ErrorMessage}', " +
                          $"StatusDescription: {response.StatusDescription}, Encoding: {response.ContentEncoding}]");
            _logger.Debug($"PUT Request time spend: {Math.Round(sw.Elapsed.TotalSeconds, 2)} sec");
            return response;
        }

        /// <summary>
        /// Untyped PUT, the sender behind the raw PUT command.
        /// </summary>
        private RestResponse SendPutRequest(string endpointRoute, object data, int? timeoutMs)
        {
            string url = "https://" + _remoteHostAddress + endpointRoute;
            var authorization = GetAuthToken();

            _logger.Debug("Send PUT request: '" + url + "'");
            _logger.Debug(() => "PUT data: " + data.ToJsonNew());

            var sw = System.Diagnostics.Stopwatch.StartNew();
            var response = HttpRequest.Instance.Put(url, data, authorization, timeoutMs);
            sw.Stop();

            _logger.Debug($"PUT response: {response.Content}. " +
                          $"[Satus: {response.StatusCode}, Error: '{response.ErrorMessage}', " +
                          $"StatusDescription: {response.StatusDescription}, Encoding: {response.ContentEncoding}]");
            _logger.Debug($"PUT Request time spend: {Math.Round(sw.Elapsed.TotalSeconds, 2)} sec");
            return response;
        }

        //  GET
        private RestResponse<T> SendGetRequest<T>(string endpointRoute, int? timeoutMs)
        {
            // Rebuilt on every call, together with the token. This is why re-invoking the lambda
            // after a refresh sends the new token.
            string path = "https://" + _remoteHostAddress + endpointRoute;
            string authorization = GetAuthToken();


            _logger.Debug($"Send GET request: '{path}'");

            var sw = System.Diagnostics.Stopwatch.StartNew();
            var response = HttpRequest.Instance.Get<T>(path, authorization, timeoutMs);
            sw.Stop();

            // Only the content length is logged for GET, not the body. The null-conditional guards
            // against a response that carries no content.
            _logger.Debug($"GET response: Length: {response.Content?.Length}. " +
                          $"[Satus: {response.StatusCode}, Error: '{response.ErrorMessage}', " +
                          $"StatusDescription: {response.StatusDescription}, Encoding: {response.ContentEncoding}]");
            _logger.Debug($"GET Request time spend: {Math.Round(sw.Elapsed.TotalSeconds, 2)} sec");
            return response;
        }

        /// <summary>
        /// Async typed GET sender, awaited by the async request executor.
        /// </summary>
        private async Task<RestResponse<T>> SendGetRequestAsync<T>(string endpointRoute, int? timeoutMs)
        {
            string path = "https://" + _remoteHostAddress + endpointRoute;
            string authorization = GetAuthToken();

            _logger.Debug($"Send GET request: '{path}'");

            var sw = System.Diagnostics.Stopwatch.StartNew();
            var response = await HttpRequest.Instance.GetAsync<T>(path, authorization, timeoutMs).ConfigureAwait(false);
            sw.Stop();

            _logger.Debug($"GET response: Length: {response.Content?.Length}. " +
                          $"[Satus: {response.StatusCode}, Error: '{response.ErrorMessage}', " +
                          $"StatusDescription: {response.StatusDescription}, Encoding: {response.ContentEncoding}]");
            _logger.Debug($"GET Request time spend: {Math.Round(sw.Elapsed.TotalSeconds, 2)} sec");
            return response;
        }

        /// <summary>
        /// Untyped GET sender used by the raw GET command.
        /// </summary>
        private RestResponse SendGetRequest(string endpointRoute, int? timeoutMs)
        {
            string path = "https://" + _remoteHostAddress + endpointRoute;
            string authorization = GetAuthToken();

            _logger.Debug("Send GET request: '" + path + "'");

            var sw = System.Diagnostics.Stopwatch.StartNew();
            var response = HttpRequest.Instance.Get(path, authorization, timeoutMs);
            sw.Stop();

            _logger.Debug($"GET response: Length: {response.Content?.Length}. " +
                          $"[Satus: {response.StatusCode}, Error: '{response.ErrorMessage}', " +
                          $"StatusDescription: {response.StatusDescription}, Encoding: {response.ContentEncoding}]");
            _logger.Debug($"GET Request time spend: {Math.Round(sw.Elapsed.TotalSeconds, 2)} sec");
            return response;
        }
        #endregion

        private string GetAuthToken()
        {
            // Reads the generator's current token each time instead of caching it here, so
            // RefreshToken takes effect on the next send.
            return _authTokenGenerator.Token;
        }

        #region PROCESS_RESPONSE
        /// <summary>
        /// Runs the request, gives it one chance to recover from a 401, validates the status, then
        /// unwraps the body.
        /// </summary>
        private T ExecuteRequest<T>(Func<RestResponse<T>> request)
        {
            _logger.Trace(() => "Send request.");

            var response = request.Invoke();

            // Any status other than 401 passes through unchanged. A 401 triggers a token refresh
            // and exactly one repeat, whose result replaces this response.
            response = UnauthorizedResponseHandler(response, request);

            // This runs after the retry, so a repeated 401 is no longer retried and is mapped to
            // an exception instead.
            HandleResponseErrors(response);

            // The body only reaches callers once the status checks above have passed.
            return response.Data;
        }

        /// <summary>
        /// Same flow as the synchronous typed executor, but the send and the retry are both
        /// awaited.
        /// </summary>
        private async Task<T> ExecuteRequestAsync<T>(Func<Task<RestResponse<T>>> request)
        {
            _logger.Trace(() => "Send request.");

            var response = await request.Invoke().ConfigureAwait(false);

            response = await UnauthorizedResponseHandlerAsync(response, request).ConfigureAwait(false);

            HandleResponseErrors(response);

            return response.Data;
        }

        /// <summary>
        /// Used by the void commands, where the only outcome is success or an exception.
        /// </summary>
        private void ExecuteRequest(Func<RestResponse> request)
        {
            _logger.Trace(() => "Send request.");

            var response = request.Invoke();

            response = UnauthorizedResponseHandler(response, request);

            HandleResponseErrors(response);
        }

        /// <summary>
        /// Same checks as the other executors, but it returns the whole response instead of its
        /// Data.
        /// </summary>
        private RestResponse ExecuteRequestRaw(Func<RestResponse> request)
        {
            _logger.Trace(() => "Send request.");

            var response = request.Invoke();

            response = UnauthorizedResponseHandler(response, request);

            HandleResponseErrors(response);
            
            return response;
        }

        /// <summary>
        /// Takes the original lambda instead of a prebuilt request, so invoking it again rebuilds
        /// the URL and re-reads the token.
        /// </summary>
        private RestResponse<T> UnauthorizedResponseHandler<T>(RestResponse<T> response, Func<RestResponse<T>> sourceRequest)
        {
            _logger.Trace($"Checking response to an unauthorized result.");

            // Only 401 leads to a retry. A 403 goes straight to error handling and becomes an
            // InvalidCredentialException there.
            if (response.StatusCode != System.Net.HttpStatusCode.Unauthorized)
            {
                return response;
            }

            _logger.Info($"Start processing an unauthorized result. [Response uri: {response.ResponseUri}]");
            
            // The refresh must happen before the repeat, because the repeated lambda picks up the
            // token through GetAuthToken.
            _authTokenGenerator.RefreshToken();

            _logger.Info("Repeat request with new token.");

            // The repeated response is returned as-is, without a second 401 check, which keeps the
            // retry count at one.
            return sourceRequest.Invoke();

        }

        /// <summary>
        /// Async twin of the retry handler. The refresh is still called synchronously before the
        /// repeat is awaited.
        /// </summary>
        private async Task<RestResponse<T>> UnauthorizedResponseHandlerAsync<T>(RestResponse<T> response, Func<Task<RestResponse<T>>> sourceRequest)
        {
            _logger.Trace($"Checking response to an unauthorized result.");

            if (response.StatusCode != System.Net.HttpStatusCode.Unauthorized)
            {
                return response;
            }

            _logger.Info($"Start processing an unauthorized result. [Response uri: {response.ResponseUri}]");

            // Refreshes the shared generator, so concurrent requests on this instance also start
            // using the new token.
            _authTokenGenerator.RefreshToken();

            _logger.Info("Repeat request with new token.");


            return await sourceRequest.Invoke().ConfigureAwait(false);

        }

        /// <summary>
        /// Untyped retry handler behind the void and raw executors, with the same single-repeat
        /// rule.
        /// </summary>
        private RestResponse UnauthorizedResponseHandler(RestResponse response, Func<RestResponse> sourceRequest)
        {
            _logger.Trace($"Checking response to an unauthorized result.");

            if (response.StatusCode != System.Net.HttpStatusCode.Unauthorized)
            {
                return response;
            }

            _logger.Info($"Start processing an unauthorized result. [Response uri: {response.ResponseUri}]");
            
            _authTokenGenerator.RefreshToken();

            _logger.Info($"Repeat request with new token.");

            return sourceRequest.Invoke();
        }

        /// <summary>
        /// The success set is 200, 201, 202 and 204. Every other code, including redirects and 0
        /// for a transport failure, goes to ThrowResultException.
        /// </summary>
        private void HandleResponseErrors(RestResponse response)
        {
            _logger.Trace($"Checking response to error result. Status code: {response.StatusCode}");
            
            bool isOk = response.StatusCode == HttpStatusCode.OK
                     || response.StatusCode == HttpStatusCode.Created
                     || response.StatusCode == HttpStatusCode.Accepted
                     || response.StatusCode == HttpStatusCode.NoContent;

            if (isOk)
            {
                return;
            }

            // Never returns normally: every path through ThrowResultException ends in a throw.
            ThrowResultException(response);
        }

        /// <summary>
        /// Maps the exception built for the response into the types callers see: a credential
        /// failure, a timeout, or the built exception itself.
        /// </summary>
        private void ThrowResultException(RestResponse response)
        {
            _logger.Info("Throw respose exception: " + response.ErrorMessage);

            // May throw on its own for a 400 with a body, in which case the checks below are
            // skipped.
            var exception = RetrieveInnerException(response);
            // InvalidCredentialException derives from AuthenticationException, so the exclusion
            // keeps a 403 as InvalidCredentialException. Only a 401 that survived the retry
            // becomes WrongCredentialsException.
            if (exception is AuthenticationException and not InvalidCredentialException)
            {
                throw new WrongCredentialsException();
            }
            // Covers both a transport timeout reported as a WebException and an HTTP 408. The
            // timeout is rethrown with the built exception's message.
            if ((exception as WebException)?.Status == WebExceptionStatus.Timeout
                || response.StatusCode == HttpStatusCode.RequestTimeout)
            {
                throw new TimeoutException(exception.Message);
            }

            // Everything else is thrown as built, for example a ClientResponseException carrying
            // the status and body.
            throw exception;
        }

        /// <summary>
        /// Builds the exception for a failed response. It is chosen first by whether the server
        /// answered (Completed), and otherwise by the transport status and the ErrorException
        /// chain.
        /// </summary>
        private Exception RetrieveInnerException(RestResponse response)
        {
            var exception = response.ErrorException;
            // Completed means an HTTP status was received. The mapping therefore depends on the
            // code, and ErrorException is kept as the inner cause.
            if (response.ResponseStatus == ResponseStatus.Completed)
            {
                Exception ex;
                switch (response.StatusCode)
                {
                    // A 401 that reaches this point has already been retried once with a fresh
                    // token.
                    case HttpStatusCode.Unauthorized:
                        ex = new AuthenticationException(
                                            "Request execution error. The user has not been authenticated.", exception);
                        break;

                    // A 403 means the token was accepted but lacks permission, so it is kept apart
                    // from the authentication failure.
                    case HttpStatusCode.Forbidden:
                        ex = new InvalidCredentialException(
                                        "Request execution error. The user does not have enough permissions.", exception);
                        break;

                    // The message may be null when no transport exception exists. The
                    // ErrorException, if any, is kept as the inner exception.
                    case HttpStatusCode.RequestTimeout:
                        ex = new TimeoutException(exception?.Message, exception);
                        break;

                    // Keeps the status code and body, with null content replaced by an empty
                    // string, so callers can inspect the server's reply.
                    default:
                        ex = new ClientResponseException(
                                                    response.StatusCode,
                                                    response.Content ?? string.Empty,
                                                    $"Request execution error. Status code: {response.StatusCode}",
                                                    exception);
                        break;
                }

                return ex;
            }

            // The client-side timeout was reached before any status arrived.
            if (response.ResponseStatus == ResponseStatus.TimedOut)
            {
                return new TimeoutException("Request timeout error.", exception);
            }

            // Throws straight away with the response body as the message instead of returning, so
            // a 400 with content skips the mapping in ThrowResultException.
            if (response.ResponseStatus == ResponseStatus.Error
                && response.StatusCode == HttpStatusCode.BadRequest
                && !string.IsNullOrEmpty(response.Content))
            {
                throw new Exception(response.Content);
            }


            // Without a status, the innermost transport exception is used, for example a socket
            // error under an HttpRequestException, after each level's message is logged.
            if (exception is not null)
            {
                _logger.Debug("Response exception message: " + exception.Message);
                while(exception?.InnerException != null)
                {
                    exception = exception.InnerException;
                    _logger.Debug("Inner exception message: " + exception.Message);
                }

                return exception;
            }
            else
            {
                // Fallback when there is neither a usable status nor an ErrorException, so the
                // caller still receives something to throw.
                exception = new Exception("Response got no successfull status");
                _logger.Debug(exception.Message);
                return exception;
            }
        }
        #endregion
    }

    
}
