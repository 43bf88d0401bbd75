/*
 * Runs client-side checks on a composed message before it is sent. Validate covers the body, the
 * choices and the deadline; ValidateSchedule covers an optional send time. Each returns the first
 * failing message constant, or null when the input passes. HasUnattachedLink flags a link that was
 * typed but never attached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelsaLor.Core.Api;

namespace TelsaLor.Core.Operator;

/// <summary>Pre-submit composer checks that mirror the server's rules.</summary>
public static class ComposerValidation
{
    public const string BodyRequired = "내용을 입력해 주세요.";
    public const string ChoicesRequired = "선택지를 2개 이상 입력해 주세요.";
    public const string DuplicateChoice = "같은 선택지가 두 번 들어갔습니다.";
    public const string ExpiryMustBeFuture = "마감 시각은 지금 이후여야 합니다.";
    public const string ScheduleTooSoon = "예약 시각은 최소 1분 뒤여야 합니다.";
    public const string ScheduleTooFar = "예약은 30일 이내만 가능합니다.";
    public const string ExpiryMustFollowSchedule = "마감 시각은 예약 발송 이후여야 합니다.";

    /// <summary>Returns the first failing check's user-facing message, or null when valid.</summary>
    public static string? Validate(
        string kind,
        string body,
        IReadOnlyList<string>? choices,
        DateTimeOffset? expiresAt,
        bool followUp,
        DateTimeOffset now)
    {
        if (string.IsNullOrWhiteSpace(body)) return BodyRequired;
        if (kind != "ask") return null;

        var normalized = (choices ?? Array.Empty<string>()).Select(c => c.Trim()).ToList();
        // A follow-up ask may have no choices at all. Otherwise, or once any choice is given, at
        // least two non-blank choices are required.
        if (!followUp || normalized.Count != 0)
        {
            if (normalized.Any(string.IsNullOrEmpty) || normalized.Count < 2) return ChoicesRequired;
            // Duplicates are found after trimming, with ordinal comparison, so " a" and "a" clash
            // but "A" and "a" do not.
            if (normalized.Distinct(StringComparer.Ordinal).Count() != normalized.Count) return DuplicateChoice;
        }

        if (expiresAt is { } deadline && deadline <= now) return ExpiryMustBeFuture;
        return null;
    }

    public static string? ValidateSchedule(
        DateTimeOffset? scheduledAt,
        string kind,
        DateTimeOffset? expiresAt,
        DateTimeOffset now)
    {
        if (scheduledAt is not { } at) return null;
        // The window runs from one minute to 30 days ahead, both ends inclusive. With now at
        // 10:00, 10:01 passes and 10:00:59 fails.
        if (at < now.AddMinutes(1)) return ScheduleTooSoon;
        if (at > now.AddDays(30)) return ScheduleTooFar;
        // An ask's deadline must fall strictly after the scheduled send.
        if (kind == "ask" && expiresAt is { } deadline && deadline <= at) return ExpiryMustFollowSchedule;
        return null;
    }

    public static bool HasUnattachedLink(string linkText, bool attachmentIsEmpty) =>
        attachmentIsEmpty && ImageAttachment.NormalizedLink(linkText) is not null;
}
