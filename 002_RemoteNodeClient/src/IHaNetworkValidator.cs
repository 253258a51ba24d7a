namespace RemoteNodeClient;

/// <summary>
/// Validation, preparing and rollback of a partner node's HA networks, as PartnerNodeClient gives them.
/// </summary>
public interface IHaNetworkValidator
{
}
