/*
 * Lists the three results a reply can have: answered, already answered or expired.
 */
namespace TelsaLor.Core.Sync;

public enum ReplyOutcome { Answered, AlreadyAnswered, Expired }
