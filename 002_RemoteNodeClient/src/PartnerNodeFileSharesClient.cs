using LanroLia.RemoteAgent.Shared.Interfaces;

namespace RemoteNodeClient;

/// <summary>
/// A partner node's file shares, over the same host client and task tracker as its PartnerNodeClient.
/// </summary>
public class PartnerNodeFileSharesClient : IPartnerNodeFileSharesClient
{
    public PartnerNodeFileSharesClient(RemoteHostClient remoteHostClient, IRemoteTaskTracker taskTracker)
    {
    }
}
