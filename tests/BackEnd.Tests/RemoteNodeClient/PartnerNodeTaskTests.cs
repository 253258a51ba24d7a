/*
 * Checks that partner commands which start a remote task wait for that task and report its
 * outcome, and how failures come out as exceptions. AnswerTask pairs a command route that answers
 * with a task id with a task route that answers with a status, so a command call reads the second
 * route until it sees a status it can act on. The pool commands are called without await and hand
 * back the task's id, progress and status once it has finished.
 */
using LanroLia.RemoteAgent.Remote;
using RemoteNodeClient.Exceptions;
using VSA.InterfaceProvider.Rest.Api.Models.Storage;
using VSA.InterfaceProvider.Rest.Api.Models.Storage.Pool;

namespace BackEnd.Tests.RemoteNodeClient
{
    [Collection("partner-node")]
    public class PartnerNodeTaskTests(PartnerNodeFixture node)
    {
        private void AnswerTask(string method, string route, string taskId, string status)
        {
            node.Answer(method, route, new { taskId });
            node.Answer("GET", "api/v1/tasks/" + taskId, new { id = taskId, taskId, status, statusCode = 0, percentComplete = 100 });
        }

        [Fact]
        public void PoolCommandsWaitForTheirTasks()
        {
            AnswerTask("POST", "api/v1/pools", "create-pool", "RanToCompletion");
            AnswerTask("PUT", "api/v1/pools", "edit-pool", "RanToCompletion");
            AnswerTask("DELETE", "api/v1/pools", "delete-pool", "RanToCompletion");
            var client = node.Client();
            var pool = new CreationPoolParamsModel { NodeId = "n1", PoolType = PoolType.Mirror, DisksId = { "d1", "d2" } };

            var created = client.CreatePool(new CreationPoolsParamsModel { Pools = { pool } });
            var edited = client.EditPool(new EditingPoolParams());
            var deleted = client.DeletePool(new DeletePoolParams());

            Assert.Equal(("create-pool", 100, "RanToCompletion"), (created.Id, created.Progress, created.Status));
            Assert.Equal(new[] { "edit-pool", "delete-pool" }, new[] { edited.Id, deleted.Id });
            var requests = node.Requests("/api/v1/");
            Assert.Contains(requests, r => (string)r["method"] == "POST" && (string)r["path"] == "/api/v1/pools"
                && ((string)r["body"]).Contains("\"pools\":[{\"nodeId\":\"n1\",\"poolType\":\"mirror\""));
            // The task routes were read in call order, so each command had finished its task
            // before the next one started.
            Assert.Equal(new[] { "/api/v1/tasks/create-pool", "/api/v1/tasks/edit-pool", "/api/v1/tasks/delete-pool" },
                requests.Where(r => ((string)r["path"]).Contains("-pool")).Select(r => (string)r["path"]));
        }

        [Fact]
        public async Task TaskFailuresAreReported()
        {
            AnswerTask("POST", "api/v1/disks/checkState", "faulted-task", "Faulted");
            Assert.Throws<FailedPartnerTaskException>(() => node.Client().CheckDiskState(new CheckDiskStateParams()));

            AnswerTask("POST", "api/v1/disks/rescan", "endless-task", "Running");
            var tracker = new RemoteTaskTracker(node.Host());
            // With the task stuck at Running, a 1000 ms limit must end in TimeoutException; the
            // range below allows for how many polls fit into that time.
            await Assert.ThrowsAsync<TimeoutException>(() => tracker.ExecutePostTaskAsync("/api/v1/disks/rescan", new RescanDisksParams(), 1000));
            Assert.InRange(node.Requests("/api/v1/tasks/endless-task").Count, 2, 5);

            // A route ending in .500 is answered with that status, so the command itself fails
            // rather than a task.
            node.Answer("PUT", "api/v1/volumes/assignUser.500", "{}");
            Assert.Throws<FailedPartnerCommandException>(() => node.Client().AssignUserToVolume(new()));

            // Binding to port 0 and stopping at once yields a loopback address where nothing
            // listens, so the connection fails; the exception carries the address given to the
            // client.
            var closed = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            closed.Start();
            var address = closed.LocalEndpoint.ToString();
            closed.Stop();
            var unreachable = Assert.Throws<PartnerConnectionException>(() => node.Client(address).CreatePool(new CreationPoolsParamsModel()));
            Assert.Equal(address, unreachable.PartnerIp);
        }
    }
}
