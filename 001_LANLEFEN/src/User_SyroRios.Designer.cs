namespace LANLEFEN
{
    partial class User_SyroRios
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

        #region Component Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(User_SyroRios));
            this.DewatabControl = new System.Windows.Forms.TabControl();
            this.tabFeat = new System.Windows.Forms.TabPage();
            this.ParentTrView = new System.Windows.Forms.TreeView();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.GroupBx = new System.Windows.Forms.GroupBox();
            this.btnUpd = new System.Windows.Forms.Button();
            this.labLfCycle = new System.Windows.Forms.Label();
            this.combLfCycle = new System.Windows.Forms.ComboBox();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.DewatabControl.SuspendLayout();
            this.tabFeat.SuspendLayout();
            this.panel2.SuspendLayout();
            this.GroupBx.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // DewatabControl
            // 
            this.DewatabControl.Controls.Add(this.tabFeat);
            this.DewatabControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.DewatabControl.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Bold);
            this.DewatabControl.Location = new System.Drawing.Point(3, 197);
            this.DewatabControl.Name = "DewatabControl";
            this.DewatabControl.SelectedIndex = 0;
            this.DewatabControl.Size = new System.Drawing.Size(283, 388);
            this.DewatabControl.TabIndex = 1;
            // 
            // tabFeat
            // 
            this.tabFeat.Controls.Add(this.ParentTrView);
            this.tabFeat.Location = new System.Drawing.Point(4, 26);
            this.tabFeat.Name = "tabFeat";
            this.tabFeat.Padding = new System.Windows.Forms.Padding(3);
            this.tabFeat.Size = new System.Drawing.Size(275, 358);
            this.tabFeat.TabIndex = 0;
            this.tabFeat.Text = "tabPage1";
            this.tabFeat.UseVisualStyleBackColor = true;
            // 
            // ParentTrView
            // 
            this.ParentTrView.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.ParentTrView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ParentTrView.Location = new System.Drawing.Point(3, 3);
            this.ParentTrView.Name = "ParentTrView";
            this.ParentTrView.Size = new System.Drawing.Size(269, 352);
            this.ParentTrView.TabIndex = 0;
            // 
            // panel1
            // 
            this.panel1.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("panel1.BackgroundImage")));
            this.panel1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.panel1.Location = new System.Drawing.Point(3, 3);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(222, 62);
            this.panel1.TabIndex = 2;
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.GroupBx);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel2.Location = new System.Drawing.Point(3, 73);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(283, 118);
            this.panel2.TabIndex = 2;
            // 
            // GroupBx
            // 
            this.GroupBx.Controls.Add(this.btnUpd);
            this.GroupBx.Controls.Add(this.labLfCycle);
            this.GroupBx.Controls.Add(this.combLfCycle);
            this.GroupBx.Location = new System.Drawing.Point(2, 3);
            this.GroupBx.Name = "GroupBx";
            this.GroupBx.Size = new System.Drawing.Size(220, 111);
            this.GroupBx.TabIndex = 2;
            this.GroupBx.TabStop = false;
            // 
            // btnUpd
            // 
            this.btnUpd.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(242)))), ((int)(((byte)(101)))), ((int)(((byte)(34)))));
            this.btnUpd.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnUpd.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Bold);
            this.btnUpd.ForeColor = System.Drawing.Color.White;
            this.btnUpd.Location = new System.Drawing.Point(133, 74);
            this.btnUpd.Name = "btnUpd";
            this.btnUpd.Size = new System.Drawing.Size(81, 31);
            this.btnUpd.TabIndex = 5;
            this.btnUpd.Text = "Update";
            this.btnUpd.UseVisualStyleBackColor = false;
            this.btnUpd.Click += new System.EventHandler(this.btnUpd_Click);
            // 
            // labLfCycle
            // 
            this.labLfCycle.ImageAlign = System.Drawing.ContentAlignment.TopCenter;
            this.labLfCycle.Location = new System.Drawing.Point(6, 17);
            this.labLfCycle.Name = "labLfCycle";
            this.labLfCycle.Size = new System.Drawing.Size(134, 24);
            this.labLfCycle.TabIndex = 4;
            this.labLfCycle.Text = "Submission Type :";
            // 
            // combLfCycle
            // 
            this.combLfCycle.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.combLfCycle.FormattingEnabled = true;
            this.combLfCycle.Location = new System.Drawing.Point(8, 43);
            this.combLfCycle.Name = "combLfCycle";
            this.combLfCycle.Size = new System.Drawing.Size(206, 25);
            this.combLfCycle.TabIndex = 2;
            this.combLfCycle.SelectedIndexChanged += new System.EventHandler(this.combLfCycle_SelectedIndexChanged);
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.panel1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.panel2, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.DewatabControl, 0, 2);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Bold);
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 3;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 70F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 124F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 167F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(289, 588);
            this.tableLayoutPanel1.TabIndex = 4;
            // 
            // User_SyroRios
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "User_SyroRios";
            this.Size = new System.Drawing.Size(289, 588);
            this.Load += new System.EventHandler(this.UserSyroRiosLoad);
            this.DewatabControl.ResumeLayout(false);
            this.tabFeat.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.GroupBx.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TabControl DewatabControl;
        private System.Windows.Forms.TabPage tabFeat;
        private System.Windows.Forms.TreeView ParentTrView;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Label labLfCycle;
        private System.Windows.Forms.GroupBox GroupBx;
        private System.Windows.Forms.ComboBox combLfCycle;
        private System.Windows.Forms.Button btnUpd;
    }
}
