using System.Collections.Concurrent;
using System.Globalization;
using System.Text.Json;
using Microsoft.Data.Sqlite;

namespace TelsaLor.Core.Local;

public sealed class LocalStore : IDisposable
{
    /// <summary>
    /// The only connection, opened in the constructor and closed by Dispose. SqliteConnection is
    /// not meant for concurrent use, so every command on it runs under _gate.
    /// </summary>
    private readonly SqliteConnection _db;
    /// <summary>
    /// Raised with EventArgs.Empty and no detail of what changed, so a subscriber has to query
    /// again. It is always raised after the lock is released, so handlers run without holding
    /// _gate.
    /// </summary>
    public event EventHandler? Changed;
    /// <summary>
    /// A C# lock is reentrant for the thread that holds it. That lets WipeAll call Exec, and
    /// EnsureColumn call Exec, while _gate may already be held, without deadlocking.
    /// </summary>
    private readonly object _gate = new();

    public LocalStore(string path)
    {
        // ReadWriteCreate creates the database file when it is missing instead of failing.
        _db = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = path, Mode = SqliteOpenMode.ReadWriteCreate }.ToString());
        _db.Open();
        // WAL journaling lets readers proceed while a write is in progress. SQLite ignores it for
        // an in-memory database.
        Exec("PRAGMA journal_mode=WAL; PRAGMA foreign_keys=ON;");
        // Migrate runs on every construction. It is safe to repeat because each statement checks
        // whether its object already exists.
        Migrate();
    }

    /// <summary>
    /// Each call opens a separate private database that lives only as long as the returned store.
    /// </summary>
    public static LocalStore InMemory() => new(":memory:");

    /// <summary>
    /// Brings an existing or new database to the current schema without touching rows that are
    /// already stored.
    /// </summary>
    private void Migrate()
    {
        // Microsoft.Data.Sqlite runs every statement in CommandText in turn, so this one call
        // creates all tables and indexes. inbox_unread_idx is a partial index whose WHERE clause
        // matches the filter used by UnreadByApp and TotalUnread.
        Exec(
"""
CREATE TABLE IF NOT EXISTS inbox_items (
    message_id      TEXT PRIMARY KEY,
    app_id          TEXT NOT NULL,
    app_name        TEXT NOT NULL,
    app_icon        TEXT,
    kind            TEXT NOT NULL,
    title           TEXT,
    body            TEXT NOT NULL,
    url             TEXT,
    image           TEXT,
    icon            TEXT,
    priority        TEXT NOT NULL,
    choices         TEXT,
    reply_state     TEXT,
    expires_at      TEXT,
    created_at      TEXT NOT NULL,
    read_at         TEXT,
    locally_deleted INTEGER NOT NULL DEFAULT 0,
    notified        INTEGER NOT NULL DEFAULT 0,
    my_reply        TEXT,
    thread_id       TEXT,
    reply_seen_at   TEXT,
    image_expires_at TEXT
);
CREATE INDEX IF NOT EXISTS inbox_app_created_idx ON inbox_items(app_id, created_at);
CREATE INDEX IF NOT EXISTS inbox_unread_idx ON inbox_items(app_id)
    WHERE read_at IS NULL AND locally_deleted = 0;
CREATE INDEX IF NOT EXISTS inbox_thread_idx ON inbox_items(thread_id);

CREATE TABLE IF NOT EXISTS subscriptions (
    subscription_id  TEXT PRIMARY KEY,
    app_id           TEXT NOT NULL,
    app_name         TEXT NOT NULL,
    app_icon         TEXT,
    app_description  TEXT,
    subscribe_code   TEXT NOT NULL,
    external_bound   INTEGER NOT NULL,
    external_id      TEXT,
    external_id_mode TEXT,
    created_at       TEXT NOT NULL,
    locally_removed  INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE IF NOT EXISTS outbox (
    id         TEXT PRIMARY KEY,
    type       TEXT NOT NULL,
    payload    TEXT NOT NULL,
    created_at TEXT NOT NULL,
    attempts   INTEGER NOT NULL DEFAULT 0,
    last_error TEXT
);

-- 할 일 — 서버가 아니라 이 기기에 속한 개인 목록이다.
-- 칸 이름·의미는 맥 Todo의 Codable 키에 1:1로 맞춘다(백업 파일 호환).
CREATE TABLE IF NOT EXISTS todos (
    id              TEXT PRIMARY KEY,
    title           TEXT NOT NULL,
    notes           TEXT,
    due_at          TEXT,
    has_time        INTEGER NOT NULL DEFAULT 0,
    reminder_at     TEXT,
    done            INTEGER NOT NULL DEFAULT 0,
    completed_at    TEXT,
    important       INTEGER NOT NULL DEFAULT 0,
    source_app_id   TEXT,
    source_app_name TEXT,
    source_app_icon TEXT,
    created_at      TEXT NOT NULL,
    updated_at      TEXT
);

-- 삭제 툼스톤 — 백업 병합이 지운 항목을 되살리지 못하게 한다.
CREATE TABLE IF NOT EXISTS todo_tombstones (
    id         TEXT PRIMARY KEY,
    deleted_at TEXT NOT NULL
);

-- 디데이 — 할 일과 같은 결(이 기기의 개인 데이터, WipeAll 제외).
-- 칸 이름·의미는 맥 DDay의 Codable 키에 1:1로 맞춘다(백업 파일 호환).
CREATE TABLE IF NOT EXISTS ddays (
    id                 TEXT PRIMARY KEY,
    title              TEXT NOT NULL,
    date               TEXT NOT NULL,
    reminder_at        TEXT,
    reminder_lead_days TEXT,   -- "0,1,7" — 맥은 JSON 배열이고 변환은 백업 계층이 한다
    symbol             TEXT,
    calendar_kind      TEXT,   -- NULL=양력(맥의 nil과 같은 뜻)
    repeat_rule        TEXT,   -- NULL=1회
    lunar_year         INTEGER,
    lunar_month        INTEGER,
    lunar_day          INTEGER,
    is_leap_month      INTEGER,
    monthly_last_day   INTEGER,
    source_app_id      TEXT,
    source_app_name    TEXT,
    source_app_icon    TEXT,
    created_at         TEXT NOT NULL,
    updated_at         TEXT
);

CREATE TABLE IF NOT EXISTS dday_tombstones (
    id         TEXT PRIMARY KEY,
    deleted_at TEXT NOT NULL
);

CREATE TABLE IF NOT EXISTS sync_meta (
    id           INTEGER PRIMARY KEY,
    device_token TEXT NOT NULL,
    last_cursor  TEXT,
    updated_at   TEXT
);
""");
        // Adds columns to databases created before these columns existed. On a fresh database
        // image_expires_at is already present and this is a no-op. ended_reason and ended_at
        // appear in no CREATE TABLE, so they are always added here the first time.
        EnsureColumn("inbox_items", "image_expires_at", "TEXT");
        EnsureColumn("subscriptions", "ended_reason", "TEXT");
        EnsureColumn("subscriptions", "ended_at", "TEXT");
    }

    // MARK: time helpers — ISO-8601 (UTC, fractional seconds) round trip

    public static string Iso(DateTimeOffset v) =>
        v.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffffffZ", CultureInfo.InvariantCulture);

    /// <summary>
    /// Keeps NULL as NULL, so optional timestamp parameters become DBNull rather than a formatted
    /// value.
    /// </summary>
    private static string? IsoOrNull(DateTimeOffset? v) => v is null ? null : Iso(v.Value);
    /// <summary>
    /// AssumeUniversal treats text with no offset as UTC, and AdjustToUniversal returns an offset
    /// of zero. Malformed text throws FormatException, so a bad stored value makes the whole read
    /// fail.
    /// </summary>
    private static DateTimeOffset ParseIso(string s) =>
        DateTimeOffset.Parse(s, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
    /// <summary>
    /// Takes object so it can be given S(...) results directly. Null, non-string values and the
    /// empty string all give null.
    /// </summary>
    private static DateTimeOffset? ParseIsoOrNull(object? v) => v is string s && s.Length > 0 ? ParseIso(s) : null;

    // MARK: message upsert — tombstone protection

    /// Fetch rule #2: if the stored copy is locally deleted (tombstone),
    /// the incoming copy is ignored.
    public void UpsertMessages(IEnumerable<LocalMessage> items)
    {
        // The lock covers the whole batch. The probe and the write for each message therefore see
        // no interleaved writes from other threads.
        lock (_gate)
        {
            // A single transaction for the batch. If any command throws, the transaction is
            // disposed without Commit and no row in the batch is written.
            using var tx = _db.BeginTransaction();
            foreach (var m in items)
            {
                // Reads the locally owned state of the row before the upsert, because some of
                // these columns must not be overwritten by the incoming copy.
                using (var probe = _db.CreateCommand())
                {
                    probe.Transaction = tx;
                    probe.CommandText = "SELECT locally_deleted, read_at, notified, my_reply FROM inbox_items WHERE message_id = $id";
                    probe.Parameters.AddWithValue("$id", m.MessageId);
                    // These defaults describe a message seen for the first time: not deleted, not
                    // notified, and no local read time or reply.
                    var exists = false; var deleted = false; var notified = false; string? storedRead = null; string? storedMine = null;
                    using (var r = probe.ExecuteReader())
                        if (r.Read())
                        {
                            exists = true;
                            deleted = r.GetInt64(0) != 0;
                            storedRead = r.IsDBNull(1) ? null : r.GetString(1);
                            notified = r.GetInt64(2) != 0;
                            storedMine = r.IsDBNull(3) ? null : r.GetString(3);
                        }
                    // A soft-deleted row stays a tombstone. The incoming copy is dropped before
                    // any write, so content blanked by SoftDelete is not restored.
                    if (exists && deleted) continue; // tombstone → skip

                    // On conflict, app_id, created_at, locally_deleted and notified are absent
                    // from the SET list, so an existing row keeps them. Only a new row takes
                    // app_id and created_at from the incoming message.
                    using var cmd = _db.CreateCommand();
                    cmd.Transaction = tx;
                    cmd.CommandText = """
INSERT INTO inbox_items
    (message_id, app_id, app_name, app_icon, kind, title, body, url, image, icon,
     priority, choices, reply_state, expires_at, created_at, read_at,
     locally_deleted, notified, my_reply, thread_id, reply_seen_at, image_expires_at)
VALUES
    ($mid, $app, $appName, $appIcon, $kind, $title, $body, $url, $image, $icon,
     $priority, $choices, $replyState, $expiresAt, $createdAt, $readAt,
     0, $notified, $myReply, $threadId, $replySeenAt, $imageExpiresAt)
ON CONFLICT(message_id) DO UPDATE SET
    app_name = excluded.app_name,
    app_icon = excluded.app_icon,
    kind = excluded.kind,
    title = excluded.title,
    body = excluded.body,
    url = excluded.url,
    image = excluded.image,
    icon = excluded.icon,
    priority = excluded.priority,
    choices = excluded.choices,
    reply_state = excluded.reply_state,
    expires_at = excluded.expires_at,
    read_at = excluded.read_at,
    my_reply = excluded.my_reply,
    thread_id = excluded.thread_id,
    reply_seen_at = excluded.reply_seen_at,
    image_expires_at = excluded.image_expires_at
""";
                    cmd.Parameters.AddWithValue("$mid", m.MessageId);
                    cmd.Parameters.AddWithValue("$app", m.AppId);
                    cmd.Parameters.AddWithValue("$appName", m.AppName);
                    cmd.Parameters.AddWithValue("$appIcon", (object?)m.AppIcon ?? DBNull.Value);
                    cmd.Parameters.AddWithValue("$kind", m.Kind);
                    cmd.Parameters.AddWithValue("$title", (object?)m.Title ?? DBNull.Value);
                    cmd.Parameters.AddWithValue("$body", m.Body);
                    cmd.Parameters.AddWithValue("$url", (object?)m.Url ?? DBNull.Value);
                    cmd.Parameters.AddWithValue("$image", (object?)m.Image ?? DBNull.Value);
                    cmd.Parameters.AddWithValue("$icon", (object?)m.Icon ?? DBNull.Value);
                    cmd.Parameters.AddWithValue("$priority", m.Priority);
                    // Stored as JSON text. ReadMessage deserializes it back as List<string>.
                    cmd.Parameters.AddWithValue("$choices", m.Choices is null ? DBNull.Value : JsonSerializer.Serialize(m.Choices));
                    cmd.Parameters.AddWithValue("$replyState", (object?)m.ReplyState ?? DBNull.Value);
                    cmd.Parameters.AddWithValue("$expiresAt", IsoOrNull(m.ExpiresAt) ?? (object)DBNull.Value);
                    cmd.Parameters.AddWithValue("$imageExpiresAt", IsoOrNull(m.ImageExpiresAt) ?? (object)DBNull.Value);
                    cmd.Parameters.AddWithValue("$createdAt", Iso(m.CreatedAt));
                    // A read time already stored locally wins over the incoming one. Example:
                    // stored T1 with incoming null keeps T1, and stored null with incoming T2
                    // stores T2.
                    cmd.Parameters.AddWithValue("$readAt", (object?)(storedRead ?? IsoOrNull(m.ReadAt)) ?? DBNull.Value);
                    // Only matters for a new row, where it is always 0. For an existing row,
                    // notified is not in the conflict SET, so the value set by MarkNotified
                    // survives.
                    cmd.Parameters.AddWithValue("$notified", notified ? 1 : 0);
                    // A reply recorded through SetMyReply wins over the incoming my_reply, just as
                    // read_at does above.
                    cmd.Parameters.AddWithValue("$myReply", (object?)(storedMine ?? m.MyReply) ?? DBNull.Value);
                    cmd.Parameters.AddWithValue("$threadId", (object?)m.ThreadId ?? DBNull.Value);
                    cmd.Parameters.AddWithValue("$replySeenAt", (object?)IsoOrNull(m.ReplySeenAt) ?? DBNull.Value);
                    cmd.ExecuteNonQuery();
                }
            }
            // The commit happens before Changed is raised, so handlers that query again see the
            // new rows.
            tx.Commit();
        }
        // Raised even when the input was empty or every item was a tombstone.
        Changed?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Runs one lookup per candidate and returns the candidates that have any row at all. This
    /// includes soft-deleted tombstones, unlike LiveMessageIds. Empty input returns an empty set.
    /// </summary>
    public HashSet<string> ExistingMessageIds(IEnumerable<string> candidates)
    {
        lock (_gate)
        {
            var set = new HashSet<string>(StringComparer.Ordinal);
            foreach (var id in candidates)
            {
                using var cmd = _db.CreateCommand();
                cmd.CommandText = "SELECT 1 FROM inbox_items WHERE message_id = $id";
                cmd.Parameters.AddWithValue("$id", id);
                // ExecuteScalar returns null when no row matches, so a non-null result means the
                // id exists.
                if (cmd.ExecuteScalar() is not null) set.Add(id);
            }
            return set;
        }
    }

    /// <summary>
    /// Returns the ids of every message that is not a tombstone, compared ordinally.
    /// </summary>
    public HashSet<string> LiveMessageIds()
    {
        lock (_gate)
        {
            using var cmd = _db.CreateCommand();
            cmd.CommandText = "SELECT message_id FROM inbox_items WHERE locally_deleted = 0";
            using var r = cmd.ExecuteReader();
            var set = new HashSet<string>(StringComparer.Ordinal);
            while (r.Read()) set.Add(r.GetString(0));
            return set;
        }
    }

    // MARK: inbox

    public List<LocalMessage> Feed(string? appId, int limit = 100)
    {
        // The lock is held while rows are read and mapped, so the list reflects a single point in
        // time.
        lock (_gate)
        {
            using var cmd = _db.CreateCommand();
            // message_id DESC breaks ties between messages with equal created_at, which keeps the
            // order stable across calls.
            cmd.CommandText = appId is null
                ? "SELECT * FROM inbox_items WHERE locally_deleted = 0 ORDER BY created_at DESC, message_id DESC LIMIT $limit"
                : "SELECT * FROM inbox_items WHERE locally_deleted = 0 AND app_id = $app ORDER BY created_at DESC, message_id DESC LIMIT $limit";
            // LIMIT is bound as a parameter. In SQLite a negative limit means no limit.
            cmd.Parameters.AddWithValue("$limit", limit);
            if (appId is not null) cmd.Parameters.AddWithValue("$app", appId);
            var list = new List<LocalMessage>();
            using var r = cmd.ExecuteReader();
            while (r.Read()) list.Add(ReadMessage(r));
            return list;
        }
    }

    /// <summary>
    /// Apps with no unread live messages are absent from the result rather than mapped to 0.
    /// </summary>
    public Dictionary<string, int> UnreadByApp()
    {
        lock (_gate)
        {
            using var cmd = _db.CreateCommand();
            cmd.CommandText = """
SELECT app_id, COUNT(*) FROM inbox_items
WHERE read_at IS NULL AND locally_deleted = 0
GROUP BY app_id
""";
            var dict = new Dictionary<string, int>(StringComparer.Ordinal);
            using var r = cmd.ExecuteReader();
            while (r.Read()) dict[r.GetString(0)] = r.GetInt32(1);
            return dict;
        }
    }

    /// <summary>
    /// Uses the same WHERE clause as UnreadByApp, so it equals the sum of that dictionary's values.
    /// </summary>
    public int TotalUnread()
    {
        lock (_gate)
        {
            using var cmd = _db.CreateCommand();
            cmd.CommandText = "SELECT COUNT(*) FROM inbox_items WHERE read_at IS NULL AND locally_deleted = 0";
            // COUNT(*) comes back as a 64-bit integer, and Convert narrows it to int.
            return Convert.ToInt32(cmd.ExecuteScalar(), CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// Looks columns up by name, so it works with SELECT * regardless of column order, including
    /// columns added later by EnsureColumn.
    /// </summary>
    private static LocalMessage ReadMessage(SqliteDataReader r)
    {
        // The local function maps SQL NULL to a C# null for the optional text columns.
        string? S(string col) => r.IsDBNull(r.GetOrdinal(col)) ? null : r.GetString(r.GetOrdinal(col));
        // Read once so the null check and the JSON deserialization both use the same value.
        var choicesRaw = S("choices");
        return new LocalMessage
        {
            MessageId = r.GetString(r.GetOrdinal("message_id")),
            AppId = r.GetString(r.GetOrdinal("app_id")),
            AppName = r.GetString(r.GetOrdinal("app_name")),
            AppIcon = S("app_icon"),
            Kind = r.GetString(r.GetOrdinal("kind")),
            Title = S("title"),
            Body = r.GetString(r.GetOrdinal("body")),
            Url = S("url"), Image = S("image"), Icon = S("icon"),
            Priority = r.GetString(r.GetOrdinal("priority")),
            Choices = choicesRaw is null ? null : JsonSerializer.Deserialize<List<string>>(choicesRaw),
            ReplyState = S("reply_state"),
            ExpiresAt = ParseIsoOrNull(S("expires_at")),
            CreatedAt = ParseIso(r.GetString(r.GetOrdinal("created_at"))),
            ReadAt = ParseIsoOrNull(S("read_at")),
            LocallyDeleted = r.GetInt64(r.GetOrdinal("locally_deleted")) != 0,
            Notified = r.GetInt64(r.GetOrdinal("notified")) != 0,
            MyReply = S("my_reply"),
            ThreadId = S("thread_id"),
            ReplySeenAt = ParseIsoOrNull(S("reply_seen_at")),
            ImageExpiresAt = ParseIsoOrNull(S("image_expires_at")),
        };
    }

    /// <summary>
    /// Stamps the same time on every unread live message of the app and returns the count of rows
    /// changed. Changed is raised only when at least one row changed, so a second call with nothing
    /// unread raises nothing.
    /// </summary>
    public int MarkAppRead(string appId, DateTimeOffset now)
    {
        int affected;
        lock (_gate)
        {
            using var cmd = _db.CreateCommand();
            cmd.CommandText = """
UPDATE inbox_items SET read_at = $now
WHERE app_id = $app AND read_at IS NULL AND locally_deleted = 0
""";
            cmd.Parameters.AddWithValue("$app", appId);
            cmd.Parameters.AddWithValue("$now", Iso(now));
            affected = cmd.ExecuteNonQuery();
        }
        if (affected > 0) Changed?.Invoke(this, EventArgs.Empty);
        return affected;
    }

    /// <summary>
    /// Sets the local reply and its state. UpsertMessages later keeps this my_reply over the
    /// server's. An unknown id updates nothing, yet Changed is still raised.
    /// </summary>
    public void SetMyReply(string messageId, string reply, string replyState)
    {
        lock (_gate)
        {
            using var cmd = _db.CreateCommand();
            cmd.CommandText = "UPDATE inbox_items SET my_reply = $r, reply_state = $s WHERE message_id = $id";
            cmd.Parameters.AddWithValue("$r", reply);
            cmd.Parameters.AddWithValue("$s", replyState);
            cmd.Parameters.AddWithValue("$id", messageId);
            cmd.ExecuteNonQuery();
        }
        Changed?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Flags the messages in one transaction. No Changed is raised, and UpsertMessages never resets
    /// this column.
    /// </summary>
    public void MarkNotified(IEnumerable<string> messageIds)
    {
        lock (_gate)
        {
            using var tx = _db.BeginTransaction();
            foreach (var id in messageIds)
            {
                using var cmd = _db.CreateCommand();
                cmd.Transaction = tx;
                cmd.CommandText = "UPDATE inbox_items SET notified = 1 WHERE message_id = $id";
                cmd.Parameters.AddWithValue("$id", id);
                cmd.ExecuteNonQuery();
            }
            tx.Commit();
        }
    }

    /// <summary>
    /// Turns each row into a tombstone rather than removing it. The kept message_id is what makes
    /// UpsertMessages skip later copies.
    /// </summary>
    public void SoftDelete(IEnumerable<string> messageIds)
    {
        lock (_gate)
        {
            using var tx = _db.BeginTransaction();
            foreach (var id in messageIds)
            {
                using var cmd = _db.CreateCommand();
                cmd.Transaction = tx;
                // body becomes '' rather than NULL because the column is NOT NULL. Identity
                // columns such as app_id, kind, priority, created_at and thread_id stay, and Prune
                // uses created_at to age the tombstone out.
                cmd.CommandText = """
UPDATE inbox_items SET
    locally_deleted = 1, title = NULL, body = '', url = NULL, image = NULL,
    icon = NULL, choices = NULL, reply_state = NULL, expires_at = NULL,
    read_at = NULL, my_reply = NULL, image_expires_at = NULL
WHERE message_id = $id
""";
                cmd.Parameters.AddWithValue("$id", id);
                cmd.ExecuteNonQuery();
            }
            tx.Commit();
        }
        Changed?.Invoke(this, EventArgs.Empty);
    }

    // MARK: subscriptions

    public void ReplaceSubscriptions(IEnumerable<LocalSubscription> subs)
    {
        // The read, delete and reinsert happen in one transaction, so readers never see a
        // half-replaced list.
        lock (_gate)
        {
            using var tx = _db.BeginTransaction();
            // keep locally_removed rows untouched (they're only marked removed)
            var protectedIds = new HashSet<string>(StringComparer.Ordinal);
            // Collects the ids the user removed locally, so the incoming list cannot bring them
            // back.
            using (var q = _db.CreateCommand())
            {
                q.Transaction = tx;
                q.CommandText = "SELECT subscription_id FROM subscriptions WHERE locally_removed = 1";
                using var r = q.ExecuteReader();
                while (r.Read()) protectedIds.Add(r.GetString(0));
            }
            // Every live row is deleted. Any subscription missing from the incoming list therefore
            // disappears, while removed rows stay as markers.
            using (var del = _db.CreateCommand())
            {
                del.Transaction = tx;
                del.CommandText = "DELETE FROM subscriptions WHERE locally_removed = 0";
                del.ExecuteNonQuery();
            }
            foreach (var s in subs)
            {
                // An incoming copy of a locally removed subscription is skipped, which leaves its
                // row and its flag untouched.
                if (protectedIds.Contains(s.SubscriptionId)) continue;
                using var cmd = _db.CreateCommand();
                cmd.Transaction = tx;
                // Live rows were just deleted and removed ids are skipped, so the conflict branch
                // only runs when the same id appears twice in subs. The later copy then wins,
                // except for app_id and created_at.
                cmd.CommandText = """
INSERT INTO subscriptions
    (subscription_id, app_id, app_name, app_icon, app_description, subscribe_code,
     external_bound, external_id, external_id_mode, created_at, ended_reason, ended_at, locally_removed)
VALUES ($id, $app, $name, $icon, $desc, $code, $bound, $ext, $mode, $created, $ended_reason, $ended_at, 0)
ON CONFLICT(subscription_id) DO UPDATE SET
    app_name = excluded.app_name, app_icon = excluded.app_icon,
    app_description = excluded.app_description, subscribe_code = excluded.subscribe_code,
    external_bound = excluded.external_bound, external_id = excluded.external_id,
    external_id_mode = excluded.external_id_mode,
    ended_reason = excluded.ended_reason, ended_at = excluded.ended_at
""";
                cmd.Parameters.AddWithValue("$id", s.SubscriptionId);
                cmd.Parameters.AddWithValue("$app", s.AppId);
                cmd.Parameters.AddWithValue("$name", s.AppName);
                cmd.Parameters.AddWithValue("$icon", (object?)s.AppIcon ?? DBNull.Value);
                cmd.Parameters.AddWithValue("$desc", (object?)s.AppDescription ?? DBNull.Value);
                cmd.Parameters.AddWithValue("$code", s.SubscribeCode);
                cmd.Parameters.AddWithValue("$bound", s.ExternalBound ? 1 : 0);
                cmd.Parameters.AddWithValue("$ext", (object?)s.ExternalId ?? DBNull.Value);
                cmd.Parameters.AddWithValue("$mode", (object?)s.ExternalIdMode ?? DBNull.Value);
                cmd.Parameters.AddWithValue("$created", Iso(s.CreatedAt));
                cmd.Parameters.AddWithValue("$ended_reason", (object?)s.EndedReason ?? DBNull.Value);
                // A pattern match is used because EndedAt is nullable; no value stores NULL.
                cmd.Parameters.AddWithValue("$ended_at", s.EndedAt is DateTimeOffset e ? Iso(e) : DBNull.Value);
                cmd.ExecuteNonQuery();
            }
            tx.Commit();
        }
        Changed?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Lists only rows not removed locally, newest first, with subscription_id DESC breaking ties.
    /// </summary>
    public List<LocalSubscription> Subscriptions()
    {
        lock (_gate)
        {
            using var cmd = _db.CreateCommand();
            cmd.CommandText = """
SELECT subscription_id, app_id, app_name, app_icon, app_description, subscribe_code,
       external_bound, external_id, external_id_mode, created_at, locally_removed,
       ended_reason, ended_at
FROM subscriptions WHERE locally_removed = 0
ORDER BY created_at DESC, subscription_id DESC
""";
            var list = new List<LocalSubscription>();
            using var r = cmd.ExecuteReader();
            // LocallyRemoved is always false here because the query filters on locally_removed =
            // 0.
            while (r.Read())
                list.Add(new LocalSubscription
                {
                    SubscriptionId = r.GetString(0),
                    AppId = r.GetString(1),
                    AppName = r.GetString(2),
                    AppIcon = r.IsDBNull(3) ? null : r.GetString(3),
                    AppDescription = r.IsDBNull(4) ? null : r.GetString(4),
                    SubscribeCode = r.GetString(5),
                    ExternalBound = r.GetInt64(6) != 0,
                    ExternalId = r.IsDBNull(7) ? null : r.GetString(7),
                    ExternalIdMode = r.IsDBNull(8) ? null : r.GetString(8),
                    CreatedAt = ParseIso(r.GetString(9)),
                    LocallyRemoved = r.GetInt64(10) != 0,
                    EndedReason = r.IsDBNull(11) ? null : r.GetString(11),
                    EndedAt = r.IsDBNull(12) ? null : ParseIso(r.GetString(12)),
                });
            return list;
        }
    }

    /// <summary>
    /// Hides the subscription from Subscriptions and keeps its row, so ReplaceSubscriptions will
    /// not reinsert it.
    /// </summary>
    public void MarkSubscriptionRemoved(string subscriptionId)
    {
        lock (_gate)
        {
            using var cmd = _db.CreateCommand();
            cmd.CommandText = "UPDATE subscriptions SET locally_removed = 1 WHERE subscription_id = $id";
            cmd.Parameters.AddWithValue("$id", subscriptionId);
            cmd.ExecuteNonQuery();
        }
        Changed?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Deletes the row, including its removed marker. A later ReplaceSubscriptions that lists the
    /// id inserts it again. No Changed is raised.
    /// </summary>
    public void ForgetSubscription(string subscriptionId)
    {
        lock (_gate)
        {
            using var cmd = _db.CreateCommand();
            cmd.CommandText = "DELETE FROM subscriptions WHERE subscription_id = $id";
            cmd.Parameters.AddWithValue("$id", subscriptionId);
            cmd.ExecuteNonQuery();
        }
    }

    // MARK: outbox

    public void Enqueue(OutboxOp op)
    {
        // Writes one outbox row. attempts starts at 0 and last_error at NULL.
        lock (_gate)
        {
            using var cmd = _db.CreateCommand();
            // OR IGNORE means enqueuing an id that already exists keeps the first row unchanged,
            // including its attempt count and position.
            cmd.CommandText = """
INSERT OR IGNORE INTO outbox (id, type, payload, created_at, attempts, last_error)
VALUES ($id, $type, $payload, $created, 0, NULL)
""";
            cmd.Parameters.AddWithValue("$id", op.Id);
            // Stored as the enum member name, and PendingOps reads it back with Enum.Parse.
            // Renaming a member makes stored rows with the old name throw when read.
            cmd.Parameters.AddWithValue("$type", op.Type.ToString());
            // PendingOps deserializes this as Dictionary<string, string>, so the serialized
            // payload must have that shape to read back.
            cmd.Parameters.AddWithValue("$payload", JsonSerializer.Serialize(op.Payload));
            cmd.Parameters.AddWithValue("$created", Iso(op.CreatedAt));
            cmd.ExecuteNonQuery();
        }
    }

    /// <summary>
    /// Returns up to limit operations, oldest created_at first. Rows with equal created_at have no
    /// defined order between them.
    /// </summary>
    public List<OutboxOp> PendingOps(int limit = 100)
    {
        lock (_gate)
        {
            using var cmd = _db.CreateCommand();
            cmd.CommandText = "SELECT id, type, payload, created_at, attempts, last_error FROM outbox ORDER BY created_at ASC LIMIT $limit";
            cmd.Parameters.AddWithValue("$limit", limit);
            var list = new List<OutboxOp>();
            using var r = cmd.ExecuteReader();
            while (r.Read())
                list.Add(new OutboxOp
                {
                    Id = r.GetString(0),
                    Type = Enum.Parse<OutboxType>(r.GetString(1)),
                    Payload = JsonSerializer.Deserialize<Dictionary<string, string>>(r.GetString(2)) ?? new(),
                    CreatedAt = ParseIso(r.GetString(3)),
                    Attempts = r.GetInt32(4),
                    LastError = r.IsDBNull(5) ? null : r.GetString(5),
                });
            return list;
        }
    }

    /// <summary>
    /// Deletes one outbox row. Failed operations stay queued until this is called or WipeAll runs.
    /// </summary>
    public void RemoveOp(string id)
    {
        lock (_gate)
        {
            using var cmd = _db.CreateCommand();
            cmd.CommandText = "DELETE FROM outbox WHERE id = $id";
            cmd.Parameters.AddWithValue("$id", id);
            cmd.ExecuteNonQuery();
        }
    }

    /// <summary>
    /// Increments attempts and replaces last_error with the newest message. The row keeps its
    /// created_at, so it stays at the same place in PendingOps order.
    /// </summary>
    public void RecordOpFailure(string id, string error)
    {
        lock (_gate)
        {
            using var cmd = _db.CreateCommand();
            cmd.CommandText = "UPDATE outbox SET attempts = attempts + 1, last_error = $err WHERE id = $id";
            cmd.Parameters.AddWithValue("$err", error);
            cmd.Parameters.AddWithValue("$id", id);
            cmd.ExecuteNonQuery();
        }
    }

    // MARK: sync meta

    public (string? DeviceToken, string? LastCursor) SyncMeta()
    {
        // sync_meta holds at most one row, always with id 1.
        lock (_gate)
        {
            using var cmd = _db.CreateCommand();
            cmd.CommandText = "SELECT device_token, last_cursor FROM sync_meta WHERE id = 1";
            using var r = cmd.ExecuteReader();
            // With no row yet, both values are null.
            return r.Read() ? (r.GetString(0), r.IsDBNull(1) ? null : r.GetString(1)) : (null, null);
        }
    }

    /// <summary>
    /// Upserts the single row with id 1. A null cursor overwrites and clears the stored cursor.
    /// </summary>
    public void SetSyncMeta(string token, string? cursor, DateTimeOffset now)
    {
        lock (_gate)
        {
            using var cmd = _db.CreateCommand();
            cmd.CommandText = """
INSERT INTO sync_meta (id, device_token, last_cursor, updated_at)
VALUES (1, $t, $c, $u)
ON CONFLICT(id) DO UPDATE SET device_token = excluded.device_token,
    last_cursor = excluded.last_cursor, updated_at = excluded.updated_at
""";
            cmd.Parameters.AddWithValue("$t", token);
            cmd.Parameters.AddWithValue("$c", (object?)cursor ?? DBNull.Value);
            cmd.Parameters.AddWithValue("$u", Iso(now));
            cmd.ExecuteNonQuery();
        }
    }

    // MARK: todos — 백업·OS 달력. 서버와 아무 관계 없는 이 기기 전용 데이터.

    public void UpsertTodo(LocalTodo t, DateTimeOffset now)
    {
        // The upsert and the tombstone removal run as one command under the lock.
        lock (_gate)
        {
            using var cmd = _db.CreateCommand();
            cmd.CommandText = """
INSERT INTO todos
    (id, title, notes, due_at, has_time, reminder_at, done, completed_at, important,
     source_app_id, source_app_name, source_app_icon, created_at, updated_at)
VALUES ($id, $title, $notes, $due, $hasTime, $reminder, $done, $completed, $important,
        $srcId, $srcName, $srcIcon, $created, $updated)
ON CONFLICT(id) DO UPDATE SET
    title = excluded.title, notes = excluded.notes,
    due_at = excluded.due_at, has_time = excluded.has_time,
    reminder_at = excluded.reminder_at,
    done = excluded.done, completed_at = excluded.completed_at,
    important = excluded.important,
    source_app_id = excluded.source_app_id,
    source_app_name = excluded.source_app_name,
    source_app_icon = excluded.source_app_icon,
    updated_at = excluded.updated_at;
DELETE FROM todo_tombstones WHERE id = $id;
""";
            cmd.Parameters.AddWithValue("$id", t.Id);
            cmd.Parameters.AddWithValue("$title", t.Title);
            cmd.Parameters.AddWithValue("$notes", (object?)t.Notes ?? DBNull.Value);
            cmd.Parameters.AddWithValue("$due", IsoOrNull(t.DueAt) ?? (object)DBNull.Value);
            cmd.Parameters.AddWithValue("$hasTime", t.HasTime ? 1 : 0);
            cmd.Parameters.AddWithValue("$reminder", IsoOrNull(t.ReminderAt) ?? (object)DBNull.Value);
            cmd.Parameters.AddWithValue("$done", t.Done ? 1 : 0);
            cmd.Parameters.AddWithValue("$completed", IsoOrNull(t.CompletedAt) ?? (object)DBNull.Value);
            cmd.Parameters.AddWithValue("$important", t.Important ? 1 : 0);
            cmd.Parameters.AddWithValue("$srcId", (object?)t.SourceAppId ?? DBNull.Value);
            cmd.Parameters.AddWithValue("$srcName", (object?)t.SourceAppName ?? DBNull.Value);
            cmd.Parameters.AddWithValue("$srcIcon", (object?)t.SourceAppIcon ?? DBNull.Value);
            cmd.Parameters.AddWithValue("$created", Iso(t.CreatedAt));
            // updated_at always comes from now, not from t.UpdatedAt.
            cmd.Parameters.AddWithValue("$updated", Iso(now));
            cmd.ExecuteNonQuery();
        }
        Changed?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Removes the row and records the deletion time. Deleting an unknown id still writes a
    /// tombstone. Deleting again moves deleted_at to the newer time.
    /// </summary>
    public void DeleteTodo(string id, DateTimeOffset now)
    {
        lock (_gate)
        {
            using var cmd = _db.CreateCommand();
            cmd.CommandText = """
DELETE FROM todos WHERE id = $id;
INSERT INTO todo_tombstones (id, deleted_at) VALUES ($id, $at)
    ON CONFLICT(id) DO UPDATE SET deleted_at = excluded.deleted_at;
""";
            cmd.Parameters.AddWithValue("$id", id);
            cmd.Parameters.AddWithValue("$at", Iso(now));
            cmd.ExecuteNonQuery();
        }
        Changed?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// There is no ORDER BY, so the list order is whatever SQLite returns.
    /// </summary>
    public List<LocalTodo> Todos()
    {
        lock (_gate)
        {
            using var cmd = _db.CreateCommand();
            cmd.CommandText = "SELECT * FROM todos";
            var list = new List<LocalTodo>();
            using var r = cmd.ExecuteReader();
            while (r.Read())
            {
                string? S(string col) => r.IsDBNull(r.GetOrdinal(col)) ? null : r.GetString(r.GetOrdinal(col));
                // SQLite stores the flags as 0 or 1 integers, and any nonzero value reads as true.
                bool B(string col) => r.GetInt32(r.GetOrdinal(col)) != 0;
                list.Add(new LocalTodo
                {
                    Id = r.GetString(r.GetOrdinal("id")),
                    Title = r.GetString(r.GetOrdinal("title")),
                    Notes = S("notes"),
                    DueAt = ParseIsoOrNull(S("due_at")),
                    HasTime = B("has_time"),
                    ReminderAt = ParseIsoOrNull(S("reminder_at")),
                    Done = B("done"),
                    CompletedAt = ParseIsoOrNull(S("completed_at")),
                    Important = B("important"),
                    SourceAppId = S("source_app_id"),
                    SourceAppName = S("source_app_name"),
                    SourceAppIcon = S("source_app_icon"),
                    CreatedAt = ParseIso(r.GetString(r.GetOrdinal("created_at"))),
                    UpdatedAt = ParseIsoOrNull(S("updated_at")),
                });
            }
            return list;
        }
    }

    /// id → 지워진 시각. 병합이 "지운 뒤에 만들어진" 건만 되살리게 하려고 읽는다.
    public Dictionary<string, DateTimeOffset> TodoTombstones()
    {
        lock (_gate)
        {
            using var cmd = _db.CreateCommand();
            cmd.CommandText = "SELECT id, deleted_at FROM todo_tombstones";
            var dict = new Dictionary<string, DateTimeOffset>(StringComparer.Ordinal);
            using var r = cmd.ExecuteReader();
            while (r.Read()) dict[r.GetString(0)] = ParseIso(r.GetString(1));
            return dict;
        }
    }

    // MARK: ddays — todos와 같은 결의 이 기기 개인 데이터

    public void UpsertDDay(LocalDDay d, DateTimeOffset now)
    {
        // Saves the d-day and clears its tombstone in the same way UpsertTodo does.
        lock (_gate)
        {
            using var cmd = _db.CreateCommand();
            cmd.CommandText = """
INSERT INTO ddays
    (id, title, date, reminder_at, reminder_lead_days, symbol,
     calendar_kind, repeat_rule, lunar_year, lunar_month, lunar_day, is_leap_month,
     monthly_last_day, source_app_id, source_app_name, source_app_icon,
     created_at, updated_at)
VALUES ($id, $title, $date, $reminder, $leads, $symbol,
        $calKind, $repeat, $ly, $lm, $ld, $leap,
        $lastDay, $srcId, $srcName, $srcIcon,
        $created, $updated)
ON CONFLICT(id) DO UPDATE SET
    title = excluded.title, date = excluded.date,
    reminder_at = excluded.reminder_at,
    reminder_lead_days = excluded.reminder_lead_days,
    symbol = excluded.symbol,
    calendar_kind = excluded.calendar_kind, repeat_rule = excluded.repeat_rule,
    lunar_year = excluded.lunar_year, lunar_month = excluded.lunar_month,
    lunar_day = excluded.lunar_day, is_leap_month = excluded.is_leap_month,
    monthly_last_day = excluded.monthly_last_day,
    source_app_id = excluded.source_app_id,
    source_app_name = excluded.source_app_name,
    source_app_icon = excluded.source_app_icon,
    updated_at = excluded.updated_at;
DELETE FROM dday_tombstones WHERE id = $id;
""";
            cmd.Parameters.AddWithValue("$id", d.Id);
            cmd.Parameters.AddWithValue("$title", d.Title);
            // The date is stored as a full UTC instant in the same ISO format as the other
            // timestamps.
            cmd.Parameters.AddWithValue("$date", Iso(d.Date));
            cmd.Parameters.AddWithValue("$reminder", IsoOrNull(d.ReminderAt) ?? (object)DBNull.Value);
            // Example: [0, 1, 7] is stored as "0,1,7". An empty list is stored as "" rather than
            // NULL, and UnpackLeads turns it back into an empty list.
            cmd.Parameters.AddWithValue("$leads", PackLeads(d.ReminderLeadDays) ?? (object)DBNull.Value);
            cmd.Parameters.AddWithValue("$symbol", (object?)d.Symbol ?? DBNull.Value);
            // Only Solar and Lunar have text. Null or any other value is stored as NULL.
            cmd.Parameters.AddWithValue("$calKind", CalendarKindText(d.CalendarKind) ?? (object)DBNull.Value);
            cmd.Parameters.AddWithValue("$repeat", RepeatRuleText(d.RepeatRule) ?? (object)DBNull.Value);
            cmd.Parameters.AddWithValue("$ly", d.LunarYear ?? (object)DBNull.Value);
            cmd.Parameters.AddWithValue("$lm", d.LunarMonth ?? (object)DBNull.Value);
            cmd.Parameters.AddWithValue("$ld", d.LunarDay ?? (object)DBNull.Value);
            // Bit keeps three states: null stays NULL, true becomes 1, false becomes 0.
            cmd.Parameters.AddWithValue("$leap", Bit(d.IsLeapMonth) ?? (object)DBNull.Value);
            cmd.Parameters.AddWithValue("$lastDay", Bit(d.MonthlyLastDay) ?? (object)DBNull.Value);
            cmd.Parameters.AddWithValue("$srcId", (object?)d.SourceAppId ?? DBNull.Value);
            cmd.Parameters.AddWithValue("$srcName", (object?)d.SourceAppName ?? DBNull.Value);
            cmd.Parameters.AddWithValue("$srcIcon", (object?)d.SourceAppIcon ?? DBNull.Value);
            cmd.Parameters.AddWithValue("$created", Iso(d.CreatedAt));
            cmd.Parameters.AddWithValue("$updated", Iso(now));
            cmd.ExecuteNonQuery();
        }
        Changed?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Same delete-and-tombstone step as DeleteTodo, applied to the d-day tables.
    /// </summary>
    public void DeleteDDay(string id, DateTimeOffset now)
    {
        lock (_gate)
        {
            using var cmd = _db.CreateCommand();
            cmd.CommandText = """
DELETE FROM ddays WHERE id = $id;
INSERT INTO dday_tombstones (id, deleted_at) VALUES ($id, $at)
    ON CONFLICT(id) DO UPDATE SET deleted_at = excluded.deleted_at;
""";
            cmd.Parameters.AddWithValue("$id", id);
            cmd.Parameters.AddWithValue("$at", Iso(now));
            cmd.ExecuteNonQuery();
        }
        Changed?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// There is no ORDER BY, so the list order is whatever SQLite returns.
    /// </summary>
    public List<LocalDDay> DDays()
    {
        lock (_gate)
        {
            using var cmd = _db.CreateCommand();
            cmd.CommandText = "SELECT * FROM ddays";
            var list = new List<LocalDDay>();
            using var r = cmd.ExecuteReader();
            while (r.Read())
            {
                string? S(string col) => r.IsDBNull(r.GetOrdinal(col)) ? null : r.GetString(r.GetOrdinal(col));
                // Nullable integer read, used for the lunar fields.
                int? I(string col) => r.IsDBNull(r.GetOrdinal(col)) ? null : r.GetInt32(r.GetOrdinal(col));
                // Tri-state read that mirrors Bit: NULL gives null, 0 gives false, and any other
                // value gives true.
                bool? B(string col) => I(col) is { } v ? v != 0 : null;
                list.Add(new LocalDDay
                {
                    Id = r.GetString(r.GetOrdinal("id")),
                    Title = r.GetString(r.GetOrdinal("title")),
                    Date = ParseIso(r.GetString(r.GetOrdinal("date"))),
                    ReminderAt = ParseIsoOrNull(S("reminder_at")),
                    ReminderLeadDays = UnpackLeads(S("reminder_lead_days")),
                    Symbol = S("symbol"),
                    CalendarKind = ParseCalendarKind(S("calendar_kind")),
                    RepeatRule = ParseRepeatRule(S("repeat_rule")),
                    LunarYear = I("lunar_year"),
                    LunarMonth = I("lunar_month"),
                    LunarDay = I("lunar_day"),
                    IsLeapMonth = B("is_leap_month"),
                    MonthlyLastDay = B("monthly_last_day"),
                    SourceAppId = S("source_app_id"),
                    SourceAppName = S("source_app_name"),
                    SourceAppIcon = S("source_app_icon"),
                    CreatedAt = ParseIso(r.GetString(r.GetOrdinal("created_at"))),
                    UpdatedAt = ParseIsoOrNull(S("updated_at")),
                });
            }
            return list;
        }
    }

    /// <summary>
    /// Returns every d-day tombstone keyed by id with its deletion time.
    /// </summary>
    public Dictionary<string, DateTimeOffset> DDayTombstones()
    {
        lock (_gate)
        {
            using var cmd = _db.CreateCommand();
            cmd.CommandText = "SELECT id, deleted_at FROM dday_tombstones";
            var dict = new Dictionary<string, DateTimeOffset>(StringComparer.Ordinal);
            using var r = cmd.ExecuteReader();
            while (r.Read()) dict[r.GetString(0)] = ParseIso(r.GetString(1));
            return dict;
        }
    }

    // ddays 칸은 맥 Codable과 로컬이 같은 값을 공유하므로 변환은 여기(와 백업 계층) 한 곳에서만 한다.

    private static long? Bit(bool? v) => v is { } b ? (b ? 1 : 0) : null;

    /// <summary>
    /// Joins the lead days with commas and no spaces. A null list stays null.
    /// </summary>
    private static string? PackLeads(IReadOnlyList<int>? leads) =>
        leads is null ? null : string.Join(",", leads);

    /// <summary>
    /// Reverses PackLeads. Pieces that are not integers are dropped: "1,x,7" gives [1, 7].
    /// NumberStyles.Integer allows surrounding spaces, so "0, 1" gives [0, 1].
    /// </summary>
    private static IReadOnlyList<int>? UnpackLeads(string? packed)
    {
        if (packed is null) return null;
        // RemoveEmptyEntries makes "" and ",," both give an empty list rather than a failed parse.
        var parts = packed.Split(',', StringSplitOptions.RemoveEmptyEntries);
        var list = new List<int>(parts.Length);
        foreach (var p in parts)
            if (int.TryParse(p, NumberStyles.Integer, CultureInfo.InvariantCulture, out var v)) list.Add(v);
        return list;
    }

    /// <summary>
    /// Writes the enum as lowercase text. Null or unlisted values become NULL.
    /// </summary>
    private static string? CalendarKindText(DDayCalendarKind? k) => k switch
    {
        DDayCalendarKind.Solar => "solar",
        DDayCalendarKind.Lunar => "lunar",
        _ => null,
    };

    /// <summary>
    /// Text other than the two known words, including NULL, reads as null.
    /// </summary>
    private static DDayCalendarKind? ParseCalendarKind(string? s) => s switch
    {
        "solar" => DDayCalendarKind.Solar,
        "lunar" => DDayCalendarKind.Lunar,
        _ => null,
    };

    /// <summary>
    /// Weekly, Monthly and Yearly have text. Null or any other value is stored as NULL.
    /// </summary>
    private static string? RepeatRuleText(DDayRepeatRule? r) => r switch
    {
        DDayRepeatRule.Weekly => "weekly",
        DDayRepeatRule.Monthly => "monthly",
        DDayRepeatRule.Yearly => "yearly",
        _ => null,
    };

    /// <summary>
    /// Unknown text reads as null, the same as a NULL column.
    /// </summary>
    private static DDayRepeatRule? ParseRepeatRule(string? s) => s switch
    {
        "weekly" => DDayRepeatRule.Weekly,
        "monthly" => DDayRepeatRule.Monthly,
        "yearly" => DDayRepeatRule.Yearly,
        _ => null,
    };

    // MARK: wipe

    public void WipeAll()
    {
        lock (_gate) Exec(
"""
DELETE FROM inbox_items; DELETE FROM subscriptions; DELETE FROM outbox; DELETE FROM sync_meta;
""");
        Changed?.Invoke(this, EventArgs.Empty);
    }

    // MARK: prune

    /// keep_per_app newest messages per app + drop tombstones older than X days.
    public void Prune(int keepPerApp, int tombstoneOlderThanDays, DateTimeOffset now)
    {
        // Both pruning passes run in one transaction under the lock. No Changed is raised.
        lock (_gate)
        {
            using var tx = _db.BeginTransaction();
            using (var cmd = _db.CreateCommand())
            {
                cmd.Transaction = tx;
                // Tombstones are aged by the message's created_at, not by the time of deletion.
                // Example: with 30 days, any tombstone created more than 30 days before now is
                // removed, after which UpsertMessages no longer skips that id.
                cmd.CommandText = "DELETE FROM inbox_items WHERE locally_deleted = 1 AND created_at < $cut";
                cmd.Parameters.AddWithValue("$cut", Iso(now.AddDays(-tombstoneOlderThanDays)));
                cmd.ExecuteNonQuery();
            }
            var apps = new List<string>();
            using (var cmd = _db.CreateCommand())
            {
                cmd.Transaction = tx;
                // Reads the app ids after the tombstone purge, so apps left with no rows are not
                // visited.
                cmd.CommandText = "SELECT DISTINCT app_id FROM inbox_items";
                using var r = cmd.ExecuteReader();
                while (r.Read()) apps.Add(r.GetString(0));
            }
            foreach (var app in apps)
            {
                using var cmd = _db.CreateCommand();
                cmd.Transaction = tx;
                // Keeps the keepPerApp newest live messages of the app and deletes the older ones.
                // Tombstones are not affected. Example: 120 live messages with keep 100 deletes
                // the 20 oldest. keep 0 deletes every live message, and a negative keep deletes
                // none because LIMIT becomes unlimited.
                cmd.CommandText = """
DELETE FROM inbox_items
WHERE app_id = $app AND locally_deleted = 0 AND message_id NOT IN (
    SELECT message_id FROM inbox_items
    WHERE app_id = $app AND locally_deleted = 0
    ORDER BY created_at DESC LIMIT $keep
)
""";
                cmd.Parameters.AddWithValue("$app", app);
                cmd.Parameters.AddWithValue("$keep", keepPerApp);
                cmd.ExecuteNonQuery();
            }
            tx.Commit();
        }
    }

    /// 가장 오래된 pull 윈도우 안(newerThan 이후 도착한)인데 서버 피드에는 없는 메시지 = 서버에서 지워진 것 → 로컬에서도 제거.
    /// AppRetentionDays로 이미 윈도우 밖으로 나간 메시지는 건드리지 않는다(서버에 남아 있어도 n배치만으론 확인 불가).
    /// pull 실패(onPageError) 시엔 호출 금지 — 부분 피드로 오판하면 멀쩡한 메시지를 지운다.
    public int ReconcileRemove(ISet<string> serverIds, DateTimeOffset newerThan)
    {
        // Filled under the lock but read afterwards to decide whether to raise Changed and what to
        // return.
        var removed = new List<string>();
        lock (_gate)
        {
            using (var cmd = _db.CreateCommand())
            {
                // Only live messages created at or after newerThan are compared against the server
                // list. Older ones are never removed here.
                cmd.CommandText = "SELECT message_id FROM inbox_items WHERE locally_deleted = 0 AND created_at >= $h";
                cmd.Parameters.AddWithValue("$h", Iso(newerThan));
                using var r = cmd.ExecuteReader();
                while (r.Read())
                {
                    var id = r.GetString(0);
                    // Example: local live ids a, b and c are in the window and serverIds holds a
                    // and c, so only b is removed and the method returns 1.
                    if (!serverIds.Contains(id)) removed.Add(id);
                }
            }
            // Rows are hard-deleted rather than tombstoned, so the same id sent again later is
            // inserted as a new message.
            using var tx = _db.BeginTransaction();
            foreach (var id in removed)
            {
                using var del = _db.CreateCommand();
                del.Transaction = tx;
                del.CommandText = "DELETE FROM inbox_items WHERE message_id = $id";
                del.Parameters.AddWithValue("$id", id);
                del.ExecuteNonQuery();
            }
            tx.Commit();
        }
        if (removed.Count > 0) Changed?.Invoke(this, EventArgs.Empty);
        return removed.Count;
    }

    private void EnsureColumn(string table, string column, string ddl)
    {
        lock (_gate)
        {
            using var cmd = _db.CreateCommand();
            cmd.CommandText = $"PRAGMA table_info({table})";
            // The reader and command belong to the lock block and are disposed when it ends,
            // before the ALTER TABLE runs.
            using var r = cmd.ExecuteReader();
            while (r.Read())
                if (string.Equals(r.GetString(r.GetOrdinal("name")), column, StringComparison.Ordinal)) return;
        }
        // An ALTER TABLE ... ADD COLUMN leaves existing rows with NULL in the new column.
        Exec($"ALTER TABLE {table} ADD COLUMN {column} {ddl}");
    }

    /// <summary>
    /// Runs SQL text with no parameters. Every statement in it is executed, which Migrate and
    /// WipeAll rely on.
    /// </summary>
    private void Exec(string sql)
    {
        lock (_gate)
        {
            using var cmd = _db.CreateCommand();
            cmd.CommandText = sql;
            cmd.ExecuteNonQuery();
        }
    }

    public void Dispose()
    {
        // Taking the lock first makes Dispose wait for any call that is still using the
        // connection.
        lock (_gate) _db.Dispose();
    }
}
