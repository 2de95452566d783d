using System;
using System.Configuration;
using System.Data;
using System.Windows.Forms;

namespace Policies_UpdationModule
{
    static class CnSettings
    {
        // 1 MODE  2 CODE  3 PASSWORD  4 FROMDOC  5 TODOC  6 FUPFROM  7 FUPTO  8 FULLDETAIL
        public static string[] exevalue = Environment.GetCommandLineArgs();
        public static string[] returnvalue = exevalue;
        public static string licURL = ConfigurationManager.AppSettings["licURL"];
        public static string cnString1 = ConfigurationManager.AppSettings["cnString1"];
        public static DataTable dt;
        public static DataTable dt1;
        public static DataTable dt2;
        public static DataTable full_detail_dt;
        public static DataTable agdt = creattable.newtable("Agency-Code", "Name", "App.Date", "Branch-Code", "Club-Code", "License-Exp-Date");
        public static int noofpages;
        public static byte[] imgebyte;
        public static string captchatxt;
        public static string CurrentAgency;

        // The download thread's dialogs are shown on the thread of the program's windows: under
        // Mono, two threads that draw at once corrupt the drawing library.
        public static DialogResult showdialog(Func<DialogResult> show)
        {
            Form main = Application.OpenForms[0];
            return main.InvokeRequired ? (DialogResult)main.Invoke(show) : show();
        }

        public static void frm_open(Form child, Panel host)
        {
            child.TopLevel = false;
            child.FormBorderStyle = FormBorderStyle.None;
            child.Dock = DockStyle.Fill;
            host.Controls.Add(child);
            child.Show();
        }
    }
}
