/*
 * Compares edited channel settings against the current ConsoleAppDetail and returns only the
 * changed fields, keyed by their wire names; an empty dictionary means nothing changed.
 */
using System.Collections.Generic;
using TelsaLor.Core.Api;

namespace TelsaLor.Core.Operator;

/// <summary>Builds the changed-fields-only patch for a channel's settings.</summary>
public static class ChannelSettingsPatch
{
    public static Dictionary<string, string> Fields(
        ConsoleAppDetail ch,
        string name,
        string desc,
        string welcomeTitle,
        string welcomeBody,
        string extMode,
        string extPrompt,
        string? icon = null)
    {
        var fields = new Dictionary<string, string>();
        var trimmedName = name.Trim();
        if (trimmedName != ch.Name) fields["name"] = trimmedName;
        // A null icon differs from any set DefaultIcon and is sent as an empty string.
        if (icon != ch.DefaultIcon) fields["default_icon"] = icon ?? "";
        if (desc != (ch.Description ?? "")) fields["description"] = desc;
        if (welcomeBody != (ch.WelcomeMessage ?? "")) fields["welcome_message"] = welcomeBody;
        // A title change is dropped while the body is empty.
        if (welcomeTitle != (ch.WelcomeTitle ?? "") && welcomeBody.Length != 0) fields["welcome_title"] = welcomeTitle;
        if (extMode != (ch.ExternalIdMode ?? "off")) fields["external_id_mode"] = extMode;
        // The prompt is ignored while the mode is "off"; a null mode counts as "off".
        if (extMode != "off" && extPrompt != (ch.ExternalIdPrompt ?? "")) fields["external_id_prompt"] = extPrompt;
        return fields;
    }
}
