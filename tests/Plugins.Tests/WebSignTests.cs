/*
 * Tests the WebSign plug-in's helpers: ExecuteAuthorizedRequest against a loopback HttpListener
 * answering with scripted status codes, GetErrorMessage on several error bodies, and a
 * UserEncrypt/UserDecrypt round trip.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using EVVALOR.Concord.WebSign.plugin;
using RestSharp;
using Xunit;
using WebSignRequests = EVVALOR.Concord.WebSign.plugin.RestClientExtensions;

namespace Plugins.Tests
{
    public class WebSignTests
    {
        [Fact]
        public async Task ExecuteAuthorizedRequest_FetchesATokenOnlyWhenNoneIsCachedOrItIsRefused()
        {
            // Starting a TcpListener on port 0 finds a free port, which is released at once so
            // HttpListener can take it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var address = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
            probe.Stop();
            var server = new HttpListener();
            server.Prefixes.Add(address);
            server.Start();
            // The server answers the requests in turn with these codes and keeps their tokens.
            var codes = new Queue<int>(new[] { 200, 200, 401, 200, 401, 401, 200 });
            var tokens = new List<string>();
            var serving = Task.Run(() =>
            {
                while (codes.Count > 0)
                {
                    var context = server.GetContext();
                    tokens.Add(context.Request.Headers["Authorization"]);
                    context.Response.StatusCode = codes.Dequeue();
                    context.Response.Close();
                }
            });
            int fetched = 0;
            var client = new RestClient(address);
            // Each call of the token function returns a new token, t1, t2 and so on, so the
            // recorded headers show when a token was fetched.
            IRestResponse Send() => client.ExecuteAuthorizedRequest(new RestRequest("api/IsAuthorized", Method.GET), () => "t" + ++fetched);
            // The cached token is shared across calls, so it is cleared before the test, between
            // phases and afterwards.
            WebSignRequests.ClearToken();
            try
            {
                Assert.Equal(HttpStatusCode.OK, Send().StatusCode);
                Assert.Equal(HttpStatusCode.OK, Send().StatusCode);
                // This send gets 401 with t1, fetches t2 and retries once with 200; the next gets
                // 401 with t2, fetches t3, and its second 401 is returned without another retry.
                Assert.Equal(HttpStatusCode.OK, Send().StatusCode);
                Assert.Equal(HttpStatusCode.Unauthorized, Send().StatusCode);
                WebSignRequests.ClearToken();
                Assert.Equal(HttpStatusCode.OK, Send().StatusCode);

                // The server loop ends only after all seven codes are used, so finishing within
                // five seconds shows exactly seven requests came.
                Assert.Same(serving, await Task.WhenAny(serving, Task.Delay(5000)));
                Assert.Equal(new[] { "Bearer t1", "Bearer t1", "Bearer t1", "Bearer t2", "Bearer t2", "Bearer t3", "Bearer t4" }, tokens);
            }
            finally
            {
                WebSignRequests.ClearToken();
                server.Close();
            }
        }

        [Theory]
        [InlineData("{\"error\":\"e\",\"error_description\":\"described\",\"Message\":\"m\"}", "described")]
        [InlineData("{\"error\":\"e\",\"Message\":\"message\"}", "message")]
        [InlineData("{\"error\":\"invalid_grant\"}", "invalid_grant")]
        [InlineData("<html>Bad Request</html>", "Unknown error, response status: Bad Request")]
        public void GetErrorMessage_PrefersTheMostSpecificField(string body, string expected)
        {
            // error_description wins over Message and error, Message wins over error, and a body
            // that is not JSON falls back to the status description.
            var response = new RestResponse
            {
                ResponseStatus = ResponseStatus.Completed,
                StatusCode = HttpStatusCode.BadRequest,
                StatusDescription = "Bad Request",
                Content = body
            };

            Assert.Equal(expected, response.GetErrorMessage());
        }

        [Fact]
        public void UserDecrypt_GivesBackTheEncryptedPassword()
        {
            // DataProtectionScope.CurrentUser ties the result to the Windows user running the
            // test; the non-ASCII letter checks the UTF-8 round trip.
            var encrypted = Extensions.UserEncrypt("p@ss wörd");

            Assert.NotEqual("p@ss wörd", encrypted);
            Assert.Equal("p@ss wörd", Extensions.UserDecrypt(encrypted));
        }
    }
}
