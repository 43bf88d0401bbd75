using System;

namespace TelsaLor.Core.Local;

public sealed record TodoReminder(string Id, string Title, string Body, DateTimeOffset FireAt, string TodoId);
