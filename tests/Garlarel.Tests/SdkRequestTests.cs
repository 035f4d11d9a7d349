/*
 * Checks GarlarelRequest's retries and error handling without a server. FakeHandler counts calls
 * and returns or throws whatever its Answer gives, behind an HttpClient based at localhost.
 * Request builds a GET whose retry delay is zero, so the retries add no wait. Each test sets one
 * response and checks the value, or the SDKException fields, that come out. The last tests check
 * the Language header that GarlarelClient adds and plain JSON reading.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Garlarel.SDK;
using Garlarel.SDK.Exceptions;
using Garlarel.SDK.Exceptions.Requests;
using Newtonsoft.Json;
using Xunit;

namespace Garlarel.Tests
{
    public class SdkRequestTests
    {
        class FakeHandler : HttpMessageHandler
        {
            public int Calls;
            public Func<HttpResponseMessage> Answer;
            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                // Calls counts every attempt, retries included. When Answer throws, the exception
                // leaves SendAsync directly, which the request sees as a lost connection.
                Calls++;
                return Task.FromResult(Answer());
            }
        }

        static (GarlarelRequest, FakeHandler) Request(Func<HttpResponseMessage> answer)
        {
            var handler = new FakeHandler { Answer = answer };
            var client = new HttpClient(handler) { BaseAddress = new Uri("http://localhost") };
            return (new GarlarelRequest(client, HttpMethod.Get, "/api/x", new JsonSerializer()).WithRetryDelay(0), handler);
        }

        static HttpResponseMessage Status(HttpStatusCode code, string body) => new HttpResponseMessage(code) { Content = new StringContent(body) };

        [Fact]
        public async Task A_lost_connection_is_retried_then_reported()
        {
            var (request, handler) = Request(() => throw new HttpRequestException("down"));
            // A retry count of 2 means three calls in all, the first try plus two retries, before
            // NoConnectionOnRequestException.
            await Assert.ThrowsAsync<NoConnectionOnRequestException>(() => request.WithRetryCount(2).SendAsync<int>());
            Assert.Equal(3, handler.Calls);

            var calls = 0;
            // Only the first call fails, so the default retry setting reaches the second call,
            // which returns 5.
            var (flaky, _) = Request(() => ++calls == 1 ? throw new HttpRequestException("down") : Status(HttpStatusCode.OK, "5"));
            Assert.Equal(5, await flaky.SendAsync<int>());
        }

        [Fact]
        public async Task An_error_status_gives_the_fallback_value_else_the_error_sent()
        {
            var (withFallback, _) = Request(() => Status(HttpStatusCode.InternalServerError, "x"));
            // With a fallback set, an error status gives 7 instead of throwing.
            Assert.Equal(7, await withFallback.WithFallbackValue(7).SendAsync<int>());

            var (request, _) = Request(() => Status(HttpStatusCode.BadRequest, "{\"error\":\"invalid_grant\",\"description\":\"Mauvais mot de passe\"}"));
            // A JSON error body fills Error and Description.
            var error = await Assert.ThrowsAsync<SDKException>(() => request.SendAsync<int>());
            Assert.Equal("invalid_grant", error.Error);
            Assert.Equal("Mauvais mot de passe", error.Description);

            var (unreadable, _) = Request(() => Status(HttpStatusCode.BadGateway, "<html>gateway</html>"));
            // A body that is not JSON gives Error "Unhandled", with the status and the raw body as
            // Description.
            var unhandled = await Assert.ThrowsAsync<SDKException>(() => unreadable.SendAsync<int>());
            Assert.Equal("Unhandled", unhandled.Error);
            Assert.Equal(HttpStatusCode.BadGateway, unhandled.HttpStatusCode);
            Assert.Equal("<html>gateway</html>", unhandled.Description);

            var (empty, _) = Request(() => Status(HttpStatusCode.InternalServerError, ""));
            // An empty body still gives an SDKException that carries the status.
            Assert.Equal(HttpStatusCode.InternalServerError, (await Assert.ThrowsAsync<SDKException>(() => empty.SendAsync<int>())).HttpStatusCode);
        }

        [Fact]
        public async Task Only_the_status_is_read_when_asked()
        {
            var (ok, _) = Request(() => Status(HttpStatusCode.OK, "not json"));
            // The body is not parsed, so "not json" still gives true, and a 401 gives false rather
            // than an exception.
            Assert.True(await ok.OnlyCheckIfSuccessfulStatusCode().SendAsync<bool>());
            var (refused, _) = Request(() => Status(HttpStatusCode.Unauthorized, ""));
            Assert.False(await refused.OnlyCheckIfSuccessfulStatusCode().SendAsync<bool>());
        }

        [Fact]
        public void The_language_asked_is_sent_with_each_request()
        {
            Assert.Equal("nl", Assert.Single(new GarlarelClient("nl").HttpClient.DefaultRequestHeaders.GetValues("Language")));
            // An empty language adds no Language header.
            Assert.False(new GarlarelClient("").HttpClient.DefaultRequestHeaders.Contains("Language"));
        }

        [Fact]
        public async Task A_success_is_read_as_json()
        {
            var (request, _) = Request(() => Status(HttpStatusCode.OK, "[1,2,3]"));
            Assert.Equal(new[] { 1, 2, 3 }, await request.SendAsync<int[]>());
        }
    }
}
