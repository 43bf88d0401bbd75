using System.Collections.Generic;
using System.Net.Http.Headers;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;
using Microsoft.Data.Sqlite;

namespace TelsaLor.Core.Operator;

// 结构同形的具名反序列化类（非匿名类型——匿名类型无法跨方法边界反序列化）。
[JsonSourceGenerationOptions(ReadCommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true)]
[JsonSerializable(typeof(EmojiPalette))]
internal sealed partial class EmojiPaletteJsonContext : JsonSerializerContext;
