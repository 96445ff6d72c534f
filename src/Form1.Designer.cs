namespace aip6
{
	partial class Form1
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
			this.toolStripContainer1 = new System.Windows.Forms.ToolStripContainer();
			this.pnlCanvas = new System.Windows.Forms.Panel();
			this.toolStrip1 = new System.Windows.Forms.ToolStrip();
			this.tsbLoad = new System.Windows.Forms.ToolStripButton();
			this.tsbSave = new System.Windows.Forms.ToolStripButton();
			this.tsbClear = new System.Windows.Forms.ToolStripButton();
			this.toolStrip2 = new System.Windows.Forms.ToolStrip();
			this.tcmbThickness = new System.Windows.Forms.ToolStripComboBox();
			this.tcmbColor = new System.Windows.Forms.ToolStripComboBox();
			this.tcmbStyle = new System.Windows.Forms.ToolStripComboBox();
			this.tcmbShape = new System.Windows.Forms.ToolStripComboBox();
			this.tsbPipette = new System.Windows.Forms.ToolStripButton();
			this.toolStripContainer1.ContentPanel.SuspendLayout();
			this.toolStripContainer1.TopToolStripPanel.SuspendLayout();
			this.toolStripContainer1.SuspendLayout();
			this.toolStrip1.SuspendLayout();
			this.toolStrip2.SuspendLayout();
			this.SuspendLayout();
			// 
			// toolStripContainer1
			// 
			this.toolStripContainer1.BottomToolStripPanelVisible = false;
			// 
			// toolStripContainer1.ContentPanel
			// 
			this.toolStripContainer1.ContentPanel.Controls.Add(this.pnlCanvas);
			this.toolStripContainer1.ContentPanel.Size = new System.Drawing.Size(800, 425);
			this.toolStripContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.toolStripContainer1.LeftToolStripPanelVisible = false;
			this.toolStripContainer1.Location = new System.Drawing.Point(0, 0);
			this.toolStripContainer1.Name = "toolStripContainer1";
			this.toolStripContainer1.RightToolStripPanelVisible = false;
			this.toolStripContainer1.Size = new System.Drawing.Size(800, 450);
			this.toolStripContainer1.TabIndex = 0;
			this.toolStripContainer1.Text = "toolStripContainer1";
			// 
			// toolStripContainer1.TopToolStripPanel
			// 
			this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.toolStrip2);
			this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.toolStrip1);
			// 
			// pnlCanvas
			// 
			this.pnlCanvas.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlCanvas.Location = new System.Drawing.Point(0, 0);
			this.pnlCanvas.Name = "pnlCanvas";
			this.pnlCanvas.Size = new System.Drawing.Size(800, 425);
			this.pnlCanvas.TabIndex = 0;
			// 
			// toolStrip1
			// 
			this.toolStrip1.Dock = System.Windows.Forms.DockStyle.None;
			this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbLoad,
            this.tsbSave,
            this.tsbClear});
			this.toolStrip1.Location = new System.Drawing.Point(3, 0);
			this.toolStrip1.Name = "toolStrip1";
			this.toolStrip1.Size = new System.Drawing.Size(209, 25);
			this.toolStrip1.TabIndex = 0;
			// 
			// tsbLoad
			// 
			this.tsbLoad.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.tsbLoad.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tsbLoad.Name = "tsbLoad";
			this.tsbLoad.Size = new System.Drawing.Size(65, 22);
			this.tsbLoad.Text = "Загрузить";
			this.tsbLoad.Click += new System.EventHandler(this.tsbLoad_Click);
			// 
			// tsbSave
			// 
			this.tsbSave.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.tsbSave.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tsbSave.Name = "tsbSave";
			this.tsbSave.Size = new System.Drawing.Size(69, 22);
			this.tsbSave.Text = "Сохранить";
			this.tsbSave.Click += new System.EventHandler(this.tsbSave_Click);
			// 
			// tsbClear
			// 
			this.tsbClear.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.tsbClear.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tsbClear.Name = "tsbClear";
			this.tsbClear.Size = new System.Drawing.Size(63, 22);
			this.tsbClear.Text = "Очистить";
			this.tsbClear.Click += new System.EventHandler(this.tsbClear_Click);
			// 
			// toolStrip2
			// 
			this.toolStrip2.Dock = System.Windows.Forms.DockStyle.None;
			this.toolStrip2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tcmbThickness,
            this.tcmbColor,
            this.tcmbStyle,
            this.tcmbShape,
            this.tsbPipette});
			this.toolStrip2.Location = new System.Drawing.Point(212, 0);
			this.toolStrip2.Name = "toolStrip2";
			this.toolStrip2.Size = new System.Drawing.Size(458, 25);
			this.toolStrip2.TabIndex = 1;
			// 
			// tcmbThickness
			// 
			this.tcmbThickness.Name = "tcmbThickness";
			this.tcmbThickness.Size = new System.Drawing.Size(90, 25);
			// 
			// tcmbColor
			// 
			this.tcmbColor.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.tcmbColor.Name = "tcmbColor";
			this.tcmbColor.Size = new System.Drawing.Size(90, 25);
			// 
			// tcmbStyle
			// 
			this.tcmbStyle.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.tcmbStyle.Name = "tcmbStyle";
			this.tcmbStyle.Size = new System.Drawing.Size(90, 25);
			// 
			// tcmbShape
			// 
			this.tcmbShape.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.tcmbShape.Name = "tcmbShape";
			this.tcmbShape.Size = new System.Drawing.Size(80, 25);
			// 
			// tsbPipette
			// 
			this.tsbPipette.BackColor = System.Drawing.SystemColors.Control;
			this.tsbPipette.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.tsbPipette.Image = ((System.Drawing.Image)(resources.GetObject("tsbPipette.Image")));
			this.tsbPipette.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tsbPipette.Name = "tsbPipette";
			this.tsbPipette.Size = new System.Drawing.Size(57, 22);
			this.tsbPipette.Text = "Пипетка";
			this.tsbPipette.Click += new System.EventHandler(this.TsbPipette_Click);
			// 
			// Form1
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(800, 450);
			this.Controls.Add(this.toolStripContainer1);
			this.Name = "Form1";
			this.Text = "Графический редактор";
			this.toolStripContainer1.ContentPanel.ResumeLayout(false);
			this.toolStripContainer1.TopToolStripPanel.ResumeLayout(false);
			this.toolStripContainer1.TopToolStripPanel.PerformLayout();
			this.toolStripContainer1.ResumeLayout(false);
			this.toolStripContainer1.PerformLayout();
			this.toolStrip1.ResumeLayout(false);
			this.toolStrip1.PerformLayout();
			this.toolStrip2.ResumeLayout(false);
			this.toolStrip2.PerformLayout();
			this.ResumeLayout(false);
		}

		#endregion

		private System.Windows.Forms.ToolStripContainer toolStripContainer1;
		private System.Windows.Forms.Panel pnlCanvas;
		private System.Windows.Forms.ToolStrip toolStrip1;
		private System.Windows.Forms.ToolStripButton tsbLoad;
		private System.Windows.Forms.ToolStripButton tsbSave;
		private System.Windows.Forms.ToolStripButton tsbClear;
		private System.Windows.Forms.ToolStrip toolStrip2;
		private System.Windows.Forms.ToolStripComboBox tcmbThickness;
		private System.Windows.Forms.ToolStripComboBox tcmbColor;
		private System.Windows.Forms.ToolStripComboBox tcmbStyle;
		private System.Windows.Forms.ToolStripComboBox tcmbShape;
		private System.Windows.Forms.ToolStripButton tsbPipette;
	}
}
