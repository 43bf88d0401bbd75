/*
 * Lists the three possible results of a manual update check.
 */
namespace TelsaLor.Core.Update;

public enum ManualCheckKind { UpToDate, Available, Failed }
