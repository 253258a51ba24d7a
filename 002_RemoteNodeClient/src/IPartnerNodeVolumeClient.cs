namespace RemoteNodeClient;

/// <summary>
/// A partner node's storage volumes, as PartnerNodeClient gives them.
/// </summary>
public interface IPartnerNodeVolumeClient
{
}
