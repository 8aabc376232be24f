namespace OLTLauncher
{
	partial class frmLauncher_WW
	{
		private System.ComponentModel.IContainer components;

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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmLauncher_WW));
			this.label1 = new System.Windows.Forms.Label();
			this.progressBar1 = new System.Windows.Forms.ProgressBar();
			this.txtUserID = new System.Windows.Forms.TextBox();
			this.txtPsw = new System.Windows.Forms.TextBox();
			this.picLogin = new System.Windows.Forms.PictureBox();
			this.picClose = new System.Windows.Forms.PictureBox();
			this.picMinimize = new System.Windows.Forms.PictureBox();
			this.label2 = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.picLogin)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.picClose)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.picMinimize)).BeginInit();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.BackColor = System.Drawing.Color.Transparent;
			this.label1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label1.ForeColor = System.Drawing.Color.White;
			this.label1.Location = new System.Drawing.Point(0, 457);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(766, 25);
			this.label1.TabIndex = 4;
			this.label1.Text = "Application Not Ready";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// progressBar1
			// 
			this.progressBar1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.progressBar1.ForeColor = System.Drawing.Color.FromArgb(11, 51, 158);
			this.progressBar1.Location = new System.Drawing.Point(0, 482);
			this.progressBar1.Name = "progressBar1";
			this.progressBar1.Size = new System.Drawing.Size(766, 22);
			this.progressBar1.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
			this.progressBar1.TabIndex = 5;
			// 
			// txtUserID
			// 
			this.txtUserID.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.txtUserID.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
			this.txtUserID.Location = new System.Drawing.Point(555, 202);
			this.txtUserID.MaxLength = 20;
			this.txtUserID.Name = "txtUserID";
			this.txtUserID.Size = new System.Drawing.Size(90, 13);
			this.txtUserID.TabIndex = 0;
			// 
			// txtPsw
			// 
			this.txtPsw.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.txtPsw.Location = new System.Drawing.Point(555, 239);
			this.txtPsw.MaxLength = 20;
			this.txtPsw.Name = "txtPsw";
			this.txtPsw.PasswordChar = '*';
			this.txtPsw.Size = new System.Drawing.Size(90, 13);
			this.txtPsw.TabIndex = 1;
			this.txtPsw.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtPsw_KeyDown);
			// 
			// picLogin
			// 
			this.picLogin.BackColor = System.Drawing.Color.Transparent;
			this.picLogin.Image = global::OLTLauncher.Properties.Resources.WWLogin_A;
			this.picLogin.Location = new System.Drawing.Point(524, 270);
			this.picLogin.Name = "picLogin";
			this.picLogin.Size = new System.Drawing.Size(100, 38);
			this.picLogin.TabIndex = 6;
			this.picLogin.TabStop = false;
			this.picLogin.Tag = "WWLogin";
			this.picLogin.MouseLeave += new System.EventHandler(this.picLogin_MouseLeave);
			this.picLogin.Click += new System.EventHandler(this.picLogin_Click);
			this.picLogin.MouseDown += new System.Windows.Forms.MouseEventHandler(this.picLogin_MouseDown);
			this.picLogin.MouseHover += new System.EventHandler(this.picLogin_MouseHover);
			// 
			// picClose
			// 
			this.picClose.BackColor = System.Drawing.Color.Transparent;
			this.picClose.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
			this.picClose.Image = global::OLTLauncher.Properties.Resources.ButtonClose_A;
			this.picClose.Location = new System.Drawing.Point(747, 4);
			this.picClose.Name = "picClose";
			this.picClose.Size = new System.Drawing.Size(15, 15);
			this.picClose.TabIndex = 8;
			this.picClose.TabStop = false;
			this.picClose.Tag = "ButtonClose";
			this.picClose.MouseLeave += new System.EventHandler(this.picLogin_MouseLeave);
			this.picClose.Click += new System.EventHandler(this.picClose_Click);
			this.picClose.MouseDown += new System.Windows.Forms.MouseEventHandler(this.picLogin_MouseDown);
			this.picClose.MouseHover += new System.EventHandler(this.picLogin_MouseHover);
			// 
			// picMinimize
			// 
			this.picMinimize.BackColor = System.Drawing.Color.Transparent;
			this.picMinimize.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
			this.picMinimize.Image = global::OLTLauncher.Properties.Resources.ButtonDelete_A;
			this.picMinimize.Location = new System.Drawing.Point(730, 4);
			this.picMinimize.Name = "picMinimize";
			this.picMinimize.Size = new System.Drawing.Size(15, 15);
			this.picMinimize.TabIndex = 9;
			this.picMinimize.TabStop = false;
			this.picMinimize.Tag = "ButtonDelete";
			this.picMinimize.MouseLeave += new System.EventHandler(this.picLogin_MouseLeave);
			this.picMinimize.Click += new System.EventHandler(this.picMinimize_Click);
			this.picMinimize.MouseDown += new System.Windows.Forms.MouseEventHandler(this.picLogin_MouseDown);
			this.picMinimize.MouseHover += new System.EventHandler(this.picLogin_MouseHover);
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.BackColor = System.Drawing.Color.Transparent;
			this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label2.ForeColor = System.Drawing.Color.FromArgb(195, 36, 42);
			this.label2.Location = new System.Drawing.Point(299, 335);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(46, 13);
			this.label2.TabIndex = 10;
			this.label2.Text = "&CONFIG";
			this.label2.MouseLeave += new System.EventHandler(this.label2_MouseLeave);
			this.label2.Click += new System.EventHandler(this.label2_Click);
			this.label2.MouseHover += new System.EventHandler(this.label2_MouseHover);
			// 
			// frmLauncher_WW
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackgroundImage = global::OLTLauncher.Properties.Resources.WWMain1;
			this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
			this.ClientSize = new System.Drawing.Size(766, 504);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.picMinimize);
			this.Controls.Add(this.picClose);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.progressBar1);
			this.Controls.Add(this.picLogin);
			this.Controls.Add(this.txtPsw);
			this.Controls.Add(this.txtUserID);
			this.DoubleBuffered = true;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.Name = "frmLauncher_WW";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Northwind Trading Launcher";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmLauncher_WW_FormClosing);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.frmLauncher_WW_KeyDown);
			((System.ComponentModel.ISupportInitialize)(this.picLogin)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.picClose)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.picMinimize)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private System.Windows.Forms.TextBox txtUserID;
		private System.Windows.Forms.TextBox txtPsw;
		private System.Windows.Forms.ProgressBar progressBar1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.PictureBox picLogin;
		private System.Windows.Forms.PictureBox picClose;
		private System.Windows.Forms.PictureBox picMinimize;
		private System.Windows.Forms.Label label2;
	}
}
