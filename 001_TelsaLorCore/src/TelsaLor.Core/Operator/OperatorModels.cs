/*
 * Groups small enums for attachment state, pager direction, silent-failure handling and status
 * tone.
 */
namespace TelsaLor.Core.Operator;

public enum AttachmentKind { Empty, Preparing, Uploading, Ready, Failed, Linked }
public enum PagerDirection { First, Next, Prev, Current }
public enum SilentFailure { Ignore, ChannelGone }
public enum StatusTone { Good, Warn, Bad, Neutral }
