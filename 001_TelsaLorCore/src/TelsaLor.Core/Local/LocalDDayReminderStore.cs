namespace TelsaLor.Core.Local;

using System;

/// <summary>스케줄된 D-day 리마인더.</summary>
public sealed record DDayReminder(string Id, string Title, string Body, DateTimeOffset FireAt, string DDayId);
