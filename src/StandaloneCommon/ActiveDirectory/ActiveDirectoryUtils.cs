/*
 * Reports whether this computer is joined to a domain by asking the Windows network API for its
 * join status.
 */
using System;
using System.Runtime.InteropServices;

namespace Misaria.Norterel.Standalone.Common.ActiveDirectory
{
    /// <summary>Active Directoryに関する情報。</summary>
    public static class ActiveDirectoryUtils
    {
        /// <summary>ドメインに参加している状態（NETSETUP_JOIN_STATUS.NetSetupDomainName）</summary>
        private const int NetSetupDomainName = 3;

        [DllImport("netapi32.dll", CharSet = CharSet.Unicode)]
        private static extern int NetGetJoinInformation(string server, out IntPtr nameBuffer, out int bufferType);

        [DllImport("netapi32.dll")]
        private static extern int NetApiBufferFree(IntPtr buffer);

        /// <summary>コンピュータがドメインに参加しているかどうか。</summary>
        public static bool IsDomainJoinedComputer
        {
            get
            {
                // A null server means the local computer. The returned name buffer is owned by the
                // API and must be freed with NetApiBufferFree.
                var result = NetGetJoinInformation(null, out IntPtr nameBuffer, out int status);
                if (nameBuffer != IntPtr.Zero)
                {
                    NetApiBufferFree(nameBuffer);
                }

                // Zero is the success code; a workgroup or unjoined status gives false.
                return result == 0 && status == NetSetupDomainName;
            }
        }
    }
}
