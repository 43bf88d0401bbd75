namespace TelsaLor.Core.Developer;

public enum IntegrationStep { Connect = 1, Send = 2, Status = 3, Disconnect = 4 }
public enum DevScenarioId { Web, Desktop, Monitoring, Script }
public enum SnippetLanguage { Curl, Node, Python, Java, Php, Go }
public enum DevKeyState { NotLoaded, Loading, Loaded, NeedsRotation, Failed }
public enum DevScenarioMock { None, WebMyPage, DesktopSettings }
