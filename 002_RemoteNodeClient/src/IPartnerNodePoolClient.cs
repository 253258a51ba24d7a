namespace RemoteNodeClient;

/// <summary>
/// A partner node's storage pools, as PartnerNodeClient gives them.
/// </summary>
public interface IPartnerNodePoolClient
{
}
