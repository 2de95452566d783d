/*
 * Starts the desktop application by hooking two assembly-resolve handlers, preparing the startup
 * folder through ComponentClass, checking a web endpoint for a newer release, and then running
 * Frm_Main. Each resolver answers for exactly one simple assembly name and returns null for every
 * other, so both can sit on the same event. The update check finishes before the main form opens
 * and stays silent unless an update is found. Any exception that escapes this sequence ends with
 * processes being killed by name, this program's own among them.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Net;

namespace Policies_UpdationModule
{
    static class Program
    {
        /// <summary>
        /// Windows Forms needs a single-threaded apartment for the clipboard, common dialogs and
        /// the OLE features its controls use.
        /// </summary>
        [STAThread]
        static void Main()
        {
            try
            {
                // These handlers are registered before anything else runs so that later loads of
                // the two assemblies, which reach this event only after normal probing fails, can
                // be redirected.
                AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);
                AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomains_AssemblyResolve);
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                ComponentClass component = new ComponentClass();
                component.CheckComponent();
                updateSoftware();
                Application.Run(new Frm_Main());
            }
            catch (Exception)
            {
                // Works from a snapshot of running processes, and the second name matches the
                // current process, so once the loop reaches it, the program ends itself and may
                // leave later entries unchecked.
                Process[] ps = Process.GetProcesses();
                foreach (var item in ps)
                {
                    if (item.ProcessName == "nbfup.vshost")
                    {
                        item.Kill();
                    }
                    if (item.ProcessName == "Policies_UpdationModule")
                    {
                        item.Kill();
                    }
                }
            }

        }

        private static System.Reflection.Assembly CurrentDomain_AssemblyResolve(object sender, System.ResolveEventArgs args)
        {
            // AssemblyName parses the full display name, so only the simple name is compared and
            // the version, culture and key token are ignored.
            if (new AssemblyName(args.Name).Name != "ZalroviaRegistration")
            {
                return null;
            }
            // Loaded from a fixed subfolder of Common Program Files rather than the application
            // folder; LoadFile throws if the file is not there.
            string dllFilePath = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles) + "\\ZALROVIA\\ZalroviaRegistration.dll";
            return Assembly.LoadFile(dllFilePath);
        }
        private static System.Reflection.Assembly CurrentDomains_AssemblyResolve(object sender, System.ResolveEventArgs args)
        {
            if (new AssemblyName(args.Name).Name != "OCRLibrary")
            {
                return null;
            }
            // LoadFile needs an absolute path, which Application.StartupPath supplies.
            string desdll = Application.StartupPath + "\\OCRLibrary.dll";

            return System.Reflection.Assembly.LoadFile(desdll);

        }
        /// <summary>
        /// With msg false, as Main passes it, the user hears nothing about an empty reply, an
        /// up-to-date version or a failure, and only an available update produces a prompt.
        /// </summary>
        private static void updateSoftware(bool msg = false)
        {
            try
            {
                string versioninfo = "http://updates.example/index.php?route=information/download/api&product_code=POLUP";

                using (var webClient = new WebClient())
                {
                    var json = webClient.DownloadString(versioninfo); // get latest version info 
                    if (string.IsNullOrEmpty(json))
                    {
                        if (msg)
                        {
                            MessageBox.Show("Your " + Application.ProductName + " is already uptodate!");
                        }
                        return;
                    }
                    // check your version info
                    var netDownloadInfo = json.Split(new char[] { '|' });

                    // compare if the online version is greater than your version
                    Version assemblyVersion = new Version(Application.ProductVersion); // your version
                    // The reply is a '|'-separated string whose first field is the version. A
                    // reply with no '|' still yields the whole string as field 0, and a malformed
                    // version throws into the catch below.
                    Version onlineVersion = new Version(netDownloadInfo[0]); // latest version from server

                    int versionComparison = assemblyVersion.CompareTo(onlineVersion);

                    if (versionComparison < 0) // online version greater than your version
                    {
                        // Ask user if they want to update
                        var dr = MessageBox.Show("Update Available. Do you want to update " + Application.ProductName + "?", Application.ProductName + " Update Available", MessageBoxButtons.YesNo);
                        // The installer is only launched; this method then returns and Main goes
                        // on to open the main form while the installer runs.
                        if (dr == System.Windows.Forms.DialogResult.Yes)
                        {
                            // begin download
                            Process.Start(new ProcessStartInfo
                            {
                                FileName = Application.StartupPath + "\\Onlineinstaller.exe" // installer path and filename to execute
                            });
                        }
                    }
                    else // no need to update
                    {
                        if (msg)
                        {
                            MessageBox.Show("Your " + Application.ProductName + " is already uptodate!");
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Network, parsing and launch failures all arrive here and are dropped when msg is
                // false.
                if (msg)
                {
                    MessageBox.Show("Error updating " + Application.ProductName + ", please contact support!\n\r" + ex.Message);
                }
            }
        }
    }
}
