using System.Collections.Generic;
using System.Net.Http.Headers;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;
using Microsoft.Data.Sqlite;

namespace TelsaLor.Core.Operator;

// ============================================================================
// EmojiPalette — 表情面板目录的镜像类型。
//
// 数据结构：
//   分类 → {Key, Label, Emoji:[...]}
// Operator 端的 emoji picker 用。
//
// 字段名通过 JsonPropertyName 显式映射为 camelCase；
// JSON 读取时允许注释和尾随逗号。
// ============================================================================
internal sealed record EmojiCategory(
    [property: JsonPropertyName("key")] string Key,
    [property: JsonPropertyName("label")] string Label,
    [property: JsonPropertyName("emoji")] IReadOnlyList<string> Emoji);

internal sealed record EmojiPalette(
    [property: JsonPropertyName("version")] int Version,
    [property: JsonPropertyName("recentsMax")] int RecentsMax,
    [property: JsonPropertyName("categories")] IReadOnlyList<EmojiCategory> Categories);

// 结构同形的具名反序列化类（非匿名类型——匿名类型无法跨方法边界反序列化）。
[JsonSourceGenerationOptions(ReadCommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true)]
[JsonSerializable(typeof(EmojiPalette))]
internal sealed partial class EmojiPaletteJsonContext : JsonSerializerContext;
