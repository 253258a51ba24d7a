/*
 * Immutable holder of an access token's string value.
 */
namespace LanroLia.Common.SignInManagement;

public class AccessToken
{
    public string Value { get; }

    public AccessToken(string value)
    {
        Value = value;
    }
}
