namespace TelsaLor.Core.Local;

public enum TodoGlanceKind { Today, Overdue }
