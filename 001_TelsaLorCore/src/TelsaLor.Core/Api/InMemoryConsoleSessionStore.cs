namespace TelsaLor.Core.Api;

/// <summary>Memory-only console session store.</summary>
public sealed class InMemoryConsoleSessionStore : IConsoleSessionStore { public string? Session { get; set; } }
