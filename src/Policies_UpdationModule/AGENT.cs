/*
 * A borderless form whose Start button runs one portal download on a background thread. The worker
 * reads the run mode from CnSettings.returnvalue[1] and hands the status list, browser, policy
 * grid and progress bar to URLclass. For the new-business and follow-up modes it then passes the
 * grid to queryfn.datainsertion. The button stays disabled from the click until the worker ends,
 * whether the run succeeds or fails.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using Policies_UpdationModule;

namespace Core_class
{
    public class AGENT : Form
    {
        private System.Windows.Forms.Panel pnl_top;
        private System.Windows.Forms.Button btn_start;
        private System.Windows.Forms.ProgressBar prg_bar;
        private System.Windows.Forms.ListBox lst_status;
        private System.Windows.Forms.WebBrowser web_portal;
        private System.Windows.Forms.DataGridView grd_policies;
        private System.ComponentModel.IContainer components = null;

        public AGENT()
        {
            InitializeComponent();
        }

        private void btn_start_Click(object sender, EventArgs e)
        {
            // Disabled before the thread starts; the finally block in runmode is the only place
            // that enables it again.
            btn_start.Enabled = false;
            Thread worker = new Thread(runmode);
            // the portal's and the database's dates are day first with "/"
            worker.CurrentCulture = new CultureInfo("en-GB");
            // Must be set before Start, because WinForms dialogs and COM-based controls need a
            // single-threaded apartment on the thread that shows them.
            worker.SetApartmentState(ApartmentState.STA);
            // A background thread does not keep the process alive if the window is closed during a
            // run.
            worker.IsBackground = true;
            worker.Start();
        }

        private void runmode()
        {
            try
            {
                URLclass urlobj = new URLclass();
                // Index 1 holds the mode; a mode with no case falls through the switch, and the
                // run ends with nothing done.
                switch (CnSettings.returnvalue[1])
                {
                    case "BD":
                        urlobj.callfunctionBD(this, lst_status, web_portal, grd_policies);
                        break;
                    case "CLIABD":
                        urlobj.callfunctionCLIABD(this, lst_status, web_portal, grd_policies);
                        break;
                    case "NB":
                    case "FUP":
                        // Only the exact string "true" at index 8 picks callfunctionNB; any other
                        // value, "True" included, takes the calendar path.
                        if (CnSettings.returnvalue[8] == "true")
                        {
                            urlobj.callfunctionNB(this, lst_status, web_portal, grd_policies, prg_bar);
                        }
                        else
                        {
                            urlobj.callfunctionNB_Calander_OLD(this, lst_status, web_portal, grd_policies, prg_bar);
                        }
                        new queryfn().datainsertion(this, grd_policies, lst_status, CnSettings.returnvalue[2], prg_bar);
                        break;
                    case "CLIANB":
                    case "CLIAFUP":
                    case "CLIANBS":
                    case "CLIAFUPS":
                    case "OTHAG":
                    case "OTHAGFUP":
                        commanclass cmfn = new commanclass();
                        cmfn.POSTmethodLogin();
                        // Order matters: the login puts the session cookies into commanclass's
                        // static container, which this GET of the agent-selection page then sends.
                        // Its HTML fills the agency table before agentinsert and the download run.
                        new agentlogic().AddDataToAgencyDataTable(cmfn.GETmethod("https://" + CnSettings.licURL + "/LICEPS/appmanager/CLIA/CLIAHome?_nfpb=true&_pageLabel=CLIA_Agent_Select", "https://" + CnSettings.licURL + "/epslogin.htm", web_portal, false, false));
                        new queryfn().agentinsert();
                        urlobj.callfunctionNBC(this, lst_status, web_portal, grd_policies, prg_bar);
                        new queryfn().datainsertion(this, grd_policies, lst_status, CnSettings.returnvalue[2], prg_bar);
                        break;
                    case "DONBS":
                    case "DOFUPS":
                        urlobj.callfunctionDONBS(this, lst_status, web_portal, grd_policies, prg_bar);
                        break;
                }
            }
            catch (Exception ex)
            {
                // An exception from any step ends the run here, and the steps after it in that
                // case are skipped.
                MessageBox.Show(ex.Message);
            }
            finally
            {
                // This runs on the worker, so the change is marshalled to the UI thread with
                // Invoke.
                btn_start.Invoke((MethodInvoker)delegate { btn_start.Enabled = true; });
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.pnl_top = new System.Windows.Forms.Panel();
            this.btn_start = new System.Windows.Forms.Button();
            this.prg_bar = new System.Windows.Forms.ProgressBar();
            this.lst_status = new System.Windows.Forms.ListBox();
            this.web_portal = new System.Windows.Forms.WebBrowser();
            this.grd_policies = new System.Windows.Forms.DataGridView();
            this.pnl_top.SuspendLayout();
            this.SuspendLayout();
            // pnl_top
            this.pnl_top.Controls.Add(this.prg_bar);
            this.pnl_top.Controls.Add(this.btn_start);
            this.pnl_top.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnl_top.Name = "pnl_top";
            this.pnl_top.Size = new System.Drawing.Size(727, 36);
            this.pnl_top.TabIndex = 0;
            // btn_start
            this.btn_start.Location = new System.Drawing.Point(6, 6);
            this.btn_start.Name = "btn_start";
            this.btn_start.Size = new System.Drawing.Size(90, 24);
            this.btn_start.TabIndex = 0;
            this.btn_start.Text = "Start";
            this.btn_start.Click += new System.EventHandler(this.btn_start_Click);
            // prg_bar
            this.prg_bar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.prg_bar.Location = new System.Drawing.Point(104, 8);
            this.prg_bar.Name = "prg_bar";
            this.prg_bar.Size = new System.Drawing.Size(615, 20);
            this.prg_bar.TabIndex = 1;
            // lst_status
            this.lst_status.Dock = System.Windows.Forms.DockStyle.Left;
            this.lst_status.Name = "lst_status";
            this.lst_status.Size = new System.Drawing.Size(260, 451);
            this.lst_status.TabIndex = 1;
            // web_portal
            this.web_portal.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.web_portal.Name = "web_portal";
            this.web_portal.ScriptErrorsSuppressed = true;
            this.web_portal.Size = new System.Drawing.Size(467, 120);
            this.web_portal.TabIndex = 3;
            // grd_policies
            this.grd_policies.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grd_policies.Name = "grd_policies";
            this.grd_policies.TabIndex = 2;
            // AGENT
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(727, 487);
            this.Controls.Add(this.grd_policies);
            this.Controls.Add(this.web_portal);
            this.Controls.Add(this.lst_status);
            this.Controls.Add(this.pnl_top);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "AGENT";
            this.Text = "AGENT";
            this.pnl_top.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
