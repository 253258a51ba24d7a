/*
 * Checks how SpdkClient turns its calls into command arguments and turns command output back into
 * models. A RecordingExecutor keeps the last CommandDescriptor and returns one fixed
 * CommandResult. Answering builds that result, so each test only chooses the result text, exit
 * code and error text. Each test then inspects either the returned model or the recorded
 * arguments.
 */
using CommandExecutor;
using Newtonsoft.Json;
using Spdk.Client;
using Spdk.Client.Mock;
using Spdk.Client.Models;
using Spdk.Client.Models.Enums;

namespace BackEnd.Tests.Spdk
{
    /// <summary>What the jobs rest on, through SpdkClient with an executor that records the command and gives a set answer.</summary>
    public class SpdkScriptOutputTests
    {
        /// <summary>
        /// Last is overwritten on every call, so a test sees only the final command the client
        /// issued; Answer is returned unchanged each time.
        /// </summary>
        private sealed class RecordingExecutor : ICommandExecutor
        {
            public CommandResult Answer { get; init; }
            public CommandDescriptor Last { get; private set; }

            public Task<CommandResult> ExecuteAsync(CommandDescriptor commandDescriptor)
            {
                Last = commandDescriptor;
                return Task.FromResult(Answer);
            }
        }

        /// <summary>
        /// The result is serialized as a JSON string value inside an object with type and status
        /// fields, not embedded as raw JSON, so the tests rely on the client reading that text as
        /// JSON in its own right.
        /// </summary>
        private static RecordingExecutor Answering(string result, int exitCode = 0, string error = "")
        {
            var output = JsonConvert.SerializeObject(new { type = "test", status = "Completed", result });
            return new RecordingExecutor { Answer = new CommandResult { ExitCode = exitCode, StdOut = output, StdError = error } };
        }

        [Fact]
        public async Task NonZeroExitCodeBecomesInvalidOperationExceptionWithStdError()
        {
            // Exit code 127 comes with stdout that would otherwise parse; the stderr text must
            // come back unchanged as the exception message, so a failing exit code wins over
            // readable output.
            var client = new SpdkClient(Answering("[]", 127, "spdk_management.py: not found"));
            var error = await Assert.ThrowsAsync<InvalidOperationException>(() => client.GetTransportsAsync());
            Assert.Equal("spdk_management.py: not found", error.Message);
        }

        [Fact]
        public async Task HaChannelsArePassedAsQuotedTypeTransportIpPort()
        {
            var executor = Answering("true");
            await new SpdkClient(executor).CreateHaHeaderAsync(new HaHeaderConfig
            {
                HaChannels = new[]
                {
                    new HaChannelConfig { Type = ChannelType.Sync, TransportType = TransportTypeEnum.TCP, Ip = "127.0.0.1", Port = 6021 },
                    new HaChannelConfig { Type = ChannelType.Heartbeat, TransportType = TransportTypeEnum.RDMA, Ip = "127.0.0.1", Port = 6022 }
                }
            });
            // Each channel becomes its own flag whose value is the channel type, transport, ip and
            // port quoted as one string; all flags end up in the last argument, in the order
            // given.
            Assert.Equal("--node_partners_channel \"SYNC TCP 127.0.0.1 6021\" --node_partners_channel \"HEARTBEAT RDMA 127.0.0.1 6022\"",
                executor.Last.CommandArguments.Last());
        }

        [Fact]
        public async Task HugePagesAreTheRowWithTheMostPages()
        {
            // The tuple is node name, page size in KB, free pages and total pages of the single
            // row the client picks from the mock statistics.
            var hugePages = await new SpdkClient(Answering(MockSpdkProvider.BlockDevicesStat)).GetHugePages();
            Assert.Equal(("node0", 2048L, 2548L, 4096L), (hugePages.NodeName, hugePages.HugePageSizeKb, hugePages.FreePages, hugePages.TotalPages));
        }

        [Fact]
        public async Task UnknownHaNodeRoleReadsAsUnknown()
        {
            // OBSERVER has no matching role and must read as Unknown rather than fail, while the
            // partner's upper-case CANDIDATE still maps to Candidate.
            var json = "{\"name\":\"ha0\",\"local_node\":{\"role\":\"OBSERVER\",\"partners\":[{\"id\":2,\"role\":\"CANDIDATE\"}]}}";
            var device = await new SpdkClient(Answering(json)).GetHaDeviceAsync("ha0");
            Assert.Equal(NodeRoleType.Unknown, device.LocalNode.Role);
            Assert.Equal(NodeRoleType.Candidate, device.LocalNode.Partners.Single().Role);
        }
    }
}
