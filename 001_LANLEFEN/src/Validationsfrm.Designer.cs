namespace LANLEFEN
{
    partial class Validationsfrm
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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.ValidGp = new System.Windows.Forms.GroupBox();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.ValidateChkbox = new System.Windows.Forms.CheckedListBox();
            this.btnValidate = new System.Windows.Forms.Button();
            this.btnSAll = new System.Windows.Forms.Button();
            this.GBoxHelp = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.textHelp = new System.Windows.Forms.TextBox();
            this.ValidGp.SuspendLayout();
            this.GBoxHelp.SuspendLayout();
            this.SuspendLayout();
            // 
            // ValidGp
            // 
            this.ValidGp.BackColor = System.Drawing.SystemColors.ControlLight;
            this.ValidGp.Controls.Add(this.progressBar1);
            this.ValidGp.Controls.Add(this.ValidateChkbox);
            this.ValidGp.Controls.Add(this.btnValidate);
            this.ValidGp.Controls.Add(this.btnSAll);
            this.ValidGp.Controls.Add(this.GBoxHelp);
            this.ValidGp.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Bold);
            this.ValidGp.ForeColor = System.Drawing.SystemColors.ControlDark;
            this.ValidGp.Location = new System.Drawing.Point(8, 7);
            this.ValidGp.Margin = new System.Windows.Forms.Padding(4);
            this.ValidGp.Name = "ValidGp";
            this.ValidGp.Padding = new System.Windows.Forms.Padding(4);
            this.ValidGp.Size = new System.Drawing.Size(276, 344);
            this.ValidGp.TabIndex = 0;
            this.ValidGp.TabStop = false;
            // 
            // progressBar1
            // 
            this.progressBar1.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(242)))), ((int)(((byte)(101)))), ((int)(((byte)(34)))));
            this.progressBar1.Location = new System.Drawing.Point(8, 207);
            this.progressBar1.Margin = new System.Windows.Forms.Padding(4);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(235, 26);
            this.progressBar1.TabIndex = 9;
            this.progressBar1.Visible = false;
            // 
            // ValidateChkbox
            // 
            this.ValidateChkbox.CheckOnClick = true;
            this.ValidateChkbox.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Bold);
            this.ValidateChkbox.FormattingEnabled = true;
            this.ValidateChkbox.Items.AddRange(new object[] {
            "Duplicate Features",
            "Zero Length Entities",
            "Invalid Features",
            "Self-Intersections",
            "Attribute Validations",
            "Overlap Junctions"});
            this.ValidateChkbox.Location = new System.Drawing.Point(8, 14);
            this.ValidateChkbox.Margin = new System.Windows.Forms.Padding(4);
            this.ValidateChkbox.Name = "ValidateChkbox";
            this.ValidateChkbox.Size = new System.Drawing.Size(235, 144);
            this.ValidateChkbox.TabIndex = 5;
            this.ValidateChkbox.SelectedIndexChanged += new System.EventHandler(this.ValidateChkbox_SelectedIndexChanged);
            // 
            // btnValidate
            // 
            this.btnValidate.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(242)))), ((int)(((byte)(101)))), ((int)(((byte)(34)))));
            this.btnValidate.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnValidate.ForeColor = System.Drawing.Color.White;
            this.btnValidate.Location = new System.Drawing.Point(129, 166);
            this.btnValidate.Margin = new System.Windows.Forms.Padding(4);
            this.btnValidate.Name = "btnValidate";
            this.btnValidate.Size = new System.Drawing.Size(114, 32);
            this.btnValidate.TabIndex = 3;
            this.btnValidate.Text = "Validate";
            this.btnValidate.UseVisualStyleBackColor = false;
            this.btnValidate.Click += new System.EventHandler(this.btnValidate_Click);
            // 
            // btnSAll
            // 
            this.btnSAll.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(100)))), ((int)(((byte)(107)))));
            this.btnSAll.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnSAll.ForeColor = System.Drawing.Color.White;
            this.btnSAll.Location = new System.Drawing.Point(8, 166);
            this.btnSAll.Margin = new System.Windows.Forms.Padding(4);
            this.btnSAll.Name = "btnSAll";
            this.btnSAll.Size = new System.Drawing.Size(114, 32);
            this.btnSAll.TabIndex = 1;
            this.btnSAll.Text = "Select All";
            this.btnSAll.UseVisualStyleBackColor = false;
            this.btnSAll.Click += new System.EventHandler(this.btnSAll_Click);
            // 
            // GBoxHelp
            // 
            this.GBoxHelp.Controls.Add(this.label1);
            this.GBoxHelp.Controls.Add(this.textHelp);
            this.GBoxHelp.Location = new System.Drawing.Point(8, 241);
            this.GBoxHelp.Margin = new System.Windows.Forms.Padding(4);
            this.GBoxHelp.Name = "GBoxHelp";
            this.GBoxHelp.Padding = new System.Windows.Forms.Padding(4);
            this.GBoxHelp.Size = new System.Drawing.Size(235, 95);
            this.GBoxHelp.TabIndex = 8;
            this.GBoxHelp.TabStop = false;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.label1.Location = new System.Drawing.Point(6, -1);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(129, 19);
            this.label1.TabIndex = 8;
            this.label1.Text = "Check Description";
            // 
            // textHelp
            // 
            this.textHelp.BackColor = System.Drawing.SystemColors.ControlLight;
            this.textHelp.ImeMode = System.Windows.Forms.ImeMode.On;
            this.textHelp.Location = new System.Drawing.Point(8, 28);
            this.textHelp.Margin = new System.Windows.Forms.Padding(4);
            this.textHelp.Multiline = true;
            this.textHelp.Name = "textHelp";
            this.textHelp.ReadOnly = true;
            this.textHelp.Size = new System.Drawing.Size(219, 58);
            this.textHelp.TabIndex = 7;
            // 
            // Validationsfrm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.ValidGp);
            this.Font = new System.Drawing.Font("Segoe UI", 7.8F, System.Drawing.FontStyle.Bold);
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "Validationsfrm";
            this.Size = new System.Drawing.Size(293, 359);
            this.Load += new System.EventHandler(this.Validationsfrm_Load);
            this.ValidGp.ResumeLayout(false);
            this.GBoxHelp.ResumeLayout(false);
            this.GBoxHelp.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox ValidGp;
        private System.Windows.Forms.CheckedListBox ValidateChkbox;
        private System.Windows.Forms.Button btnValidate;
        private System.Windows.Forms.Button btnSAll;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.GroupBox GBoxHelp;
        private System.Windows.Forms.TextBox textHelp;
        private System.Windows.Forms.Label label1;
    }
}
