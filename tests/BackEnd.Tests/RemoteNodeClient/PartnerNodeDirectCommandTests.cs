/*
 * Checks three direct commands of the partner node client against the shared fixture. Answers are
 * written per method and route before the calls, and the recorded requests then show the body and
 * method that were sent.
 */
using VSA.InterfaceProvider.Rest.Api.Models.Appliance;
using VSA.InterfaceProvider.Rest.Api.Models.Network.HA;

namespace BackEnd.Tests.RemoteNodeClient
{
    /// <summary>
    /// Shares one fixture with the other classes of the partner-node collection, which xUnit runs
    /// one after another.
    /// </summary>
    [Collection("partner-node")]
    public class PartnerNodeDirectCommandTests(PartnerNodeFixture node)
    {
        [Fact]
        public void DirectCommandsSendAndReadTheirModels()
        {
            // The array of two empty objects must give a count of 2.
            node.Answer("POST", "api/v1/network/ha/validateLocalNetworkConfig", "[{},{}]");
            node.Answer("POST", "api/v1/storage/nodes/joinPartnerToken", "{}");
            node.Answer("DELETE", "api/v1/storage/nodes/a1/remove", "{}");
            var client = node.Client();

            Assert.Equal(2, client.ValidateLocalNetwork("n1", new HaNetworksValidationConfig()).Count());
            Assert.NotNull(client.GetJoinToken("p2"));
            client.DeleteAppliance(new DeleteAppliance { ApplianceId = "a1" });

            // Last() picks the newest request, since the shared log may hold ones from other
            // tests.
            Assert.Equal("{\"partnerId\":\"p2\"}", (string)node.Requests("/api/v1/storage/nodes/joinPartnerToken").Last()["body"]);
            Assert.Equal("DELETE", (string)node.Requests("/api/v1/storage/nodes/a1/remove").Last()["method"]);
        }
    }
}
