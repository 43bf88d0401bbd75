namespace TelsaLor.App.Services;

using TelsaLor.Core.Api;

/// <summary>Stores the device token in Windows Credential Manager through
/// <see cref="CredentialStore"/>; the twin of <see cref="CredentialSessionStore"/>.</summary>
public sealed class CredentialTokenStore : ITokenStore
{
    public string? DeviceToken
    {
        get => CredentialStore.Read(CredentialStore.DeviceTokenTarget);
        set
        {
            if (string.IsNullOrEmpty(value))
                CredentialStore.Delete(CredentialStore.DeviceTokenTarget);
            else
                CredentialStore.Write(CredentialStore.DeviceTokenTarget, value, "TelsaLor");
        }
    }
}
