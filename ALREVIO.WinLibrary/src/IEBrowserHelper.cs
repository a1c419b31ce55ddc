/*
 * Clears Internet Explorer data in two stages. Clear first uses rundll32 and native ClearIE.dll
 * calls for form data, history, cookies and cache, as chosen by the info flags, and then calls the
 * base Clear. The constructor registers the temporary, history and cookie folders as directories
 * under their categories for the base class to work on.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using ALREVIO.ProgramShell;
using ALREVIO.ProgramShell.Helpers;

namespace ALREVIO.WinLibrary
{
    public class IEBrowserHelper : BrowserHelper
    {
        #region external
        /// <summary>
        /// ClearIE.dll must be loadable at run time; a missing DLL or entry point throws on the
        /// first call, and the catch in Clear logs it. Clear ignores the bool results.
        /// </summary>
        [DllImport("ClearIE.dll", PreserveSig = true, EntryPoint = "Delete_IEHistory")]
        private static extern bool Delete_IEHistory(bool bDeleteHistory = true, bool bDeleteHistoryIndex = false);

        [DllImport("ClearIE.dll", PreserveSig = true, EntryPoint = "Delete_IECookies")]
        private static extern bool Delete_IECookies(bool bDeleteCookies = true, bool bDeleteCookiesIndex = false);

        [DllImport("ClearIE.dll", PreserveSig = true, EntryPoint = "Delete_IECache")]
        private static extern bool Delete_IECache(bool bDeleteCache = true, bool bDeleteCacheIndex = false);
        #endregion

        public IEBrowserHelper(string cookiesPath, string historyPath, string temporaryPath)
        {
            AddCleanObject(CleanInfoType.CleanTemporary, new[]
                {
                    new CleanedObjectInfo
                        {
                            isDirectory = true,
                            path = temporaryPath
                        },
                });
            AddCleanObject(CleanInfoType.CleanHistory, new[]
                {
                    new CleanedObjectInfo
                        {
                            isDirectory = true,
                            path = historyPath
                        },
                });
            AddCleanObject(CleanInfoType.CleanCookie, new[]
                {
                    new CleanedObjectInfo
                        {
                            isDirectory = true,
                            path = cookiesPath
                        },
                });
        }

        #region IEFormHistory
        /// <summary>
        /// Starts rundll32 on ClearMyTracksByProcess with the given number and does not wait for it
        /// to end, so it may still be running while the later steps in Clear go on. Start failures
        /// are logged, not thrown.
        /// </summary>
        private static void ClearIEFormHistory(int index)
        {
            try
            {
                var procInfo = new ProcessStartInfo("rundll32.exe",
                                                    string.Format("InetCpl.cpl,ClearMyTracksByProcess {0}", index))
                    {
                        CreateNoWindow = true,
                        UseShellExecute = false,
                        RedirectStandardOutput = true,
                        RedirectStandardInput = true,
                        RedirectStandardError = true
                    };
                // Disposing releases the process handle and its pipes; the process runs on.
                Process.Start(procInfo).Dispose();
            }
            catch (Exception ex)
            {
                ProgramShell.ProgramShell.EchoToLog(ex);
            }
        }
        #endregion

        public override void Clear(BrowserCleanerInfo info, ShrederInterface shrederer, OverwriteAlgorithm algorithm)
        {
            try
            {
                if (info.CleanForm)
                {
                    ClearIEFormHistory(16);
                    ClearIEFormHistory(32);
                }

                if (info.CleanHistory)
                    Delete_IEHistory(true, info.CleanIndex);

                if (info.CleanCookie)
                    Delete_IECookies(true, info.CleanIndex);

                if (info.CleanTemporary)
                    Delete_IECache(true, info.CleanIndex);
            }
            catch (Exception ex)
            {
                ProgramShell.ProgramShell.EchoToLog(ex);
            }

            // This call sits outside the try, so the base Clear runs even when a native step
            // failed.
            base.Clear(info, shrederer, algorithm);
        }
    }
}
