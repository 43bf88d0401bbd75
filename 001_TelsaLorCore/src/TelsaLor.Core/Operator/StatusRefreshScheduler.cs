/*
 * Defines the channel screen kinds and the two refresh scopes, periodic and focus.
 */
namespace TelsaLor.Core.Operator;

public enum ChannelScreenKind { Dashboard, Members, History, Settings, Response, Thread }
public enum RefreshScope { Periodic, Focus }
