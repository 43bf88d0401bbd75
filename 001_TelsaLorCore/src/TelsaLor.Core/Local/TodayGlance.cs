/*
 * A single two-value enumeration, DueToday or Overdue, with no logic of its own.
 */
namespace TelsaLor.Core.Local;

public enum TodoGlanceKind { DueToday, Overdue }
