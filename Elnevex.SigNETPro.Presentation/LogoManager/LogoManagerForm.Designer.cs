namespace Elnevex.SigNETPro.Presentation.LogoManager
{
    partial class LogoManagerForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LogoManagerForm));
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.Save = new System.Windows.Forms.Button();
            this.Close = new System.Windows.Forms.Button();
            this.comboBoxMagnify = new System.Windows.Forms.ComboBox();
            this.Magnify = new System.Windows.Forms.Label();
            this.Clear = new System.Windows.Forms.Button();
            this.Preview = new System.Windows.Forms.Button();
            this.FileMgr = new System.Windows.Forms.GroupBox();
            this.Palette = new System.Windows.Forms.GroupBox();
            this.ClickPrompt = new System.Windows.Forms.Label();
            this.panelOffColor = new System.Windows.Forms.Panel();
            this.panelOnColor = new System.Windows.Forms.Panel();
            this.ViewSaveClose = new System.Windows.Forms.GroupBox();
            this.Export = new System.Windows.Forms.Button();
            this.btnLoad = new System.Windows.Forms.Button();
            this.Heading = new System.Windows.Forms.Panel();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.SubHeaderDescription = new System.Windows.Forms.Label();
            this.SubHeaderTitle = new System.Windows.Forms.Label();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.lblDimensions = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.FileMgr.SuspendLayout();
            this.Palette.SuspendLayout();
            this.ViewSaveClose.SuspendLayout();
            this.Heading.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowDrop = true;
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.AllowUserToResizeColumns = false;
            this.dataGridView1.AllowUserToResizeRows = false;
            this.dataGridView1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.dataGridView1.ColumnHeadersHeight = 5;
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.dataGridView1.ColumnHeadersVisible = false;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.GradientActiveCaption;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dataGridView1.DefaultCellStyle = dataGridViewCellStyle2;
            this.dataGridView1.Location = new System.Drawing.Point(6, 97);
            this.dataGridView1.MultiSelect = false;
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.ReadOnly = true;
            this.dataGridView1.RowHeadersVisible = false;
            this.dataGridView1.RowHeadersWidth = 5;
            this.dataGridView1.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.dataGridView1.RowTemplate.Height = 5;
            this.dataGridView1.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.dataGridView1.Size = new System.Drawing.Size(640, 225);
            this.dataGridView1.TabIndex = 0;
            this.dataGridView1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.dataGridView1_MouseDown);
            this.dataGridView1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.dataGridView1_MouseMove);
            this.dataGridView1.CellMouseDown += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridView1_CellMouseDown);
            this.dataGridView1.Leave += new System.EventHandler(this.dataGridView1_Leave);
            this.dataGridView1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.dataGridView1_MouseUp);
            // 
            // Save
            // 
            this.Save.Image = ((System.Drawing.Image)(resources.GetObject("Save.Image")));
            this.Save.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.Save.Location = new System.Drawing.Point(26, 27);
            this.Save.Name = "Save";
            this.Save.Size = new System.Drawing.Size(101, 33);
            this.Save.TabIndex = 1;
            this.Save.Text = "Save";
            this.Save.UseVisualStyleBackColor = true;
            this.Save.Click += new System.EventHandler(this.buttonSave_Click);
            // 
            // Close
            // 
            this.Close.Image = ((System.Drawing.Image)(resources.GetObject("Close.Image")));
            this.Close.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.Close.Location = new System.Drawing.Point(27, 173);
            this.Close.Name = "Close";
            this.Close.Size = new System.Drawing.Size(101, 33);
            this.Close.TabIndex = 2;
            this.Close.Text = "Close";
            this.Close.UseVisualStyleBackColor = true;
            this.Close.Click += new System.EventHandler(this.buttonClose_Click);
            // 
            // comboBoxMagnify
            // 
            this.comboBoxMagnify.FormattingEnabled = true;
            this.comboBoxMagnify.Items.AddRange(new object[] {
            "x1",
            "x2",
            "x3",
            "x4"});
            this.comboBoxMagnify.Location = new System.Drawing.Point(253, 57);
            this.comboBoxMagnify.Name = "comboBoxMagnify";
            this.comboBoxMagnify.Size = new System.Drawing.Size(121, 21);
            this.comboBoxMagnify.TabIndex = 3;
            this.comboBoxMagnify.SelectedIndexChanged += new System.EventHandler(this.comboBox1_SelectedIndexChanged);
            // 
            // Magnify
            // 
            this.Magnify.AutoSize = true;
            this.Magnify.Location = new System.Drawing.Point(250, 30);
            this.Magnify.Name = "Magnify";
            this.Magnify.Size = new System.Drawing.Size(44, 13);
            this.Magnify.TabIndex = 4;
            this.Magnify.Text = "Magnify";
            // 
            // Clear
            // 
            this.Clear.Image = ((System.Drawing.Image)(resources.GetObject("Clear.Image")));
            this.Clear.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.Clear.Location = new System.Drawing.Point(129, 50);
            this.Clear.Name = "Clear";
            this.Clear.Size = new System.Drawing.Size(101, 33);
            this.Clear.TabIndex = 10;
            this.Clear.Text = "Clear";
            this.Clear.UseVisualStyleBackColor = true;
            this.Clear.Click += new System.EventHandler(this.buttonNew_Click);
            // 
            // Preview
            // 
            this.Preview.Image = ((System.Drawing.Image)(resources.GetObject("Preview.Image")));
            this.Preview.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.Preview.Location = new System.Drawing.Point(18, 50);
            this.Preview.Name = "Preview";
            this.Preview.Size = new System.Drawing.Size(101, 33);
            this.Preview.TabIndex = 11;
            this.Preview.Text = "Preview";
            this.Preview.UseVisualStyleBackColor = true;
            this.Preview.Click += new System.EventHandler(this.buttonPreview_Click);
            // 
            // FileMgr
            // 
            this.FileMgr.Controls.Add(this.Preview);
            this.FileMgr.Controls.Add(this.Clear);
            this.FileMgr.Controls.Add(this.Palette);
            this.FileMgr.Controls.Add(this.comboBoxMagnify);
            this.FileMgr.Controls.Add(this.Magnify);
            this.FileMgr.Location = new System.Drawing.Point(6, 342);
            this.FileMgr.Name = "FileMgr";
            this.FileMgr.Size = new System.Drawing.Size(640, 108);
            this.FileMgr.TabIndex = 12;
            this.FileMgr.TabStop = false;
            this.FileMgr.Text = "Image Management";
            // 
            // Palette
            // 
            this.Palette.Controls.Add(this.ClickPrompt);
            this.Palette.Controls.Add(this.panelOffColor);
            this.Palette.Controls.Add(this.panelOnColor);
            this.Palette.Enabled = false;
            this.Palette.Location = new System.Drawing.Point(482, 82);
            this.Palette.Name = "Palette";
            this.Palette.Size = new System.Drawing.Size(406, 116);
            this.Palette.TabIndex = 6;
            this.Palette.TabStop = false;
            this.Palette.Text = "Pixel Color Palette";
            this.Palette.Visible = false;
            // 
            // ClickPrompt
            // 
            this.ClickPrompt.AutoSize = true;
            this.ClickPrompt.Location = new System.Drawing.Point(9, 81);
            this.ClickPrompt.Name = "ClickPrompt";
            this.ClickPrompt.Size = new System.Drawing.Size(181, 13);
            this.ClickPrompt.TabIndex = 2;
            this.ClickPrompt.Text = "Click on a color to change the brush.";
            // 
            // panelOffColor
            // 
            this.panelOffColor.Location = new System.Drawing.Point(57, 30);
            this.panelOffColor.Name = "panelOffColor";
            this.panelOffColor.Size = new System.Drawing.Size(35, 35);
            this.panelOffColor.TabIndex = 1;
            this.panelOffColor.MouseClick += new System.Windows.Forms.MouseEventHandler(this.panelOffColor_MouseClick);
            // 
            // panelOnColor
            // 
            this.panelOnColor.Location = new System.Drawing.Point(9, 30);
            this.panelOnColor.Name = "panelOnColor";
            this.panelOnColor.Size = new System.Drawing.Size(35, 35);
            this.panelOnColor.TabIndex = 0;
            this.panelOnColor.MouseClick += new System.Windows.Forms.MouseEventHandler(this.panelOnColor_MouseClick);
            // 
            // ViewSaveClose
            // 
            this.ViewSaveClose.Controls.Add(this.Export);
            this.ViewSaveClose.Controls.Add(this.btnLoad);
            this.ViewSaveClose.Controls.Add(this.Save);
            this.ViewSaveClose.Controls.Add(this.Close);
            this.ViewSaveClose.Location = new System.Drawing.Point(660, 97);
            this.ViewSaveClose.Name = "ViewSaveClose";
            this.ViewSaveClose.Size = new System.Drawing.Size(155, 353);
            this.ViewSaveClose.TabIndex = 13;
            this.ViewSaveClose.TabStop = false;
            this.ViewSaveClose.Text = "File Management";
            // 
            // Export
            // 
            this.Export.Location = new System.Drawing.Point(26, 125);
            this.Export.Name = "Export";
            this.Export.Size = new System.Drawing.Size(101, 32);
            this.Export.TabIndex = 6;
            this.Export.Text = "Export";
            this.Export.UseVisualStyleBackColor = true;
            this.Export.Click += new System.EventHandler(this.Export_Click);
            // 
            // btnLoad
            // 
            this.btnLoad.Location = new System.Drawing.Point(26, 76);
            this.btnLoad.Name = "btnLoad";
            this.btnLoad.Size = new System.Drawing.Size(101, 33);
            this.btnLoad.TabIndex = 5;
            this.btnLoad.Text = "Load";
            this.btnLoad.UseVisualStyleBackColor = true;
            this.btnLoad.Click += new System.EventHandler(this.btnLoad_Click);
            // 
            // Heading
            // 
            this.Heading.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.Heading.BackColor = System.Drawing.Color.Navy;
            this.Heading.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.Heading.Controls.Add(this.pictureBox1);
            this.Heading.Controls.Add(this.SubHeaderDescription);
            this.Heading.Controls.Add(this.SubHeaderTitle);
            this.Heading.Location = new System.Drawing.Point(6, 8);
            this.Heading.Name = "Heading";
            this.Heading.Size = new System.Drawing.Size(817, 80);
            this.Heading.TabIndex = 16;
            // 
            // pictureBox1
            // 
            this.pictureBox1.BackColor = System.Drawing.Color.Transparent;
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(751, 8);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(50, 49);
            this.pictureBox1.TabIndex = 15;
            this.pictureBox1.TabStop = false;
            // 
            // SubHeaderDescription
            // 
            this.SubHeaderDescription.AutoSize = true;
            this.SubHeaderDescription.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.SubHeaderDescription.ForeColor = System.Drawing.Color.White;
            this.SubHeaderDescription.Location = new System.Drawing.Point(62, 49);
            this.SubHeaderDescription.Name = "SubHeaderDescription";
            this.SubHeaderDescription.Size = new System.Drawing.Size(122, 15);
            this.SubHeaderDescription.TabIndex = 1;
            this.SubHeaderDescription.Text = "Edit and Add Logos...";
            // 
            // SubHeaderTitle
            // 
            this.SubHeaderTitle.AutoSize = true;
            this.SubHeaderTitle.BackColor = System.Drawing.Color.DarkBlue;
            this.SubHeaderTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.SubHeaderTitle.ForeColor = System.Drawing.Color.White;
            this.SubHeaderTitle.Location = new System.Drawing.Point(12, 15);
            this.SubHeaderTitle.Name = "SubHeaderTitle";
            this.SubHeaderTitle.Size = new System.Drawing.Size(228, 20);
            this.SubHeaderTitle.TabIndex = 0;
            this.SubHeaderTitle.Text = "Logo Management Console";
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.FileName = "openFileDialog1";
            // 
            // lblDimensions
            // 
            this.lblDimensions.AutoSize = true;
            this.lblDimensions.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.lblDimensions.ForeColor = System.Drawing.Color.RoyalBlue;
            this.lblDimensions.Location = new System.Drawing.Point(433, 326);
            this.lblDimensions.Name = "lblDimensions";
            this.lblDimensions.Size = new System.Drawing.Size(198, 13);
            this.lblDimensions.TabIndex = 17;
            this.lblDimensions.Text = "Image  Max  Dimensions: 128 x 45 pixels";
            // 
            // LogoManagerForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(824, 464);
            this.Controls.Add(this.lblDimensions);
            this.Controls.Add(this.Heading);
            this.Controls.Add(this.ViewSaveClose);
            this.Controls.Add(this.FileMgr);
            this.Controls.Add(this.dataGridView1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "LogoManagerForm";
            this.Text = "Logo Manager";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.Form1_Load);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.LogoManagerForm_Paint);
            this.Shown += new System.EventHandler(this.Form1_Shown);
            this.VisibleChanged += new System.EventHandler(this.LogoManagerForm_VisibleChanged);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.FileMgr.ResumeLayout(false);
            this.FileMgr.PerformLayout();
            this.Palette.ResumeLayout(false);
            this.Palette.PerformLayout();
            this.ViewSaveClose.ResumeLayout(false);
            this.Heading.ResumeLayout(false);
            this.Heading.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.DataGridView dataGridView1;
        private System.Windows.Forms.Button Save;
        private System.Windows.Forms.Button Close;
        private System.Windows.Forms.ComboBox comboBoxMagnify;
        private System.Windows.Forms.Label Magnify;
        private System.Windows.Forms.Button Clear;
        private System.Windows.Forms.Button Preview;
        private System.Windows.Forms.GroupBox FileMgr;
        private System.Windows.Forms.GroupBox ViewSaveClose;
        private System.Windows.Forms.Panel Heading;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label SubHeaderDescription;
        private System.Windows.Forms.Label SubHeaderTitle;
        private System.Windows.Forms.Button btnLoad;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private System.Windows.Forms.Button Export;
        private System.Windows.Forms.GroupBox Palette;
        private System.Windows.Forms.Label ClickPrompt;
        private System.Windows.Forms.Panel panelOffColor;
        private System.Windows.Forms.Panel panelOnColor;
        private System.Windows.Forms.Label lblDimensions;
    }
}
