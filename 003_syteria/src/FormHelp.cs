/*
 * Shows help pictures read from GlobalV.folderPath, chosen through a two-item combo box. Load
 * builds the folder prefix in yesAgainFaker and shows helpb.png. Changing the selection swaps in
 * helpb.png or helpc.png under the same prefix. Selection changes therefore depend on Load having
 * run first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace syteria
{
    public class FormHelp : Form
    {
        string yesAgainFaker;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ComboBox cbImage;
        private System.Windows.Forms.PictureBox pbIns;

        public FormHelp()
        {
            yesAgainFaker = "";
            InitializeComponent();
        }

        private void FormControl_Load(object sender, EventArgs e)
        {
            // Example: a folderPath of plugins gives plugins\helpb.png on Windows.
            yesAgainFaker = GlobalV.folderPath + System.IO.Path.DirectorySeparatorChar;
            // FromFile throws if the file is missing, and it keeps the file locked until the image
            // is disposed.
            this.pbIns.Image = System.Drawing.Image.FromFile(yesAgainFaker + "helpb.png");
        }

        private void pbIns_MouseClick(object sender, MouseEventArgs e)
        {
            
        }

        private void cbImage_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Indices follow the order of the cbImage items. Any other index, such as -1, leaves
            // the picture unchanged.
            // The picture replaced is disposed, which frees its file.
            if (cbImage.SelectedIndex == 0)
            {
                this.pbIns.Image?.Dispose();
                this.pbIns.Image = System.Drawing.Image.FromFile(yesAgainFaker + "helpb.png");
            }
            else if (cbImage.SelectedIndex == 1)
            {
                this.pbIns.Image?.Dispose();
                this.pbIns.Image = System.Drawing.Image.FromFile(yesAgainFaker + "helpc.png");
            }
        }

        /// <summary>
        /// InitializeComponent never creates components, so only the base disposal runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }



        /// <summary>
        /// Setting Text leaves SelectedIndex at -1, so the first picture comes from Load and not
        /// from the selection handler.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormHelp));
            this.cbImage = new System.Windows.Forms.ComboBox();
            this.pbIns = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pbIns)).BeginInit();
            this.SuspendLayout();
            // 
            // cbImage
            // 
            this.cbImage.FormattingEnabled = true;
            this.cbImage.Items.AddRange(new object[] {
            "How to AutoUpdate?",
            "How to set AutoSave?"});
            this.cbImage.Location = new System.Drawing.Point(3, 12);
            this.cbImage.Name = "cbImage";
            this.cbImage.Size = new System.Drawing.Size(156, 20);
            this.cbImage.TabIndex = 1;
            this.cbImage.Text = "How to AutoUpdate?";
            this.cbImage.SelectedIndexChanged += new System.EventHandler(this.cbImage_SelectedIndexChanged);
            // 
            // pbIns
            // 
            this.pbIns.Location = new System.Drawing.Point(3, 38);
            this.pbIns.Name = "pbIns";
            this.pbIns.Size = new System.Drawing.Size(844, 480);
            this.pbIns.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pbIns.TabIndex = 2;
            this.pbIns.TabStop = false;
            // 
            // FormHelp
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(848, 514);
            this.Controls.Add(this.pbIns);
            this.Controls.Add(this.cbImage);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximumSize = new System.Drawing.Size(864, 552);
            this.MinimumSize = new System.Drawing.Size(864, 552);
            this.Name = "FormHelp";
            this.Text = "Help!";
            this.Load += new System.EventHandler(this.FormControl_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pbIns)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
