namespace TelsaLor.Core.Operator;

/// <summary>
/// In-memory <see cref="ILastSeenStore"/>.
/// </summary>
public sealed class InMemoryLastSeenStore : ILastSeenStore
{
    private readonly Dictionary<string, DateTimeOffset> _map = new(StringComparer.Ordinal);

    public DateTimeOffset? Get(string appId) =>
        _map.TryGetValue(appId, out var at) ? at : null;

    public void Set(string appId, DateTimeOffset at) => _map[appId] = at;
}
