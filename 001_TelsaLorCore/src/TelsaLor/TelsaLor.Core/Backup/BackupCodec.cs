/*
 * Converts a backup document between its domain objects and indented UTF-8 JSON. Encode walks the
 * document from the top down. It writes required fields unconditionally and optional ones only
 * when non-null, so a null section or field becomes an absent key. Decode checks the byte count,
 * parses, validates the format marker and version, and then reads each section through Lossy,
 * which keeps well-formed items and counts the rest. The field readers Str, Num, Flag and Ints
 * turn any wrong JSON type into null, so a mistyped optional field reads as missing and a mistyped
 * required field drops its whole item.
 */
using System.Text;
using System.Text.Json;

namespace TelsaLor.Core.Backup;

/// <summary>
/// 백업 파일 JSON ↔ 도메인 타입.
/// </summary>
/// <remarks>
/// 쓸 때는 값이 있는 필드만 담고, 읽을 때는 타입이 맞지 않는 필드를 없는 것으로 본다.
/// </remarks>
public static class BackupCodec
{
    public const string Platform = "windows";

    // 백업 파일 1개의 상한.
    private const long MaxBackupBytes = BackupLimits.MaxBytes;

    /// <summary>파일 한 건의 크기 한도. 초과하면 파일을 보기 전에 거절한다.</summary>
    public static void CheckSize(long bytes)
    {
        // Only a strictly larger count is rejected, so a file exactly at the limit passes. Callers
        // can run this on a file length before reading any bytes, and Decode repeats it on the
        // array length.
        if (bytes > MaxBackupBytes)
            throw new BackupDecodeException(BackupDecodeError.TooLarge, 0);
    }

    /// <summary>
    /// 백업 문서를 JSON 바이트로 쓴다(내보내기).
    /// </summary>
    public static byte[] Encode(BackupFile file)
    {
        // The writer is disposed in the inner block so that it flushes its buffered output into
        // the stream before ToArray copies the stream.
        using var stream = new MemoryStream();
        using (var w = new Utf8JsonWriter(stream, new JsonWriterOptions
        {
            Indented = true,
            // 한글이 \uXXXX 로 풀리면 사람이 읽을 수 없다.
            Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
        }))
        {
            w.WriteStartObject();
            w.WriteString("format", file.Format);
            w.WriteNumber("version", file.Version);
            // exported_at is the only optional top-level field. The source and sections objects
            // are always written, so a document whose sections are all null still gets "sections":
            // {}.
            if (file.ExportedAt != null) w.WriteString("exported_at", file.ExportedAt);
            w.WriteStartObject("source");
            w.WriteString("platform", file.Source.Platform);
            w.WriteString("app_version", file.Source.AppVersion);
            w.WriteEndObject();
            w.WriteStartObject("sections");
            // The call order fixes the key order in the output. A null list omits its key
            // entirely, while an empty list writes [], so the reader can tell "not included" from
            // "included but empty".
            WriteArray(w, "ddays", file.Sections.DDays, WriteDDay);
            WriteArray(w, "todos", file.Sections.Todos, WriteTodo);
            WriteArray(w, "subscriptions", file.Sections.Subscriptions, WriteSubscription);
            w.WriteEndObject();
            w.WriteEndObject();
        }
        return stream.ToArray();
    }

    /// <summary>
    /// One helper serves all three sections: the per-item writer is passed in, and each item writer
    /// opens and closes its own object inside the array.
    /// </summary>
    private static void WriteArray<T>(Utf8JsonWriter w, string name,
        IReadOnlyList<T>? items, Action<Utf8JsonWriter, T> write)
    {
        if (items is null) return;
        w.WriteStartArray(name);
        foreach (var it in items) write(w, it);
        w.WriteEndArray();
    }

    private static void WriteDDay(Utf8JsonWriter w, BackupDDay d)
    {
        // id, title, date and created_at are written unconditionally. They are the same four
        // fields ReadDDay requires, so they must hold strings for the item to survive a round
        // trip.
        w.WriteStartObject();
        w.WriteString("id", d.Id);
        w.WriteString("title", d.Title);
        w.WriteString("date", d.Date);
        WriteIfPresent(w, "calendar_kind", d.CalendarKind);
        WriteIfPresent(w, "lunar_year", d.LunarYear);
        WriteIfPresent(w, "lunar_month", d.LunarMonth);
        WriteIfPresent(w, "lunar_day", d.LunarDay);
        WriteIfPresent(w, "is_leap_month", d.IsLeapMonth);
        WriteIfPresent(w, "repeat_rule", d.RepeatRule);
        WriteIfPresent(w, "monthly_last_day", d.MonthlyLastDay);
        WriteIfPresent(w, "symbol", d.Symbol);
        WriteIfPresent(w, "reminder_time", d.ReminderTime);
        var lead = d.ReminderLeadDays;
        if (lead != null)
        {
            // 배열은 빈 것도 "쓰여 있었다"로 구분된다(읽는 쪽에서 null과 다르다) — 조건을 내용 유무가
            // 아니라 배열의 존재로 두는 이유.
            w.WriteStartArray("reminder_lead_days");
            foreach (var x in lead) w.WriteNumberValue(x);
            w.WriteEndArray();
        }
        WriteIfPresent(w, "source_app_id", d.SourceAppId);
        WriteIfPresent(w, "source_app_name", d.SourceAppName);
        WriteIfPresent(w, "source_app_icon", d.SourceAppIcon);
        w.WriteString("created_at", d.CreatedAt);
        WriteIfPresent(w, "updated_at", d.UpdatedAt);
        w.WriteEndObject();
    }

    /// <summary>
    /// done is always written as a boolean, although ReadTodo treats it as optional and defaults it
    /// to false.
    /// </summary>
    private static void WriteTodo(Utf8JsonWriter w, BackupTodo t)
    {
        w.WriteStartObject();
        w.WriteString("id", t.Id);
        w.WriteString("title", t.Title);
        WriteIfPresent(w, "notes", t.Notes);
        WriteIfPresent(w, "due_at", t.DueAt);
        WriteIfPresent(w, "due_date", t.DueDate);
        WriteIfPresent(w, "has_time", t.HasTime);
        WriteIfPresent(w, "reminder_at", t.ReminderAt);
        w.WriteBoolean("done", t.Done);
        WriteIfPresent(w, "completed_at", t.CompletedAt);
        WriteIfPresent(w, "important", t.Important);
        WriteIfPresent(w, "source_app_id", t.SourceAppId);
        WriteIfPresent(w, "source_app_name", t.SourceAppName);
        WriteIfPresent(w, "source_app_icon", t.SourceAppIcon);
        w.WriteString("created_at", t.CreatedAt);
        WriteIfPresent(w, "updated_at", t.UpdatedAt);
        w.WriteEndObject();
    }

    /// <summary>
    /// application_id and subscribe_code are the two fields ReadSubscription requires. name is
    /// always written, but on read it falls back to application_id.
    /// </summary>
    private static void WriteSubscription(Utf8JsonWriter w, BackupSubscription s)
    {
        w.WriteStartObject();
        w.WriteString("application_id", s.ApplicationId);
        w.WriteString("name", s.Name);
        WriteIfPresent(w, "icon", s.Icon);
        w.WriteString("subscribe_code", s.SubscribeCode);
        WriteIfPresent(w, "external_id", s.ExternalId);
        w.WriteEndObject();
    }

    private static void WriteIfPresent(Utf8JsonWriter w, string name, string? value)
    {
        // "" 인데 필드를 생략하면 읽는 쪽이 null 과 "비움" 을 구별하지 못한다 — 값이 있으면 그대로 쓴다.
        if (value != null) w.WriteString(name, value);
    }

    /// <summary>
    /// The int? and bool? overloads follow the same rule: null omits the key, and any value,
    /// including 0 or false, is written.
    /// </summary>
    private static void WriteIfPresent(Utf8JsonWriter w, string name, int? value)
    {
        if (value is { } x) w.WriteNumber(name, x);
    }
    private static void WriteIfPresent(Utf8JsonWriter w, string name, bool? value)
    {
        if (value is { } x) w.WriteBoolean(name, x);
    }

    /// <summary>
    /// JSON 바이트를 도메인 타입으로 푼다(가져오기).
    /// </summary>
    /// <remarks>
    /// <para>
    /// 형식이 깨진 파일도 <see cref="BackupDecodeException"/>로 돌아오게 둘러싼다 — <c>JsonException</c>
    /// 은 라이브러리 안쪽 타입이라 호출부에 노출하지 않는다.
    /// </para>
    /// <para>
    /// 형식이 깨진 항목은 백업 전체를 거절하지 않고 <b>건너뛴다</b>. 건너뛴 수와 id 는 섹션에 담긴다.
    /// </para>
    /// </remarks>
    public static BackupFile Decode(byte[] data)
    {
        // The size check comes first, so an oversized array is rejected as TooLarge before any
        // parsing.
        CheckSize(data.Length);
        JsonDocument doc;
        // Only JsonException is translated, so malformed JSON surfaces as NotBackupFile.
        try { doc = JsonDocument.Parse(data); }
        catch (JsonException) { throw new BackupDecodeException(BackupDecodeError.NotBackupFile, 0); }
        // JsonDocument holds pooled memory, so it is disposed only after every value has been
        // copied out into domain objects.
        using (doc)
        {
            var root = doc.RootElement;
            // A top-level array is rejected here. So is an object whose format is missing, not a
            // string, or a different value, because Str returns null for a non-string, and null
            // never equals FormatId.
            if (root.ValueKind != JsonValueKind.Object
                || Str(root, "format") != BackupFile.FormatId)
            {
                // 형식 표지가 없는 문서(남의 JSON, 쓰레기)는 다른 종류의 파일이다.
                throw new BackupDecodeException(BackupDecodeError.NotBackupFile, 0);
            }
            // A missing or non-integer version is taken as 1, so "version": "1" or 1.5 both decode
            // as version 1. A value of 0 or below is NotBackupFile. With CurrentVersion 1, a value
            // of 2 throws UnsupportedVersion carrying 2.
            var version = Num(root, "version") ?? 1;
            if (version < 1) throw new BackupDecodeException(BackupDecodeError.NotBackupFile, 0);
            if (version > BackupFile.CurrentVersion)
                throw new BackupDecodeException(BackupDecodeError.UnsupportedVersion, version);

            // Source is never null. A missing or non-object source becomes platform "unknown" with
            // app_version "", and each missing key inside an object source gets the same default
            // separately.
            var source = new BackupSource("unknown", "");
            if (root.TryGetProperty("source", out var srcEl) && srcEl.ValueKind == JsonValueKind.Object)
            {
                source = new BackupSource(Str(srcEl, "platform") ?? "unknown",
                                          Str(srcEl, "app_version") ?? "");
            }

            // When sections is missing or not an object, every list stays null and every dropped
            // count stays 0, which means "nothing included" rather than "empty".
            var sections = new BackupSections();
            if (root.TryGetProperty("sections", out var secEl)
                && secEl.ValueKind == JsonValueKind.Object)
            {
                var (ddays, dDroppedN, dDroppedIds) = Lossy(secEl, "ddays", ReadDDay);
                var (todos, tDroppedN, tDroppedIds) = Lossy(secEl, "todos", ReadTodo);
                var (subs, sDroppedN, _) = Lossy(secEl, "subscriptions", ReadSubscription);
                sections = new BackupSections
                {
                    DDays = ddays,
                    Todos = todos,
                    Subscriptions = subs,
                    DroppedDDays = dDroppedN,
                    DroppedTodos = tDroppedN,
                    DroppedSubscriptions = sDroppedN,
                    DroppedDDayIds = dDroppedIds,
                    DroppedTodoIds = tDroppedIds,
                };
            }

            // Format is set from the constant rather than re-read, since the check above already
            // proved the two are equal.
            return new BackupFile
            {
                Format = BackupFile.FormatId,
                Version = version,
                ExportedAt = Str(root, "exported_at"),
                Source = source,
                Sections = sections,
            };
        }
    }

    /// <summary>
    /// 섹션의 항목을 하나씩 읽는다. 값이 배열이 아니면 섹션이 없는 것과 같다(null). 항목이 객체가 아니거나
    /// <c>read</c> 가 null 을 돌려주면 그 항목만 빠지고 수를 센다. 빠진 항목에 id 가 있으면 함께 모은다.
    /// </summary>
    private static (IReadOnlyList<T>?, int, IReadOnlyList<string>) Lossy<T>(
        JsonElement secEl, string key, Func<JsonElement, T?> read) where T : class
    {
        // A missing key and a non-array value both give null with a dropped count of 0. A section
        // of the wrong type is therefore treated as absent, not as all-dropped.
        if (!secEl.TryGetProperty(key, out var el) || el.ValueKind != JsonValueKind.Array)
            return (null, 0, Array.Empty<string>());
        var items = new List<T>();
        var droppedIds = new List<string>();
        var dropped = 0;
        foreach (var e in el.EnumerateArray())
        {
            // Non-object elements such as numbers or null count as dropped without calling read.
            // read itself returns null when a required field is missing or mistyped.
            var item = e.ValueKind == JsonValueKind.Object ? read(e) : null;
            if (item != null) items.Add(item);
            else
            {
                dropped++;
                // For example, ddays [{"id":"a","title":"t"}, 5] yields no items, dropped 2 and
                // ids ["a"]. The object lacks date and created_at, and the number has no id to
                // read.
                if (e.ValueKind == JsonValueKind.Object && Str(e, "id") is { } id) droppedIds.Add(id);
            }
        }
        return (items, dropped, droppedIds);
    }

    /// <summary>
    /// Optional fields go through the lenient readers, so a mistyped optional field becomes null
    /// while the item itself is kept.
    /// </summary>
    private static BackupDDay? ReadDDay(JsonElement e)
    {
        // id/title/date/created_at 이 필수다.
        if (Str(e, "id") is not { } id || Str(e, "title") is not { } title
            || Str(e, "date") is not { } date || Str(e, "created_at") is not { } createdAt)
            return null;
        return new BackupDDay
        {
            Id = id,
            Title = title,
            Date = date,
            CalendarKind = Str(e, "calendar_kind"),
            LunarYear = Num(e, "lunar_year"),
            LunarMonth = Num(e, "lunar_month"),
            LunarDay = Num(e, "lunar_day"),
            IsLeapMonth = Flag(e, "is_leap_month"),
            RepeatRule = Str(e, "repeat_rule"),
            MonthlyLastDay = Flag(e, "monthly_last_day"),
            Symbol = Str(e, "symbol"),
            ReminderTime = Str(e, "reminder_time"),
            ReminderLeadDays = Ints(e, "reminder_lead_days"),
            SourceAppId = Str(e, "source_app_id"),
            SourceAppName = Str(e, "source_app_name"),
            SourceAppIcon = Str(e, "source_app_icon"),
            CreatedAt = createdAt,
            UpdatedAt = Str(e, "updated_at"),
        };
    }

    private static BackupTodo? ReadTodo(JsonElement e)
    {
        // done 은 필수가 아니다 — 빠지면 미완료로 받는다.
        if (Str(e, "id") is not { } id || Str(e, "title") is not { } title
            || Str(e, "created_at") is not { } createdAt)
            return null;
        return new BackupTodo
        {
            Id = id,
            Title = title,
            Notes = Str(e, "notes"),
            DueAt = Str(e, "due_at"),
            DueDate = Str(e, "due_date"),
            HasTime = Flag(e, "has_time"),
            ReminderAt = Str(e, "reminder_at"),
            Done = Flag(e, "done") ?? false,
            CompletedAt = Str(e, "completed_at"),
            Important = Flag(e, "important"),
            SourceAppId = Str(e, "source_app_id"),
            SourceAppName = Str(e, "source_app_name"),
            SourceAppIcon = Str(e, "source_app_icon"),
            CreatedAt = createdAt,
            UpdatedAt = Str(e, "updated_at"),
        };
    }

    private static BackupSubscription? ReadSubscription(JsonElement e)
    {
        // name 이 없으면 application_id 로 채운다.
        // external_id 는 필수가 아니다.
        if (Str(e, "application_id") is not { } appId
            || Str(e, "subscribe_code") is not { } code) return null;
        // Name falls back to application_id, so a missing or non-string name never leaves Name
        // null. An empty-string name is kept as it is.
        return new BackupSubscription
        {
            ApplicationId = appId,
            Name = Str(e, "name") ?? appId,
            Icon = Str(e, "icon"),
            SubscribeCode = code,
            ExternalId = Str(e, "external_id"),
        };
    }

    // MARK: - 필드 읽기 — 타입이 다르면 null.

    private static string? Str(JsonElement e, string name) =>
        e.TryGetProperty(name, out var v) && v.ValueKind == JsonValueKind.String
            ? v.GetString() : null;

    /// <summary>
    /// Rejects numbers that are fractional or outside the Int32 range, so 1.5 or 3000000000 reads
    /// as null, the same as a missing key.
    /// </summary>
    private static int? Num(JsonElement e, string name) =>
        e.TryGetProperty(name, out var v) && v.ValueKind == JsonValueKind.Number
            && v.TryGetInt32(out var n) ? n : null;

    private static bool? Flag(JsonElement e, string name)
    {
        // Only the JSON literals true and false count. The string "true", the number 1 or a JSON
        // null all give null.
        if (!e.TryGetProperty(name, out var v)) return null;
        if (v.ValueKind == JsonValueKind.True) return true;
        if (v.ValueKind == JsonValueKind.False) return false;
        return null;
    }

    private static IReadOnlyList<int>? Ints(JsonElement e, string name)
    {
        // A non-array value gives null, but an empty array gives an empty list, keeping the
        // distinction the writer preserves.
        if (!e.TryGetProperty(name, out var el) || el.ValueKind != JsonValueKind.Array)
            return null;
        var list = new List<int>();
        // Elements that are not Int32 numbers are skipped without being counted, so [1, "x", 3]
        // reads as [1, 3].
        foreach (var x in el.EnumerateArray())
            if (x.ValueKind == JsonValueKind.Number && x.TryGetInt32(out var n)) list.Add(n);
        return list;
    }
}
