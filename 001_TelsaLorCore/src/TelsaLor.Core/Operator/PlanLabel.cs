namespace TelsaLor.Core.Operator;

/// <summary>
/// Keys are trimmed and lower-cased before matching, so null or unknown keys give null.
/// </summary>
public static class PlanLabel
{
    /// <summary>Display name for a plan key, or null when there is nothing meaningful to show.</summary>
    public static string? Display(string? plan) => plan?.Trim().ToLowerInvariant() switch
    {
        "starter" => "Starter",
        "standard" => "Standard",
        "professional" => "Professional",
        "max" => "Max",
        "expired" => "Expired",
        _ => null,
    };
}
