/*
 * Enumerates developer scenarios, snippet languages and mock screens as plain value sets.
 */
namespace TelsaLor.Core.Developer;

public enum DevScenarioId { Web, Desktop, Monitoring, Script }
public enum SnippetLanguage { Curl, Node, Python, Java, Php, Go }
public enum DevScenarioMock { None, WebMyPage, DesktopSettings }
