using TelsaLor.Core.Api;
using TelsaLor.Core.Operator;

namespace TelsaLor.Core.Developer;

public enum DevKeyState { NotLoaded, Loading, Loaded, NeedsRotation, Failed }

/// <summary>흐름도의 한 칸. Lit은 강조된 칸(TelsaLor·API, 코드 같은 설명), Recv는 알림을 받는 칸.</summary>
public sealed record DevFlowBox(string Title, string Detail, bool Lit = false, bool Recv = false);

public sealed record DevToolTab(string Id, string Title, string Code, string Note);

/// <summary>미리보기에 끼워 넣을 알림 한 건.</summary>
public sealed record DevPreviewNoti(string App, string Time, string Title, string Body, IReadOnlyList<string> Choices);
