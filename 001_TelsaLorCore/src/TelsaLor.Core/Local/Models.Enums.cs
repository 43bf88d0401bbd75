/*
 * Only enum declarations live here, with no behavior; each value's meaning comes from the code
 * that reads it.
 */
namespace TelsaLor.Core.Local;

public enum CardKind { Notice, NoticeHigh, Ask, Answered, Expired }
public enum ImageFetchFailure { Gone, Transient }

public enum DDayRepeatRule { OneTime, Weekly, Monthly, Yearly }
public enum DDayCalendarKind { Solar, Lunar }
public enum CalendarWeekStart { Sunday, Monday }
