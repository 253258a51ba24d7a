namespace RemoteNodeClient;

/// <summary>
/// Gives the bearer token for a remote host's requests and renews it when the host refuses it.
/// RemoteHostClient's caller hands it in.
/// </summary>
public interface ITokenGenerator
{
    string Token { get; }

    void RefreshToken();
}
