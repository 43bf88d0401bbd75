/*
 * Reads and writes the console session as one credential under a fixed target in CredentialStore.
 */
namespace TelsaLor.App.Services;


using TelsaLor.Core.Api;

/// <summary>Stores the console session in Windows Credential Manager through
/// <see cref="CredentialStore"/>.</summary>
public sealed class CredentialSessionStore : IConsoleSessionStore
{
    public string? Session
    {
        get => CredentialStore.Read(CredentialStore.ConsoleSessionTarget);
        set
        {
            // A null or empty session deletes the credential instead of storing an empty value.
            if (string.IsNullOrEmpty(value))
                CredentialStore.Delete(CredentialStore.ConsoleSessionTarget);
            else
                CredentialStore.Write(CredentialStore.ConsoleSessionTarget, value, "TelsaLor");
        }
    }
}
