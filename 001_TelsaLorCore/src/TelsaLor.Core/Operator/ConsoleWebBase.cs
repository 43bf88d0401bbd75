using System;

namespace TelsaLor.Core.Operator;

/// <summary>The web console's base address, optionally overridden by an environment value.</summary>
public static class ConsoleWebBase
{
    public const string Production = "https://console.example";

    /// <summary>An absolute http(s) override wins; anything else falls back to production.</summary>
    public static Uri Resolve(string? envOverride)
    {
        if (!string.IsNullOrWhiteSpace(envOverride)
            && Uri.TryCreate(envOverride.Trim(), UriKind.Absolute, out var uri)
            && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
        {
            return uri;
        }

        return new Uri(Production);
    }

    public static Uri Upgrade(string? envOverride) => new(Resolve(envOverride), "/upgrade");
}
