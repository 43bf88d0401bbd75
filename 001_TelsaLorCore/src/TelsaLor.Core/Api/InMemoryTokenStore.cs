namespace TelsaLor.Core.Api;

/// <summary>Memory-only token store.</summary>
public sealed class InMemoryTokenStore : ITokenStore { public string? DeviceToken { get; set; } }
