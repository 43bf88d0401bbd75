namespace TelsaLor.App.ViewModels;

// 날짜 구분(오늘 · 어제 · 지난 날짜)과 그 날의 피드 장들.
public sealed record FeedSection(string Label, IReadOnlyList<FeedCard> Cards);
