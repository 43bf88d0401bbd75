/*
 * Exposes one nullable, settable device token, with storage left to implementers.
 */
namespace TelsaLor.Core.Api;

public interface ITokenStore { string? DeviceToken { get; set; } }
