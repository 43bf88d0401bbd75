/*
 * Exposes one nullable, settable session string, with storage left to implementers.
 */
namespace TelsaLor.Core.Api;

public interface IConsoleSessionStore { string? Session { get; set; } }
