/*
 * Checks that the partner-node client turns canned JSON answers from the shared fixture into typed
 * results and builds the expected request paths. Each test registers an answer for a method and
 * route with Answer, calls the client, then reads the recorded requests back through Requests,
 * whose entries are keyed by names such as path. The fixture is shared by the partner-node
 * collection, so the tests look at the last matching request rather than assuming it is the only
 * one.
 */
using VSA.InterfaceProvider.Rest.Api.Models.Events;

namespace BackEnd.Tests.RemoteNodeClient
{
    [Collection("partner-node")]
    public class PartnerNodeReadTests(PartnerNodeFixture node)
    {
        [Fact]
        public async Task CollectionGivesItsRows()
        {
            node.Answer("GET", "api/v1/managedAppliances", new { rows = new[] { new { id = "n1" }, new { id = "n2" } }, allElementsCount = 2 });

            var nodes = await node.Client().GetStorageNodesAsync(includeNetworkAdapters: true);

            Assert.Equal(new[] { "n1", "n2" }, nodes.Select(n => n.Id));
            // The boolean arguments appear in the query as True and False, and the one not passed
            // is still sent with its false value.
            Assert.Equal("/api/v1/managedAppliances?includeNetworkAdapters=True&includeSshInfo=False",
                (string)node.Requests("/api/v1/managedAppliances").Last()["path"]);
        }

        [Fact]
        public async Task PageGivesItsRowsAndPaging()
        {
            node.Answer("GET", "api/v1/events/pages",
                new { rows = new[] { new { id = "e1" } }, allElementsCount = 1, pageSize = 10, pageNumber = 2, totalRowCount = 11 });

            var page = await node.Client().GetEventsAsync(new PaginationParams { PageNumber = 2, PageSize = 10, Order = "desc" }, "n1");

            Assert.Equal("e1", page.Collection.Single().Id);
            Assert.Equal((10, 2, 11), (page.PageSize, page.PageNumber, page.TotalRowCount));
            Assert.Equal("/api/v1/events/pages?PageSize=10&PageNumber=2&Order=desc&NodeId=n1",
                (string)node.Requests("/api/v1/events/pages").Last()["path"]);
        }

        [Fact]
        public async Task SingleObjectIsRead()
        {
            node.Answer("GET", "api/v1", new { version = "2.7.4482", build = "7103", buildDate = "2026-12-01" });

            var environment = await node.Client().GetEnvironmentInfo();

            Assert.Equal(("2.7.4482", "7103", "2026-12-01"), (environment.Version, environment.Build, environment.BuildDate));
        }

        [Fact]
        public async Task MissingNodeIsAnError()
        {
            node.Answer("GET", "api/v1/managedAppliances", new { rows = new[] { new { id = "n1" } }, allElementsCount = 1 });

            var error = await Assert.ThrowsAsync<Exception>(() => node.Client().GetStorageNodeAsync("n9"));

            Assert.Equal("Cannot get remote node with ID 'n9'", error.Message);
        }
    }
}
