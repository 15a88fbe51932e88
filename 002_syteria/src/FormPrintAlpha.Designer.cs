namespace syteria
{
    partial class FormPrintAlpha
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormPrintAlpha));
            this.tbMain = new System.Windows.Forms.TabControl();
            this.tpSinglePrint = new System.Windows.Forms.TabPage();
            this.btnOK = new System.Windows.Forms.Button();
            this.gbPrint = new System.Windows.Forms.GroupBox();
            this.lbShowMessage = new System.Windows.Forms.Label();
            this.cbIsTimeToNum = new System.Windows.Forms.CheckBox();
            this.tbNum = new System.Windows.Forms.TextBox();
            this.lbCopyNum = new System.Windows.Forms.Label();
            this.btnOpenFolder = new System.Windows.Forms.Button();
            this.rbVertical = new System.Windows.Forms.RadioButton();
            this.rbHorizontal = new System.Windows.Forms.RadioButton();
            this.tbOutFilesPath = new System.Windows.Forms.TextBox();
            this.lbSavePath = new System.Windows.Forms.Label();
            this.cbPaperSize = new System.Windows.Forms.ComboBox();
            this.lbPaperSize = new System.Windows.Forms.Label();
            this.cbPlotDev = new System.Windows.Forms.ComboBox();
            this.lbPrinterSet = new System.Windows.Forms.Label();
            this.tpBatchPrint = new System.Windows.Forms.TabPage();
            this.lvShowList = new System.Windows.Forms.ListView();
            this.clNum = new System.Windows.Forms.ColumnHeader();
            this.clFilename = new System.Windows.Forms.ColumnHeader();
            this.colstate = new System.Windows.Forms.ColumnHeader();
            this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
            this.tbMain.SuspendLayout();
            this.tpSinglePrint.SuspendLayout();
            this.gbPrint.SuspendLayout();
            this.tpBatchPrint.SuspendLayout();
            this.SuspendLayout();
            // 
            // tbMain
            // 
            this.tbMain.Controls.Add(this.tpSinglePrint);
            this.tbMain.Controls.Add(this.tpBatchPrint);
            this.tbMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tbMain.Location = new System.Drawing.Point(0, 0);
            this.tbMain.Name = "tbMain";
            this.tbMain.SelectedIndex = 0;
            this.tbMain.Size = new System.Drawing.Size(500, 346);
            this.tbMain.TabIndex = 0;
            // 
            // tpSinglePrint
            // 
            this.tpSinglePrint.Controls.Add(this.btnOK);
            this.tpSinglePrint.Controls.Add(this.gbPrint);
            this.tpSinglePrint.Location = new System.Drawing.Point(4, 22);
            this.tpSinglePrint.Name = "tpSinglePrint";
            this.tpSinglePrint.Padding = new System.Windows.Forms.Padding(3, 3, 3, 3);
            this.tpSinglePrint.Size = new System.Drawing.Size(492, 320);
            this.tpSinglePrint.TabIndex = 0;
            this.tpSinglePrint.Text = "本文档";
            this.tpSinglePrint.UseVisualStyleBackColor = true;
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(202, 265);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(86, 27);
            this.btnOK.TabIndex = 2;
            this.btnOK.Text = "确  认";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // gbPrint
            // 
            this.gbPrint.Controls.Add(this.lbShowMessage);
            this.gbPrint.Controls.Add(this.cbIsTimeToNum);
            this.gbPrint.Controls.Add(this.tbNum);
            this.gbPrint.Controls.Add(this.lbCopyNum);
            this.gbPrint.Controls.Add(this.btnOpenFolder);
            this.gbPrint.Controls.Add(this.rbVertical);
            this.gbPrint.Controls.Add(this.rbHorizontal);
            this.gbPrint.Controls.Add(this.tbOutFilesPath);
            this.gbPrint.Controls.Add(this.lbSavePath);
            this.gbPrint.Controls.Add(this.cbPaperSize);
            this.gbPrint.Controls.Add(this.lbPaperSize);
            this.gbPrint.Controls.Add(this.cbPlotDev);
            this.gbPrint.Controls.Add(this.lbPrinterSet);
            this.gbPrint.Location = new System.Drawing.Point(3, 6);
            this.gbPrint.Name = "gbPrint";
            this.gbPrint.Size = new System.Drawing.Size(483, 253);
            this.gbPrint.TabIndex = 1;
            this.gbPrint.TabStop = false;
            // 
            // lbShowMessage
            // 
            this.lbShowMessage.AutoSize = true;
            this.lbShowMessage.ForeColor = System.Drawing.Color.Red;
            this.lbShowMessage.Location = new System.Drawing.Point(195, 164);
            this.lbShowMessage.Name = "lbShowMessage";
            this.lbShowMessage.Size = new System.Drawing.Size(125, 12);
            this.lbShowMessage.TabIndex = 12;
            this.lbShowMessage.Text = "输出在dwg文件路径下";
            // 
            // cbIsTimeToNum
            // 
            this.cbIsTimeToNum.AutoSize = true;
            this.cbIsTimeToNum.Location = new System.Drawing.Point(21, 164);
            this.cbIsTimeToNum.Name = "cbIsTimeToNum";
            this.cbIsTimeToNum.Size = new System.Drawing.Size(168, 16);
            this.cbIsTimeToNum.TabIndex = 11;
            this.cbIsTimeToNum.Text = "每个保存为一个单独文件";
            this.cbIsTimeToNum.UseVisualStyleBackColor = true;
            this.cbIsTimeToNum.CheckedChanged += new System.EventHandler(this.cbIsTimeToNum_CheckedChanged);
            // 
            // tbNum
            // 
            this.tbNum.Location = new System.Drawing.Point(86, 216);
            this.tbNum.Name = "tbNum";
            this.tbNum.Size = new System.Drawing.Size(29, 21);
            this.tbNum.TabIndex = 10;
            this.tbNum.Text = "1";
            // 
            // lbCopyNum
            // 
            this.lbCopyNum.AutoSize = true;
            this.lbCopyNum.Location = new System.Drawing.Point(21, 221);
            this.lbCopyNum.Name = "lbCopyNum";
            this.lbCopyNum.Size = new System.Drawing.Size(59, 12);
            this.lbCopyNum.TabIndex = 9;
            this.lbCopyNum.Text = "打印份数：";
            // 
            // btnOpenFolder
            // 
            this.btnOpenFolder.Location = new System.Drawing.Point(433, 96);
            this.btnOpenFolder.Name = "btnOpenFolder";
            this.btnOpenFolder.Size = new System.Drawing.Size(41, 23);
            this.btnOpenFolder.TabIndex = 8;
            this.btnOpenFolder.Text = "浏览...";
            this.btnOpenFolder.UseVisualStyleBackColor = true;
            this.btnOpenFolder.Visible = false;
            this.btnOpenFolder.Click += new System.EventHandler(this.btnOpenFolder_Click);
            // 
            // rbVertical
            // 
            this.rbVertical.AutoSize = true;
            this.rbVertical.Location = new System.Drawing.Point(77, 131);
            this.rbVertical.Name = "rbVertical";
            this.rbVertical.Size = new System.Drawing.Size(47, 16);
            this.rbVertical.TabIndex = 7;
            this.rbVertical.Text = "垂直";
            this.rbVertical.UseVisualStyleBackColor = true;
            // 
            // rbHorizontal
            // 
            this.rbHorizontal.AutoSize = true;
            this.rbHorizontal.Checked = true;
            this.rbHorizontal.Location = new System.Drawing.Point(24, 131);
            this.rbHorizontal.Name = "rbHorizontal";
            this.rbHorizontal.Size = new System.Drawing.Size(47, 16);
            this.rbHorizontal.TabIndex = 6;
            this.rbHorizontal.TabStop = true;
            this.rbHorizontal.Text = "横向";
            this.rbHorizontal.UseVisualStyleBackColor = true;
            // 
            // tbOutFilesPath
            // 
            this.tbOutFilesPath.Location = new System.Drawing.Point(103, 99);
            this.tbOutFilesPath.Name = "tbOutFilesPath";
            this.tbOutFilesPath.ReadOnly = true;
            this.tbOutFilesPath.Size = new System.Drawing.Size(318, 21);
            this.tbOutFilesPath.TabIndex = 5;
            this.tbOutFilesPath.Visible = false;
            // 
            // lbSavePath
            // 
            this.lbSavePath.AutoSize = true;
            this.lbSavePath.Location = new System.Drawing.Point(19, 104);
            this.lbSavePath.Name = "lbSavePath";
            this.lbSavePath.Size = new System.Drawing.Size(77, 12);
            this.lbSavePath.TabIndex = 4;
            this.lbSavePath.Text = "storage area：";
            this.lbSavePath.Visible = false;
            // 
            // cbPaperSize
            // 
            this.cbPaperSize.FormattingEnabled = true;
            this.cbPaperSize.Location = new System.Drawing.Point(103, 60);
            this.cbPaperSize.Name = "cbPaperSize";
            this.cbPaperSize.Size = new System.Drawing.Size(354, 20);
            this.cbPaperSize.TabIndex = 3;
            // 
            // lbPaperSize
            // 
            this.lbPaperSize.AutoSize = true;
            this.lbPaperSize.Location = new System.Drawing.Point(20, 63);
            this.lbPaperSize.Name = "lbPaperSize";
            this.lbPaperSize.Size = new System.Drawing.Size(77, 12);
            this.lbPaperSize.TabIndex = 2;
            this.lbPaperSize.Text = "图纸幅面大小：";
            this.lbPaperSize.Visible = false;
            // 
            // cbPlotDev
            // 
            this.cbPlotDev.FormattingEnabled = true;
            this.cbPlotDev.Location = new System.Drawing.Point(103, 25);
            this.cbPlotDev.Name = "cbPlotDev";
            this.cbPlotDev.Size = new System.Drawing.Size(247, 20);
            this.cbPlotDev.TabIndex = 1;
            this.cbPlotDev.SelectedIndexChanged += new System.EventHandler(this.cbPlotDev_SelectedIndexChanged);
            // 
            // lbPrinterSet
            // 
            this.lbPrinterSet.AutoSize = true;
            this.lbPrinterSet.Location = new System.Drawing.Point(32, 28);
            this.lbPrinterSet.Name = "lbPrinterSet";
            this.lbPrinterSet.Size = new System.Drawing.Size(65, 12);
            this.lbPrinterSet.TabIndex = 0;
            this.lbPrinterSet.Text = "打印机名称：";
            // 
            // tpBatchPrint
            // 
            this.tpBatchPrint.Controls.Add(this.lvShowList);
            this.tpBatchPrint.Location = new System.Drawing.Point(4, 22);
            this.tpBatchPrint.Name = "tpBatchPrint";
            this.tpBatchPrint.Padding = new System.Windows.Forms.Padding(3, 3, 3, 3);
            this.tpBatchPrint.Size = new System.Drawing.Size(492, 320);
            this.tpBatchPrint.TabIndex = 1;
            this.tpBatchPrint.Text = "批量打印";
            this.tpBatchPrint.UseVisualStyleBackColor = true;
            // 
            // lvShowList
            // 
            this.lvShowList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.clNum,
            this.clFilename,
            this.colstate});
            this.lvShowList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvShowList.Location = new System.Drawing.Point(3, 3);
            this.lvShowList.Name = "lvShowList";
            this.lvShowList.Size = new System.Drawing.Size(486, 314);
            this.lvShowList.TabIndex = 1;
            this.lvShowList.UseCompatibleStateImageBehavior = false;
            this.lvShowList.View = System.Windows.Forms.View.Details;
            // 
            // clNum
            // 
            this.clNum.Text = "序号";
            // 
            // clFilename
            // 
            this.clFilename.Text = "文件名";
            this.clFilename.Width = 285;
            // 
            // colstate
            // 
            this.colstate.Text = "已输出";
            this.colstate.Width = 74;
            // 
            // FormPrintAlpha
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(500, 346);
            this.Controls.Add(this.tbMain);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "FormPrintAlpha";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "文件批量输出";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.FormPrintAlpha_Load);
            this.tbMain.ResumeLayout(false);
            this.tpSinglePrint.ResumeLayout(false);
            this.gbPrint.ResumeLayout(false);
            this.gbPrint.PerformLayout();
            this.tpBatchPrint.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TabControl tbMain;
        private System.Windows.Forms.TabPage tpSinglePrint;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.GroupBox gbPrint;
        private System.Windows.Forms.Button btnOpenFolder;
        private System.Windows.Forms.RadioButton rbVertical;
        private System.Windows.Forms.RadioButton rbHorizontal;
        private System.Windows.Forms.TextBox tbOutFilesPath;
        private System.Windows.Forms.Label lbSavePath;
        private System.Windows.Forms.ComboBox cbPaperSize;
        private System.Windows.Forms.Label lbPaperSize;
        private System.Windows.Forms.ComboBox cbPlotDev;
        private System.Windows.Forms.Label lbPrinterSet;
        private System.Windows.Forms.TabPage tpBatchPrint;
        private System.Windows.Forms.Label lbCopyNum;
        private System.Windows.Forms.TextBox tbNum;
        private System.Windows.Forms.ListView lvShowList;
        private System.Windows.Forms.ColumnHeader clNum;
        private System.Windows.Forms.ColumnHeader clFilename;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
        private System.Windows.Forms.ColumnHeader colstate;
        private System.Windows.Forms.Label lbShowMessage;
        private System.Windows.Forms.CheckBox cbIsTimeToNum;
    }
}
