/*
 * Prepares the startup folder before the main form opens: if the JSON library DLL is missing
 * there, it starts a background download of it, and it creates a PolicyImage subfolder if one does
 * not exist.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Policies_UpdationModule
{
    class ComponentClass
    {
        public void CheckComponent()
        {
            string DLL = Application.StartupPath + "\\Newtonsoft.Json.dll";
            string path = Application.StartupPath + "\\PolicyImage";
            if (!System.IO.File.Exists(DLL))
            {
                System.Net.WebClient webClient = new System.Net.WebClient();
                webClient.DownloadFileCompleted += new AsyncCompletedEventHandler(Completed);
                // Returns at once while the file is written on a worker thread, so CheckComponent
                // can finish before the DLL exists.
                webClient.DownloadFileAsync(new Uri("https://downloads.example/update/support/Newtonsoft.Json.dll"), DLL);
            }
            if (!System.IO.Directory.Exists(path))
            {
                System.IO.Directory.CreateDirectory(path);
            }

        }
        public void Completed(object sender, AsyncCompletedEventArgs e)
        {
        }
    }
}
