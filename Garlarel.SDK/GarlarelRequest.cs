/*
 * Sends one configured HTTP call and turns its response into a typed result, an SDKException, or
 * one of the Requests connection exceptions. Callers chain the With... setters and
 * OnlyCheckIfSuccessfulStatusCode to set state on the instance, then await SendAsync. When the
 * transport fails, SendAsync hands off to SendRetry, which waits, decrements the shared retry
 * counter and calls SendAsync again. The two recurse until a response arrives or the counter runs
 * out. Error bodies go through DeserializeSDKExceptionAsync, which reuses DeserializeJson and
 * falls back to the raw text.
 */
using System;
using System.Runtime.ExceptionServices;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Garlarel.SDK.Exceptions;
using Garlarel.SDK.Exceptions.Requests;

namespace Garlarel.SDK
{
    public class GarlarelRequest
    {
        private readonly HttpClient _httpClient;
        private readonly HttpMethod _httpMethod;
        private readonly string _uri;
        private readonly JsonSerializer _jsonSerializer;
        /// <summary>
        /// Becomes the body of the request; null sends no body.
        /// </summary>
        private HttpContent _httpContent;

        /// <summary>
        /// When set, SendAsync returns only the success flag and ignores both the body and the
        /// fallback value.
        /// </summary>
        private bool _getOnlySuccessfulStatusCode;
        private object _fallBackValue;

        /// <summary>
        /// Counts remaining retries, not attempts. SendRetry decrements it and nothing resets it,
        /// so with the default of 3 one SendAsync can make up to 4 attempts, and later calls on the
        /// same instance get only what is left.
        /// </summary>
        private int _retryCount = 3;
        private int _retryDelayInMs = 1000;

        public GarlarelRequest(HttpClient httpClient, HttpMethod httpMethod, string uri, JsonSerializer jsonSerializer)
        {
            _httpClient = httpClient;
            _httpMethod = httpMethod;
            _uri = uri;
            _jsonSerializer = jsonSerializer;
        }

        public async Task<T> SendAsync<T> (CancellationToken cancellationToken = default(CancellationToken))
        {
            using (var request = new HttpRequestMessage(_httpMethod, _uri))
            {
                request.Content = _httpContent;
                try 
                {
                    // ResponseContentRead buffers the whole body before SendAsync returns, so the
                    // readers below work on content that is already loaded.
                    using (var response = await _httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead, cancellationToken)) 
                    {
                        // Checked first, so it wins over both deserialization and the fallback. T
                        // must be bool, or the cast throws InvalidCastException.
                        if (_getOnlySuccessfulStatusCode)
                        {
                            return (T) (object) response.IsSuccessStatusCode;
                        }                     
                        else if (response.IsSuccessStatusCode) 
                        {
                            return await DeserializeJson<T>(response);
                        }
                        else if (_fallBackValue != null)
                        {
                            return (T) _fallBackValue;
                        }
                        else
                        {
                            // The SDKException thrown here is caught by the general catch below.
                            // Its type name matches none of the checks there, so it is rethrown
                            // unchanged and API errors are never retried.
                            throw await DeserializeSDKExceptionAsync(response);
                        }
                    }
                }
                catch (HttpRequestException httpRequestException)
                {
                    // HttpClient reports DNS and connection failures as HttpRequestException. They
                    // are retried first and mapped to NoConnectionOnRequestException only once the
                    // retries are used up.
                    if (CanRetry()) return await SendRetry<T>(cancellationToken);
                    throw new NoConnectionOnRequestException();
                }
                catch (System.InvalidOperationException invalidOperationException) 
                {
                    if (CanRetry()) return await SendRetry<T>(cancellationToken);
                    throw new LostConnectionOnRequestException();
                }
                catch (System.Exception ex)
                {
                    // Platform exceptions are matched by their full type name as a string, not by
                    // type. Anything unmatched, including SDKException and cancellation, is
                    // rethrown with its original stack trace through ExceptionDispatchInfo and
                    // never reaches the retry below.
                    var exceptionTypeFullName = ex.GetType().FullName;

                    Exception exception = null;
                    if (string.Equals(exceptionTypeFullName, "Java.Net.UnknownHostException"))
                        exception = new NoConnectionOnRequestException();
                    else if (string.Equals(exceptionTypeFullName, "Javax.Net.Ssl.SSLException"))
                        exception = new LostConnectionOnRequestException();
                    else if (string.Equals(exceptionTypeFullName, "Java.Net.SocketException"))
                        exception = new IOSocketException();
                    else if (string.Equals(exceptionTypeFullName, "Java.IO.IOException"))
                        exception = new NoConnectionOnRequestException();
                    else
                        ExceptionDispatchInfo.Capture(ex).Throw();
                    
                    if (CanRetry()) return await SendRetry<T>(cancellationToken);
                    throw exception;
                }
            }
        }

        /// <summary>
        /// Re-checks the counter, decrements it, waits _retryDelayInMs and then re-enters
        /// SendAsync. For example, with a count of 3 and a delay of 1000 ms, three failures add
        /// three one-second waits. A cancelled token ends the wait by throwing.
        /// </summary>
        private async Task<T> SendRetry<T>(CancellationToken cancellationToken)
        {
            if (!CanRetry()) 
            {
                return default(T);
            }

            _retryCount--;
            await Task.Delay(_retryDelayInMs, cancellationToken);
            return await this.SendAsync<T>(cancellationToken);
        }

        private async Task<T> DeserializeJson<T>(HttpResponseMessage response) 
        {
            using (Stream stream = await response.Content.ReadAsStreamAsync())
            using (StreamReader streamReader = new StreamReader(stream))
            using (JsonTextReader jsonTextReader = new JsonTextReader(streamReader))
            {
                // A stream that cannot be read yields default(T), which is null for reference
                // types.
                if (!stream.CanRead)
                    return default (T);

                return _jsonSerializer.Deserialize<T>(jsonTextReader);
            }
        }

        private static async Task<string> GetContentStringByStreamAsync (HttpResponseMessage response)
        {
            using (Stream stream = await response.Content.ReadAsStreamAsync())
            using (StreamReader streamReader = new StreamReader(stream))
            {
                if (!stream.CanRead)
                    return null;

                return await streamReader.ReadToEndAsync();
            }
        }
        private async Task<SDKException> DeserializeSDKExceptionAsync(HttpResponseMessage response) 
        {
            SDKException exception;
            try 
            {
                // A body that deserializes to null, such as the JSON literal null, is turned into
                // an exception so that it takes the same fallback path as malformed JSON.
                exception = await DeserializeJson<SDKException>(response) ?? throw new JsonSerializationException("Empty error body");
            }
            catch (Exception e) 
            { 
                // Only this path sets HttpStatusCode, because the JSON path skips that property.
                // Description holds the raw body text.
                exception = new SDKException 
                {
                    Error = "Unhandled",
                    HttpStatusCode = response.StatusCode,
                    Description = await response.Content.ReadAsStringAsync(),
                };
            }

            return exception;
        }

        /// <summary>
        /// A count of zero or below, set through WithRetryCount, turns retrying off.
        /// </summary>
        private bool CanRetry() 
        {
            return _retryCount > 0;
        }

        /// <summary>
        /// Each setter changes this instance and returns it for chaining, so the setting applies to
        /// every later SendAsync on the instance.
        /// </summary>
        public GarlarelRequest WithContent(HttpContent httpContent)
        {
            _httpContent = httpContent;
            return this;
        }

        public GarlarelRequest OnlyCheckIfSuccessfulStatusCode()
        {
            _getOnlySuccessfulStatusCode = true;
            return this;
        }

        public GarlarelRequest WithRetryCount(int retryCount)
        {
            _retryCount = retryCount;
            return this;
        }

        public GarlarelRequest WithRetryDelay(int ms)
        {
            _retryDelayInMs = ms;
            return this;
        }

        public GarlarelRequest WithFallbackValue(object value)
        {
            _fallBackValue = value;
            return this;
        }
    }
}
