using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Security.Cryptography;
using System.Windows.Forms;
using Core_class;

namespace Policies_UpdationModule
{
    public class Frm_Header : Form
    {
        private System.Windows.Forms.Panel pnp_frm;
        VB_fn corefn = new VB_fn();
        AGENT nbfup_obj = new AGENT();
        private System.ComponentModel.IContainer components = null;

        public Frm_Header()
        {
            InitializeComponent();
        }

        private void Frm_Header_Load(object sender, EventArgs e)
        {
            CnSettings.frm_open(nbfup_obj, pnp_frm);
        }

        private void checkBox2_CheckedChanged(object sender, EventArgs e)
        {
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
            this.pnp_frm = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // pnp_frm
            this.pnp_frm.BackColor = System.Drawing.Color.Transparent;
            this.pnp_frm.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnp_frm.Location = new System.Drawing.Point(0, 0);
            this.pnp_frm.Name = "pnp_frm";
            this.pnp_frm.Size = new System.Drawing.Size(727, 487);
            this.pnp_frm.TabIndex = 5;
            // Frm_Header
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(727, 487);
            this.Controls.Add(this.pnp_frm);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "Frm_Header";
            this.Text = "Frm_Header";
            this.Load += new System.EventHandler(this.Frm_Header_Load);
            this.ResumeLayout(false);
        }
    }
}
