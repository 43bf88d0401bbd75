/*
 * Keeps secrets as generic Windows Credential Manager entries through P/Invoke into advapi32,
 * encoding them as UTF-8 in both directions. Read copies the blob out of the buffer that CredRead
 * allocates and releases it with CredFree. Write copies the bytes, the target and the user name
 * into unmanaged memory, calls CredWrite, and frees its own allocations in a finally block.
 * Failures other than "not found" are noted in the crash log. Read then returns null and Write
 * returns false, so neither method throws for an API failure.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace TelsaLor.App.Services;

/// Windows Credential Manager 래퍼 (Generic 자격증명). 기기 토큰·콘솔 세션은 평문 파일이 아닌 여기에 둔다.
public static class CredentialStore
{
    /// <summary>
    /// Target names embed AppIdentity.Suffix, so builds with different suffixes read and write
    /// separate entries.
    /// </summary>
    public static readonly string DeviceTokenTarget = $"TelsaLor{AppIdentity.Suffix}/device_token";
    public static readonly string ConsoleSessionTarget = $"TelsaLor{AppIdentity.Suffix}/console_session";

    private const int CRED_TYPE_GENERIC = 1;
    private const int CRED_PERSIST_LOCAL_MACHINE = 2;
    /// <summary>
    /// Win32 ERROR_NOT_FOUND means no credential exists for the target. It is treated as normal
    /// absence and is not logged.
    /// </summary>
    private const int ERROR_NOT_FOUND = 1168;

    /// <summary>
    /// Field order and widths must match the native CREDENTIALW layout so that PtrToStructure and
    /// CredWrite agree on offsets. String fields stay raw pointers and are marshalled by hand.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    private struct CREDENTIAL
    {
        public uint Flags;
        public uint Type;
        public nint TargetName;
        public nint Comment;
        public long LastWritten;
        public uint CredentialBlobSize;
        public nint CredentialBlob;
        public uint Persist;
        public uint AttributeCount;
        public nint Attributes;
        public nint TargetAlias;
        public nint UserName;
    }

    [DllImport("advapi32.dll", EntryPoint = "CredReadW", SetLastError = true, CharSet = CharSet.Unicode)]
    private static extern bool CredRead(string target, uint type, uint flags, out nint credential);

    [DllImport("advapi32.dll", EntryPoint = "CredWriteW", SetLastError = true, CharSet = CharSet.Unicode)]
    private static extern bool CredWrite(ref CREDENTIAL credential, uint flags);

    [DllImport("advapi32.dll", EntryPoint = "CredDeleteW", SetLastError = true, CharSet = CharSet.Unicode)]
    private static extern bool CredDelete(string target, uint type, uint flags);

    [DllImport("advapi32.dll", EntryPoint = "CredFree")]
    private static extern void CredFree(nint buffer);

    /// 저장된 비밀 값을 읽는다. 없으면 null.
    public static string? Read(string target)
    {
        if (!CredRead(target, CRED_TYPE_GENERIC, 0, out var ptr))
        {
            // SetLastError on the import captures the error code, and it is read here before any
            // other call can replace it.
            var err = Marshal.GetLastWin32Error();
            if (err != ERROR_NOT_FOUND) CrashLog.Note("credentials", $"CredRead({target}) failed: {err}");
            return null;
        }
        try
        {
            var cred = Marshal.PtrToStructure<CREDENTIAL>(ptr);
            // An empty blob reads as null, the same as a missing entry.
            if (cred.CredentialBlobSize == 0 || cred.CredentialBlob == IntPtr.Zero) return null;
            var bytes = new byte[cred.CredentialBlobSize];
            Marshal.Copy(cred.CredentialBlob, bytes, 0, bytes.Length);
            return Encoding.UTF8.GetString(bytes);
        }
        finally
        {
            // CredFree releases the whole native buffer, including the blob the struct points
            // into, so the copy above has to happen first.
            CredFree(ptr);
        }
    }

    /// 비밀 값을 저장한다 (덮어쓰기).
    public static bool Write(string target, string secret, string userName = "TelsaLor")
    {
        var bytes = Encoding.UTF8.GetBytes(secret);
        var blob = Marshal.AllocHGlobal(bytes.Length);
        var target_ptr = Marshal.StringToCoTaskMemUni(target);
        var user_ptr = Marshal.StringToCoTaskMemUni(userName);
        try
        {
            Marshal.Copy(bytes, 0, blob, bytes.Length);
            var cred = new CREDENTIAL
            {
                Type = CRED_TYPE_GENERIC,
                TargetName = target_ptr,
                CredentialBlobSize = (uint)bytes.Length,
                CredentialBlob = blob,
                Persist = CRED_PERSIST_LOCAL_MACHINE,
                UserName = user_ptr
            };
            // With flags 0, CredWrite replaces any existing credential that has the same target
            // and type, which gives the overwrite behaviour.
            var ok = CredWrite(ref cred, 0);
            if (!ok) CrashLog.Note("credentials", $"CredWrite({target}) failed: {Marshal.GetLastWin32Error()}");
            return ok;
        }
        finally
        {
            // These allocations belong to this method and are freed whether CredWrite succeeds,
            // fails or throws.
            Marshal.FreeHGlobal(blob);
            Marshal.FreeCoTaskMem(target_ptr);
            Marshal.FreeCoTaskMem(user_ptr);
        }
    }

    /// 저장된 자격증명을 지운다.
    public static void Delete(string target)
    {
        if (!CredDelete(target, CRED_TYPE_GENERIC, 0))
        {
            var err = Marshal.GetLastWin32Error();
            // Deleting a target that does not exist is silent. Other failures are only logged, and
            // the caller is not told.
            if (err != ERROR_NOT_FOUND) CrashLog.Note("credentials", $"CredDelete({target}) failed: {err}");
        }
    }
}
