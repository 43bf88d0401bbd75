using TelsaLor.Core.Api;
using TelsaLor.Core.Operator;

namespace TelsaLor.Core.Developer;

public enum DevKeyState { NotLoaded, Loading, Loaded, NeedsRotation, Failed }

public sealed record DevFlowBox(string Title, string Detail, bool DetailIsCode, bool IsTarget);

public sealed record DevToolTab(string Id, string Title, string Code, string Note);

/// <summary>미리보기에 끼워 넣을 알림 한 건.</summary>
public sealed record DevPreviewNoti(string App, string Time, string Title, string Body, IReadOnlyList<string> Choices);
