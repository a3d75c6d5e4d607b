using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.IO.Compression;
using Newtonsoft.Json;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Windows.Forms;
using System.Windows.Media.Animation;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Win32;
using Project_Indexer.Classes;
using Project_Indexer.Properties;
using ODOTPWWrappers;
using Microsoft.CSharp.RuntimeBinder;

namespace Project_Indexer {
    /// <summary>
    /// COM message filter used to retry calls rejected by a busy COM server
    /// </summary>
    [ComImport, Guid("00000016-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMessageFilter {
        /// <summary>
        /// PreserveSig keeps the HRESULT-style int as the return value, so the COM runtime reads
        /// these results directly instead of having them turned into exceptions.
        /// </summary>
        [PreserveSig]
        int HandleInComingCall(int dwCallType, IntPtr hTaskCaller, int dwTickCount, IntPtr lpInterfaceInfo);
        /// <summary>
        /// A return of -1 cancels a rejected call, while zero or more asks COM to retry after that
        /// many milliseconds.
        /// </summary>
        [PreserveSig]
        int RetryRejectedCall(IntPtr hTaskCallee, int dwTickCount, int dwRejectType);
        [PreserveSig]
        int MessagePending(IntPtr hTaskCallee, int dwTickCount, int dwPendingType);
    }

    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow: Window, IMessageFilter {
        /*-------------------------------------------------------*/
        #region COM retry fix
        internal class NativeMethods {
            /// <summary>
            /// CoRegisterMessageFilter installs this window as the filter for the calling thread
            /// and returns the filter it replaces through the out parameter.
            /// </summary>
            [DllImport("Api-ms-win-core-com-l1-1-0.dll")]
            public static extern int CoRegisterMessageFilter(IMessageFilter lpMessageFilter, out IMessageFilter lplpMessageFilter);
        }

        /// <summary>
        /// Every incoming call is handled (SERVERCALL_ISHANDLED).
        /// </summary>
        public int HandleInComingCall(int dwCallType, IntPtr hTaskCaller, int dwTickCount, IntPtr lpInterfaceInfo) {
            return 0;
        }

        /// <summary>
        /// A call the busy server rejected as "retry later" (SERVERCALL_RETRYLATER) is retried
        /// after 99 ms; any other rejection is cancelled.
        /// </summary>
        public int RetryRejectedCall(IntPtr hTaskCallee, int dwTickCount, int dwRejectType) {
            if (dwRejectType == 2) {
                return 99;
            }
            return -1;
        }

        /// <summary>
        /// Messages that arrive while a call is pending get their default processing
        /// (PENDINGMSG_WAITDEFPROCESS).
        /// </summary>
        public int MessagePending(IntPtr hTaskCallee, int dwTickCount, int dwPendingType) {
            return 2;
        }

        /// <summary>
        /// The Windows Forms message filter lets every message through.
        /// </summary>
        public bool PreFilterMessage(ref Message m) {
            return false;
        }
        #endregion
    }
}
