/*
 * The program's main window: a panel fills its client area, and on Load a new Frm_Header is passed
 * with that panel to CnSettings.frm_open.
 */
using System;
using System.Windows.Forms;

namespace Policies_UpdationModule
{
    public class Frm_Main : Form
    {
        private System.Windows.Forms.Panel pnl_main;
        private System.ComponentModel.IContainer components = null;

        public Frm_Main()
        {
            InitializeComponent();
        }

        private void Frm_Main_Load(object sender, EventArgs e)
        {
            CnSettings.frm_open(new Frm_Header(), pnl_main);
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
            this.pnl_main = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // pnl_main
            this.pnl_main.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnl_main.Location = new System.Drawing.Point(0, 0);
            this.pnl_main.Name = "pnl_main";
            this.pnl_main.Size = new System.Drawing.Size(727, 487);
            this.pnl_main.TabIndex = 0;
            // Frm_Main
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(727, 487);
            this.Controls.Add(this.pnl_main);
            this.Name = "Frm_Main";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Policies Updation Module";
            this.Load += new System.EventHandler(this.Frm_Main_Load);
            this.ResumeLayout(false);
        }
    }
}
