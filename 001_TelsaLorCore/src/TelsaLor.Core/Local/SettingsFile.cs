/*
 * Keeps string and 32-bit integer settings in a JSON object file. The constructor loads the file
 * once into an in-memory dictionary. All reads and writes share one lock, and every successful
 * change rewrites the whole file while still holding that lock.
 */
using System.Text.Json;
namespace TelsaLor.Core.Local;
/// <summary>통보 설정 파일. 스레드 세이프.</summary>
public sealed class SettingsFile
{
    private readonly string _path;
    private readonly Dictionary<string, object> _values;
    private readonly object _gate = new();
    public SettingsFile(string path)
    {
        _path = path;
        _values = Load(path);
    }
    public string? GetString(string key)
    {
        // A key that holds an int reads as null here, and GetInt likewise returns null for a
        // string.
        lock (_gate) return _values.TryGetValue(key, out var v) ? v as string : null;
    }
    public int? GetInt(string key)
    {
        lock (_gate) return _values.TryGetValue(key, out var v) && v is int n ? n : null;
    }
    public void Set(string key, string value) => Put(key, value);
    public void Set(string key, int value) => Put(key, value);
    public void Remove(string key)
    {
        // The file is rewritten only when the key existed.
        lock (_gate) { if (_values.Remove(key)) Save(); }
    }
    private void Put(string key, object value)
    {
        lock (_gate) { _values[key] = value; Save(); }
    }
    private static Dictionary<string, object> Load(string path)
    {
        var d = new Dictionary<string, object>(StringComparer.Ordinal);
        if (!File.Exists(path)) return d;
        try
        {
            using var doc = JsonDocument.Parse(File.ReadAllBytes(path));
            if (doc.RootElement.ValueKind != JsonValueKind.Object) return d;
            foreach (var p in doc.RootElement.EnumerateObject())
            {
                // Other value kinds are dropped on load, as are numbers outside Int32 range (for
                // example 3.5 or 5000000000), so the next save erases them from the file.
                if (p.Value.ValueKind == JsonValueKind.String) d[p.Name] = p.Value.GetString()!;
                else if (p.Value.ValueKind == JsonValueKind.Number && p.Value.TryGetInt32(out var n)) d[p.Name] = n;
            }
        }
        catch (Exception ex) when (ex is JsonException or IOException) { d.Clear(); }
        // A parse or read failure yields an empty store, not a partial one.
        return d;
    }
    private void Save()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(_path)!);
        // Writing the full JSON to a sibling file and then moving it over the target keeps a
        // mid-write failure from leaving a truncated settings file.
        var tmp = _path + ".tmp";
        using (var fs = File.Create(tmp))
        using (var w = new Utf8JsonWriter(fs, new JsonWriterOptions { Indented = true }))
        {
            w.WriteStartObject();
            foreach (var (k, v) in _values)
            {
                switch (v)
                {
                    case string s: w.WriteString(k, s); break;
                    case int n: w.WriteNumber(k, n); break;
                }
            }
            w.WriteEndObject();
        }
        File.Move(tmp, _path, overwrite: true);
    }
}
