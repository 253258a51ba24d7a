/*
 * Checks the low-level host client against the shared fixture: each HTTP verb, the bearer token it
 * sends, refreshing a refused token, and how error statuses become exceptions. Tokens supplies the
 * token text and counts refreshes, which lets the tests see how often the client asked for a new
 * token. Requests recorded by the fixture are read back by path to check method, authorization
 * header and body.
 */
using System.Net;
using System.Security.Authentication;
using LanroLia.Common.Response;
using RemoteNodeClient.Exceptions;
using VSA.InterfaceProvider.Rest.Api.Models.Appliance;

namespace BackEnd.Tests.RemoteNodeClient
{
    [Collection("partner-node")]
    public class RemoteHostClientTests(PartnerNodeFixture node)
    {
        [Fact]
        public void FourVerbsCarryTheCallersTokenAndBody()
        {
            foreach (var method in new[] { "GET", "POST", "PUT", "DELETE" })
            {
                node.Answer(method, "api/v1/verbs", new { version = method });
            }
            var host = node.Host();
            var removal = new DeleteAppliance { ApplianceId = "a1" };

            Assert.Equal("GET", host.ExecuteGetCommand<EnvironmentVmInfo>("/api/v1/verbs", 5000).Version);
            host.ExecutePostCommand("/api/v1/verbs", removal, 5000);
            Assert.Equal("PUT", host.ExecutePutCommand<EnvironmentVmInfo>("/api/v1/verbs", removal, 5000).Version);
            host.ExecuteDeleteCommand("/api/v1/verbs", removal, 5000);

            var requests = node.Requests("/api/v1/verbs");
            Assert.Equal(new[] { "GET", "POST", "PUT", "DELETE" }, requests.Select(r => (string)r["method"]));
            Assert.All(requests, r => Assert.Equal("Bearer " + PartnerNodeFixture.Token, (string)r["authorization"]));
            // GET carries no body, so only the other three requests are checked for the serialized
            // removal, in camelCase.
            Assert.All(requests.Skip(1), r => Assert.Equal("{\"applianceId\":\"a1\"}", (string)r["body"]));
        }

        [Fact]
        public async Task RefusedTokenIsRefreshedAndTheRequestRepeatedOnce()
        {
            node.Answer("GET", "api/v1/refresh", new { version = "2.7" });
            var tokens = new Tokens("stale", PartnerNodeFixture.Token);

            // The fixture refuses the stale token; the client refreshes once and repeats the
            // request with the new token, as the two recorded headers show.
            var answer = await node.Host(tokens).ExecuteGetCommandAsync<EnvironmentVmInfo>("/api/v1/refresh", 5000);

            Assert.Equal("2.7", answer.Version);
            Assert.Equal(1, tokens.Refreshes);
            Assert.Equal(new[] { "Bearer stale", "Bearer " + PartnerNodeFixture.Token },
                node.Requests("/api/v1/refresh").Select(r => (string)r["authorization"]));
        }

        [Fact]
        public void ErrorStatusesAreMapped()
        {
            var tokens = new Tokens("wrong", "still wrong");
            // Both tokens are refused, so after its single refresh the client gives up with
            // WrongCredentialsException instead of refreshing again.
            Assert.Throws<WrongCredentialsException>(() => node.Host(tokens).ExecuteGetCommandRaw("/api/v1/wrong", 5000));
            Assert.Equal(1, tokens.Refreshes);

            node.Answer("GET", "api/v1/forbidden.403", "{}");
            Assert.Throws<InvalidCredentialException>(() => node.Host().ExecuteGetCommandRaw("/api/v1/forbidden", 5000));

            node.Answer("POST", "api/v1/slow.408", "{}");
            Assert.Throws<TimeoutException>(() => node.Host().ExecutePostCommandRaw("/api/v1/slow", null, 5000));

            node.Answer("DELETE", "api/v1/broken.500", "{\"message\":\"disk busy\"}");
            // Other failing statuses keep the status code and the raw response text.
            var error = Assert.Throws<ClientResponseException>(() => node.Host().ExecuteDeleteCommandRaw("/api/v1/broken", null, 5000));
            Assert.Equal(HttpStatusCode.InternalServerError, error.StatusCode);
            Assert.Equal("{\"message\":\"disk busy\"}", error.Content);
        }
    }
}
