/*
 * A dialog for choosing an agency. It shows a copy of CnSettings.agdt, and double-clicking a cell
 * or pressing OK stores the current row's Agency-Code in CnSettings.CurrentAgency and closes the
 * dialog.
 */
using System;
using System.Windows.Forms;

namespace Policies_UpdationModule
{
    public class agencygrid : Form
    {
        private System.Windows.Forms.DataGridView grd_agency;
        private System.Windows.Forms.Button btn_ok;
        private System.ComponentModel.IContainer components = null;

        public agencygrid()
        {
            InitializeComponent();
        }

        private void agencygrid_Load(object sender, EventArgs e)
        {
            grd_agency.DataSource = CnSettings.agdt.Copy();
        }

        public new DialogResult ShowDialog()
        {
            return CnSettings.showdialog(base.ShowDialog);
        }

        /// <summary>
        /// One handler serves both events because DataGridViewCellEventArgs is an EventArgs. With
        /// no current row, as in an empty table, nothing happens and the dialog stays open.
        /// </summary>
        private void choose_agency(object sender, EventArgs e)
        {
            if (grd_agency.CurrentRow != null)
            {
                CnSettings.CurrentAgency = grd_agency.CurrentRow.Cells["Agency-Code"].Value.ToString();
                this.Close();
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
            this.grd_agency = new System.Windows.Forms.DataGridView();
            this.btn_ok = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // grd_agency
            this.grd_agency.AllowUserToAddRows = false;
            this.grd_agency.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grd_agency.Name = "grd_agency";
            this.grd_agency.ReadOnly = true;
            this.grd_agency.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.grd_agency.TabIndex = 0;
            this.grd_agency.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.choose_agency);
            // btn_ok
            this.btn_ok.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.btn_ok.Name = "btn_ok";
            this.btn_ok.Size = new System.Drawing.Size(560, 28);
            this.btn_ok.TabIndex = 1;
            this.btn_ok.Text = "OK";
            this.btn_ok.Click += new System.EventHandler(this.choose_agency);
            // agencygrid
            this.AcceptButton = this.btn_ok;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(560, 300);
            this.Controls.Add(this.grd_agency);
            this.Controls.Add(this.btn_ok);
            this.Name = "agencygrid";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Select Agency";
            this.Load += new System.EventHandler(this.agencygrid_Load);
            this.ResumeLayout(false);
        }
    }
}
