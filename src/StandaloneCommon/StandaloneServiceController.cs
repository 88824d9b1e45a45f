/*
 * Checks, starts and stops one Windows service by name, and sets its startup type through the
 * registry. Each call opens and disposes its own ServiceController, so no state is shared between
 * calls. Start and Stop block for up to the shared 30-second timeout.
 */
using Microsoft.Win32;
using System;
using System.ServiceProcess;

namespace Misaria.Norterel.Standalone.Common
{
    /// <summary>ログオンサービスの制御。</summary>
    public static class StandaloneServiceController
    {
        /// <summary>ログオンサービスのサービス名</summary>
        private const string ServiceName = "NorterelStandaloneService";

        /// <summary>状態変化を待つ時間</summary>
        private static readonly TimeSpan WaitTimeout = TimeSpan.FromSeconds(30);

        /// <summary>サービスが実行中かどうか（インストールされていなければfalse）。</summary>
        public static bool Running
        {
            get
            {
                try
                {
                    using (var controller = new ServiceController(ServiceName))
                    {
                        return controller.Status == ServiceControllerStatus.Running;
                    }
                }
                catch (InvalidOperationException)
                {
                    // Reading Status of a service that is not installed throws
                    // InvalidOperationException, which is reported here as not running; other
                    // exceptions still propagate.
                    return false;
                }
            }
        }

        /// <summary>サービスを開始し、実行中になるまで待つ。</summary>
        public static void Start()
        {
            using (var controller = new ServiceController(ServiceName))
            {
                controller.Start();
                // Blocks until the service is Running; if 30 seconds pass first, WaitForStatus
                // throws System.ServiceProcess.TimeoutException instead of returning.
                controller.WaitForStatus(ServiceControllerStatus.Running, WaitTimeout);
            }
        }

        /// <summary>サービスを停止し、停止するまで待つ。</summary>
        public static void Stop()
        {
            using (var controller = new ServiceController(ServiceName))
            {
                controller.Stop();
                // Same wait as in Start, but for Stopped, with the same timeout exception.
                controller.WaitForStatus(ServiceControllerStatus.Stopped, WaitTimeout);
            }
        }

        /// <summary>サービスのスタートアップの種類を自動にする。</summary>
        public static void SetWakeupAutomaticStart()
        {
            // Opening the key for writing needs administrator rights, and the key must exist,
            // because OpenSubKey returns null for a missing service.
            using (var key = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\" + ServiceName, true))
            {
                // Start value 2 is the automatic start type in the service registry entry, and it
                // must be stored as a DWORD.
                key.SetValue("Start", 2, RegistryValueKind.DWord);
            }
        }
    }
}
