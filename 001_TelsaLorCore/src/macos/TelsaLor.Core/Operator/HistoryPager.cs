using TelsaLor.Core.Api;

namespace TelsaLor.Core.Operator;

public sealed class HistoryPager
{
    // Network errors surface as the standard offline label.
    private const string NetworkError = "서버에 연결할 수 없습니다.";
    private readonly ConsoleClient _api;

    private string? _nextCursor;
    private List<string?> _cursorStack = [null];
    private int _epoch;

    public HistoryPager(ConsoleClient api, int pageSize)
    {
        _api = api;
        PageSize = pageSize;
    }

    public int PageSize { get; }

    public IReadOnlyList<ConsoleHistoryItem> Items { get; private set; } = [];
    public int? Total { get; private set; }
    public int PageIndex { get; private set; } = 1;
    public bool Loading { get; private set; }

    public int? PageCount => Total is int t ? Math.Max(1, (t + PageSize - 1) / PageSize) : null;
    public bool CanPrev => PageIndex > 1 && !Loading;
    public bool CanNext => _nextCursor is not null && !Loading;

    public event EventHandler? Changed;

    public void Reset()
    {
        Items = [];
        Total = null;
        PageIndex = 1;
        _nextCursor = null;
        _cursorStack = [null];
        Loading = false;
        _epoch++;
        RaiseChanged();
    }

    /// <summary>Navigate. Returns an error message to show, or null on success/no-op.</summary>
    public async Task<string?> GoAsync(PagerDirection dir, string appId, CancellationToken ct = default)
    {
        if (Loading) return null;
        string? cursor;
        switch (dir)
        {
            case PagerDirection.Next:
                if (_nextCursor is null) return null;
                cursor = _nextCursor;
                break;
            case PagerDirection.Current:
                cursor = _cursorStack[^1];
                break;
            default:
                if (_cursorStack.Count <= 1) return null;
                cursor = _cursorStack[^2];
                break;
            case PagerDirection.First:
                cursor = null;
                break;
        }

        Loading = true;
        RaiseChanged();
        var startEpoch = _epoch;
        try
        {
            var page = await _api.HistoryAsync(appId, cursor, PageSize, ct).ConfigureAwait(false);
            if (_epoch != startEpoch) return null; // superseded (filter/app reset)

            // Never navigate into an empty page.
            if (dir == PagerDirection.Next && page.Messages.Count == 0)
            {
                _nextCursor = null; // the current page was the last one
                return null;
            }

            switch (dir)
            {
                case PagerDirection.First:
                    _cursorStack = [null];
                    PageIndex = 1;
                    break;
                case PagerDirection.Next:
                    _cursorStack.Add(cursor);
                    PageIndex++;
                    break;
                case PagerDirection.Current:
                    break;
                default:
                    _cursorStack.RemoveAt(_cursorStack.Count - 1);
                    PageIndex--;
                    break;
            }
            Items = page.Messages;
            _nextCursor = page.NextCursor;
            if (page.Total is int t) Total = t;
            return null;
        }
        catch (ApiException e)
        {
            return e.Message;
        }
        catch (Exception)
        {
            return NetworkError;
        }
        finally
        {
            Loading = false;
            RaiseChanged();
        }
    }

    /// <summary>Re-fetch page 1 in the background while page 1 is shown;
    /// updates Total, the next cursor and the list only when they changed.
    /// Errors are ignored.</summary>
    public async Task RefreshFirstSilentlyAsync(string appId, CancellationToken ct = default)
    {
        if (PageIndex != 1 || Loading) return;
        var startEpoch = _epoch;
        ConsoleHistoryPage page;
        try
        {
            page = await _api.HistoryAsync(appId, null, PageSize, ct).ConfigureAwait(false);
        }
        catch (Exception)
        {
            return;
        }
        if (_epoch != startEpoch || PageIndex != 1) return;
        var changed = false;
        if (page.Total is int t && Total != t) { Total = t; changed = true; }
        if (_nextCursor != page.NextCursor) { _nextCursor = page.NextCursor; changed = true; }
        if (AutoRefresh.ShouldReplaceList(Items, page.Messages))
        {
            Items = page.Messages;
            changed = true;
        }
        if (changed) RaiseChanged();
    }

    private void RaiseChanged() => Changed?.Invoke(this, EventArgs.Empty);
}
