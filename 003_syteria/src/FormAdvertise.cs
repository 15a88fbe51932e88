/*
 * Shows a small licence dialog that compares a deadline date string with the current time and
 * reports either the days left or that the licence has expired. All of the work happens in the
 * constructor, so GlobalV.getPermission is set as soon as the form is created, even if it is never
 * shown. The OK button clears GlobalV.ucId before closing.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace syteria
{
    public class FormAdvertise : Form
    {
        string yesAgainFaker;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Timer timer;
        private System.Windows.Forms.Button btnExclose;
        private System.Windows.Forms.LinkLabel linkWeb;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label labAdvertisement;

        public FormAdvertise(string dedate)
        {
            yesAgainFaker = "";
            InitializeComponent();
            DateTime thisTime = System.DateTime.Now;
            // Parsing uses the current culture. A string that cannot be parsed throws here, so
            // construction fails and the flag is left as it was.
            DateTime deadlineDate = System.Convert.ToDateTime(dedate);
            // Days truncates toward zero. A deadline 2.9 days ahead gives 2, and one half a day
            // past gives 0.
            int diffday = deadlineDate.Subtract(thisTime).Days;
            // Zero counts as valid, so the licence holds until a full day after the deadline.
            if (diffday >= 0)
            {
                this.labAdvertisement.Text = "您当前使用的版本有效期还剩余"+ diffday.ToString() + "天";
                GlobalV.getPermission = true;                
            }
            else
            {
                labAdvertisement.Text = "您当前使用的版本已过有效期，请尽快联系官方获取新的授权！";
                GlobalV.getPermission = false;
            }
        }

        private void FormControl_Load(object sender, EventArgs e)
        {

        }

        private void timer_Tick(object sender, EventArgs e)
        {
            
            
        }

        private void linkWeb_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            System.Diagnostics.Process.Start("http://www.vendor.example");
        }

        private void btnExclose_Click(object sender, EventArgs e)
        {
            GlobalV.ucId = "";
            Close();
        }

        private void FormControl_FormClosing(object sender, FormClosingEventArgs e)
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


        /// <summary>
        /// The constructor replaces the placeholder text of labAdvertisement right after this runs.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormAdvertise));
            this.timer = new System.Windows.Forms.Timer(this.components);
            this.btnExclose = new System.Windows.Forms.Button();
            this.linkWeb = new System.Windows.Forms.LinkLabel();
            this.label1 = new System.Windows.Forms.Label();
            this.labAdvertisement = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // timer
            // 
            this.timer.Tick += new System.EventHandler(this.timer_Tick);
            // 
            // btnExclose
            // 
            this.btnExclose.Location = new System.Drawing.Point(114, 95);
            this.btnExclose.Name = "btnExclose";
            this.btnExclose.Size = new System.Drawing.Size(76, 32);
            this.btnExclose.TabIndex = 0;
            this.btnExclose.Text = "确定";
            this.btnExclose.UseVisualStyleBackColor = true;
            this.btnExclose.Click += new System.EventHandler(this.btnExclose_Click);
            // 
            // linkWeb
            // 
            this.linkWeb.AutoSize = true;
            this.linkWeb.Location = new System.Drawing.Point(226, 30);
            this.linkWeb.Name = "linkWeb";
            this.linkWeb.Size = new System.Drawing.Size(29, 12);
            this.linkWeb.TabIndex = 1;
            this.linkWeb.TabStop = true;
            this.linkWeb.Text = "更新";
            this.linkWeb.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkWeb_LinkClicked);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(47, 30);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(173, 12);
            this.label1.TabIndex = 2;
            this.label1.Text = "X-Cad开模图框批量Add-in插件-示例科技";
            // 
            // labAdvertisement
            // 
            this.labAdvertisement.AutoSize = true;
            this.labAdvertisement.Location = new System.Drawing.Point(21, 73);
            this.labAdvertisement.Name = "labAdvertisement";
            this.labAdvertisement.Size = new System.Drawing.Size(41, 12);
            this.labAdvertisement.TabIndex = 4;
            this.labAdvertisement.Text = "label2";
            // 
            // FormAdvertise
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(287, 136);
            this.Controls.Add(this.labAdvertisement);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.linkWeb);
            this.Controls.Add(this.btnExclose);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "FormAdvertise";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "版权最终解释权归示例科技所有";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormControl_FormClosing);
            this.Load += new System.EventHandler(this.FormControl_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
