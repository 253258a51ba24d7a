namespace RemoteNodeClient;

/// <summary>
/// A partner node's management API, as PartnerNodeClient gives it.
/// </summary>
public interface IPartnerNodeClient
{
}
