// TelsaLor API 서버의 로컬 대역 — 개발과 테스트용. 상태는 메모리에만 두며 끄면 사라진다.
// 실행: dotnet run --project stubs/TelsaLorServer --urls http://127.0.0.1:5080
// 앱·테스트는 TELSALOR_API=http://127.0.0.1:5080 설정으로 여기에 붙는다.
using TelsaLor.Server;

await TelsaLorServer.Build(args).RunAsync();
