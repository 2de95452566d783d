/*
 * A small dialog for one captcha. On Load it shows the image held in CnSettings.imgebyte. OK, or
 * Enter as the accept button, stores the typed text, trimmed, in CnSettings.captchatxt and closes
 * the dialog. The bytes must be set before the dialog opens, and the answer read after it closes.
 */
using System;
using System.Windows.Forms;

namespace Policies_UpdationModule
{
    public class Frm_captcha : Form
    {
        private System.Windows.Forms.PictureBox pic_captcha;
        private System.Windows.Forms.TextBox txt_captcha;
        private System.Windows.Forms.Button btn_ok;
        bytetoimg obj_img = new bytetoimg();
        private System.ComponentModel.IContainer components = null;

        public Frm_captcha()
        {
            InitializeComponent();
        }

        private void Frm_captcha_Load(object sender, EventArgs e)
        {
            pic_captcha.Image = obj_img.byteArrayToImage(CnSettings.imgebyte);
        }

        /// <summary>
        /// Hides Form.ShowDialog rather than overriding it, so only calls made through a
        /// Frm_captcha reference go through CnSettings.showdialog.
        /// </summary>
        public new DialogResult ShowDialog()
        {
            return CnSettings.showdialog(base.ShowDialog);
        }

        private void btn_ok_Click(object sender, EventArgs e)
        {
            // Closing with the title bar's X skips this, so captchatxt keeps its previous value.
            CnSettings.captchatxt = txt_captcha.Text.Trim();
            this.Close();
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
            this.pic_captcha = new System.Windows.Forms.PictureBox();
            this.txt_captcha = new System.Windows.Forms.TextBox();
            this.btn_ok = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // pic_captcha
            this.pic_captcha.Location = new System.Drawing.Point(12, 12);
            this.pic_captcha.Name = "pic_captcha";
            this.pic_captcha.Size = new System.Drawing.Size(200, 60);
            this.pic_captcha.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pic_captcha.TabStop = false;
            // txt_captcha
            this.txt_captcha.Location = new System.Drawing.Point(12, 82);
            this.txt_captcha.Name = "txt_captcha";
            this.txt_captcha.Size = new System.Drawing.Size(119, 20);
            this.txt_captcha.TabIndex = 0;
            // btn_ok
            this.btn_ok.Location = new System.Drawing.Point(137, 80);
            this.btn_ok.Name = "btn_ok";
            this.btn_ok.Size = new System.Drawing.Size(75, 23);
            this.btn_ok.TabIndex = 1;
            this.btn_ok.Text = "OK";
            this.btn_ok.Click += new System.EventHandler(this.btn_ok_Click);
            // Frm_captcha
            this.AcceptButton = this.btn_ok;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(224, 114);
            this.Controls.Add(this.pic_captcha);
            this.Controls.Add(this.txt_captcha);
            this.Controls.Add(this.btn_ok);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Frm_captcha";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Enter Captcha";
            this.Load += new System.EventHandler(this.Frm_captcha_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
