namespace RemoteNodeClient;

/// <summary>
/// A partner node's file shares; PartnerNodeClient hands it on as FileSharesClient.
/// </summary>
public interface IPartnerNodeFileSharesClient
{
}
