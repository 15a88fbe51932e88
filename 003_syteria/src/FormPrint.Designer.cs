namespace syteria
{
    partial class FormPrint
    {
        private System.ComponentModel.IContainer components = null;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormPrint));
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.btnOk = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.txtCount = new System.Windows.Forms.TextBox();
            this.lblCount = new System.Windows.Forms.Label();
            this.btnSelFile = new System.Windows.Forms.Button();
            this.rbtnAuto = new System.Windows.Forms.RadioButton();
            this.rbtnHeng = new System.Windows.Forms.RadioButton();
            this.txtFile = new System.Windows.Forms.TextBox();
            this.lblFile = new System.Windows.Forms.Label();
            this.cbxZhi = new System.Windows.Forms.ComboBox();
            this.lblZhi = new System.Windows.Forms.Label();
            this.cbxDevice = new System.Windows.Forms.ComboBox();
            this.lblDevice = new System.Windows.Forms.Label();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.lstOrder = new System.Windows.Forms.ListView();
            this.colIndex = new System.Windows.Forms.ColumnHeader();
            this.colName = new System.Windows.Forms.ColumnHeader();
            this.colStatus = new System.Windows.Forms.ColumnHeader();
            this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(500, 267);
            this.tabControl1.TabIndex = 0;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.btnOk);
            this.tabPage1.Controls.Add(this.groupBox1);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(492, 241);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "打印设置";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // btnOk
            // 
            this.btnOk.Location = new System.Drawing.Point(208, 192);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(86, 27);
            this.btnOk.TabIndex = 2;
            this.btnOk.Text = "开始打印";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.txtCount);
            this.groupBox1.Controls.Add(this.lblCount);
            this.groupBox1.Controls.Add(this.btnSelFile);
            this.groupBox1.Controls.Add(this.rbtnAuto);
            this.groupBox1.Controls.Add(this.rbtnHeng);
            this.groupBox1.Controls.Add(this.txtFile);
            this.groupBox1.Controls.Add(this.lblFile);
            this.groupBox1.Controls.Add(this.cbxZhi);
            this.groupBox1.Controls.Add(this.lblZhi);
            this.groupBox1.Controls.Add(this.cbxDevice);
            this.groupBox1.Controls.Add(this.lblDevice);
            this.groupBox1.Location = new System.Drawing.Point(3, 6);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(483, 164);
            this.groupBox1.TabIndex = 1;
            this.groupBox1.TabStop = false;
            // 
            // txtCount
            // 
            this.txtCount.Location = new System.Drawing.Point(262, 130);
            this.txtCount.Name = "txtCount";
            this.txtCount.Size = new System.Drawing.Size(29, 21);
            this.txtCount.TabIndex = 10;
            this.txtCount.Text = "1";
            // 
            // lblCount
            // 
            this.lblCount.AutoSize = true;
            this.lblCount.Location = new System.Drawing.Point(197, 135);
            this.lblCount.Name = "lblCount";
            this.lblCount.Size = new System.Drawing.Size(59, 12);
            this.lblCount.TabIndex = 9;
            this.lblCount.Text = "打印份数：";
            // 
            // btnSelFile
            // 
            this.btnSelFile.Location = new System.Drawing.Point(433, 96);
            this.btnSelFile.Name = "btnSelFile";
            this.btnSelFile.Size = new System.Drawing.Size(41, 23);
            this.btnSelFile.TabIndex = 8;
            this.btnSelFile.Text = "...";
            this.btnSelFile.UseVisualStyleBackColor = true;
            this.btnSelFile.Visible = false;
            this.btnSelFile.Click += new System.EventHandler(this.btnDir_Click);
            // 
            // rbtnAuto
            // 
            this.rbtnAuto.AutoSize = true;
            this.rbtnAuto.Location = new System.Drawing.Point(77, 131);
            this.rbtnAuto.Name = "rbtnAuto";
            this.rbtnAuto.Size = new System.Drawing.Size(47, 16);
            this.rbtnAuto.TabIndex = 7;
            this.rbtnAuto.Text = "yes";
            this.rbtnAuto.UseVisualStyleBackColor = true;
            // 
            // rbtnHeng
            // 
            this.rbtnHeng.AutoSize = true;
            this.rbtnHeng.Checked = true;
            this.rbtnHeng.Location = new System.Drawing.Point(24, 131);
            this.rbtnHeng.Name = "rbtnHeng";
            this.rbtnHeng.Size = new System.Drawing.Size(47, 16);
            this.rbtnHeng.TabIndex = 6;
            this.rbtnHeng.TabStop = true;
            this.rbtnHeng.Text = "no";
            this.rbtnHeng.UseVisualStyleBackColor = true;
            // 
            // txtFile
            // 
            this.txtFile.Location = new System.Drawing.Point(103, 99);
            this.txtFile.Name = "txtFile";
            this.txtFile.ReadOnly = true;
            this.txtFile.Size = new System.Drawing.Size(318, 21);
            this.txtFile.TabIndex = 5;
            this.txtFile.Visible = false;
            // 
            // lblFile
            // 
            this.lblFile.AutoSize = true;
            this.lblFile.Location = new System.Drawing.Point(19, 104);
            this.lblFile.Name = "lblFile";
            this.lblFile.Size = new System.Drawing.Size(77, 12);
            this.lblFile.TabIndex = 4;
            this.lblFile.Text = "文件保存路径：";
            this.lblFile.Visible = false;
            // 
            // cbxZhi
            // 
            this.cbxZhi.FormattingEnabled = true;
            this.cbxZhi.Location = new System.Drawing.Point(103, 60);
            this.cbxZhi.Name = "cbxZhi";
            this.cbxZhi.Size = new System.Drawing.Size(354, 20);
            this.cbxZhi.TabIndex = 3;
            // 
            // lblZhi
            // 
            this.lblZhi.AutoSize = true;
            this.lblZhi.Location = new System.Drawing.Point(20, 63);
            this.lblZhi.Name = "lblZhi";
            this.lblZhi.Size = new System.Drawing.Size(77, 12);
            this.lblZhi.TabIndex = 2;
            this.lblZhi.Text = "纸张大小：";
            // 
            // cbxDevice
            // 
            this.cbxDevice.FormattingEnabled = true;
            this.cbxDevice.Location = new System.Drawing.Point(103, 25);
            this.cbxDevice.Name = "cbxDevice";
            this.cbxDevice.Size = new System.Drawing.Size(247, 20);
            this.cbxDevice.TabIndex = 1;
            this.cbxDevice.SelectedIndexChanged += new System.EventHandler(this.cbxDevice_SelectedIndexChanged);
            // 
            // lblDevice
            // 
            this.lblDevice.AutoSize = true;
            this.lblDevice.Location = new System.Drawing.Point(32, 28);
            this.lblDevice.Name = "lblDevice";
            this.lblDevice.Size = new System.Drawing.Size(65, 12);
            this.lblDevice.TabIndex = 0;
            this.lblDevice.Text = "打印机：";
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.lstOrder);
            this.tabPage2.Location = new System.Drawing.Point(4, 22);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2.Size = new System.Drawing.Size(492, 241);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "打印列表";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // lstOrder
            // 
            this.lstOrder.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colIndex,
            this.colName,
            this.colStatus});
            this.lstOrder.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lstOrder.Location = new System.Drawing.Point(3, 3);
            this.lstOrder.Name = "lstOrder";
            this.lstOrder.Size = new System.Drawing.Size(486, 235);
            this.lstOrder.TabIndex = 1;
            this.lstOrder.UseCompatibleStateImageBehavior = false;
            this.lstOrder.View = System.Windows.Forms.View.Details;
            // 
            // colIndex
            // 
            this.colIndex.Text = "序号";
            // 
            // colName
            // 
            this.colName.Text = "文件名";
            this.colName.Width = 285;
            // 
            // colStatus
            // 
            this.colStatus.Text = "状态";
            this.colStatus.Width = 74;
            // 
            // FormPrint
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(500, 267);
            this.Controls.Add(this.tabControl1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "FormPrint";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "打印";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.FormPrint_Load);
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.tabPage2.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.TextBox txtCount;
        private System.Windows.Forms.Label lblCount;
        private System.Windows.Forms.Button btnSelFile;
        private System.Windows.Forms.RadioButton rbtnAuto;
        private System.Windows.Forms.RadioButton rbtnHeng;
        private System.Windows.Forms.TextBox txtFile;
        private System.Windows.Forms.Label lblFile;
        private System.Windows.Forms.ComboBox cbxZhi;
        private System.Windows.Forms.Label lblZhi;
        private System.Windows.Forms.ComboBox cbxDevice;
        private System.Windows.Forms.Label lblDevice;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.ListView lstOrder;
        private System.Windows.Forms.ColumnHeader colIndex;
        private System.Windows.Forms.ColumnHeader colName;
        private System.Windows.Forms.ColumnHeader colStatus;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
    }
}
