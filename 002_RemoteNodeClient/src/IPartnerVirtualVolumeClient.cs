namespace RemoteNodeClient;

/// <summary>
/// A partner node's virtual volumes, as PartnerNodeClient gives them.
/// </summary>
public interface IPartnerVirtualVolumeClient
{
}
