using System.Security.Cryptography;
using System.Text;

namespace TelsaLor.Core.Local;

/// <summary>캐시 파일 이름용 — 원본 문자열(data URI·API 주소)이 파일 이름으로 들어가는 걸 피합니다.</summary>
public static class CacheKey
{
    public static string For(string value) =>
        Convert.ToHexStringLower(SHA256.HashData(Encoding.UTF8.GetBytes(value)))[..16];
}
