/*
 * Lets the user choose one of four server connections, edit the address and port of the chosen
 * one, save the choice and request a reconnect. The constructor reads the stored choice code "1"
 * to "4" from AppSettings and checks the matching radio button. Setup opens frmIPConfig for
 * whichever button is checked, and Set writes that button's code back to the exe configuration
 * file. Restart raises a shared flag and closes the form. Each button reads AppSettings afresh
 * rather than using the fields, so Set's refresh is what makes a new choice visible to later
 * reads.
 */
using OLTLauncher.Properties;
using System;
using System.ComponentModel;
using System.Configuration;
using System.Drawing;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;

namespace OLTLauncher
{
    public class frmConnSetup_FZ : Form
    {
        private Assembly thisExe = Assembly.GetExecutingAssembly();
        private string szIPAddress;
        private int iPort;
        private string szIPAddressBackup;
        private int iPortBackup;
        private IContainer components;
        private RadioButton radPublicMain;
        private RadioButton radPrivateMain;
        private RadioButton radPrivateBackup;
        private RadioButton radPublicBackup;
        private Button btnSetup;
        private Button btnSet;
        private Button btnRestart;
        private GroupBox groupBox1;
        private Button btnCancel;

        /// <summary>
        /// A code other than "1" to "4", or a missing key, matches no case, so the fields keep
        /// their defaults and Public Main stays checked from the designer.
        /// </summary>
        public frmConnSetup_FZ()
        {
            this.InitializeComponent();
            string szUse = ConfigurationManager.AppSettings["SelectedConnection"];
            switch (szUse)
            {
                // Each case loads a primary and a fallback endpoint. Backup choices swap the pair,
                // so code 3 uses MainBackup as primary and MainPublic as fallback.
                case "1":
                    this.szIPAddress = ConfigurationManager.AppSettings["MainPublic"];
                    // Convert.ToInt32 gives 0 for a null string and throws FormatException for
                    // text that is not a number, such as a port written as "80a".
                    this.iPort = Convert.ToInt32(ConfigurationManager.AppSettings["MainPublicPort"]);
                    this.szIPAddressBackup = ConfigurationManager.AppSettings["MainBackup"];
                    this.iPortBackup = Convert.ToInt32(ConfigurationManager.AppSettings["MainBackupPort"]);
                    this.radPublicMain.Checked = true;
                    break;

                case "2":
                    this.szIPAddress = ConfigurationManager.AppSettings["MainPrivate"];
                    this.iPort = Convert.ToInt32(ConfigurationManager.AppSettings["MainPrivatePort"]);
                    this.szIPAddressBackup = ConfigurationManager.AppSettings["PrivateBackup"];
                    this.iPortBackup = Convert.ToInt32(ConfigurationManager.AppSettings["PrivateBackupPort"]);
                    this.radPrivateMain.Checked = true;
                    break;

                case "3":
                    this.szIPAddress = ConfigurationManager.AppSettings["MainBackup"];
                    this.iPort = Convert.ToInt32(ConfigurationManager.AppSettings["MainBackupPort"]);
                    this.szIPAddressBackup = ConfigurationManager.AppSettings["MainPublic"];
                    this.iPortBackup = Convert.ToInt32(ConfigurationManager.AppSettings["MainPublicPort"]);
                    this.radPublicBackup.Checked = true;
                    break;

                case "4":
                    this.szIPAddress = ConfigurationManager.AppSettings["PrivateBackup"];
                    this.iPort = Convert.ToInt32(ConfigurationManager.AppSettings["PrivateBackupPort"]);
                    this.szIPAddressBackup = ConfigurationManager.AppSettings["MainPrivate"];
                    this.iPortBackup = Convert.ToInt32(ConfigurationManager.AppSettings["MainPrivatePort"]);
                    this.radPrivateBackup.Checked = true;
                    break;
            }
        }

        /// <summary>
        /// The four buttons share one group box, so only one of them is checked and only one branch
        /// runs. The editor is shown modally, and this handler waits until it closes.
        /// </summary>
        private void btnSetup_Click(object sender, EventArgs e)
        {
            if (this.radPublicMain.Checked)
            {
                frmIPConfig frm = new frmIPConfig();
                frm.txtBoxIPAddress.Text = ConfigurationManager.AppSettings["MainPublic"];
                frm.txtBoxPort.Text = ConfigurationManager.AppSettings["MainPublicPort"];
                // m_iSelected carries the same 1 to 4 code that the constructor and btnSet_Click
                // use for this button.
                frm.m_iSelected = 1;
                frm.ShowDialog();
                frm.Dispose();
            }
            if (this.radPrivateMain.Checked)
            {
                frmIPConfig frm = new frmIPConfig();
                frm.txtBoxIPAddress.Text = ConfigurationManager.AppSettings["MainPrivate"];
                frm.txtBoxPort.Text = ConfigurationManager.AppSettings["MainPrivatePort"];
                frm.m_iSelected = 2;
                frm.ShowDialog();
                frm.Dispose();
            }
            if (this.radPublicBackup.Checked)
            {
                frmIPConfig frm = new frmIPConfig();
                frm.txtBoxIPAddress.Text = ConfigurationManager.AppSettings["MainBackup"];
                frm.txtBoxPort.Text = ConfigurationManager.AppSettings["MainBackupPort"];
                frm.m_iSelected = 3;
                frm.ShowDialog();
                frm.Dispose();
            }
            if (this.radPrivateBackup.Checked)
            {
                frmIPConfig frm = new frmIPConfig();
                frm.txtBoxIPAddress.Text = ConfigurationManager.AppSettings["PrivateBackup"];
                frm.txtBoxPort.Text = ConfigurationManager.AppSettings["PrivateBackupPort"];
                frm.m_iSelected = 4;
                frm.ShowDialog();
                frm.Dispose();
            }
        }

        /// <summary>
        /// Opens the exe's own configuration file instead of using the cached
        /// ConfigurationManager.AppSettings, because only an opened Configuration can be saved.
        /// </summary>
        private void btnSet_Click(object sender, EventArgs e)
        {
            Configuration configuration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            KeyValueConfigurationCollection allSettings = configuration.AppSettings.Settings;
            if (this.radPublicMain.Checked)
            {
                // The SelectedConnection key must already exist in the file, since the
                // collection's indexer returns null for a missing key.
                allSettings["SelectedConnection"].Value = "1";
            }
            if (this.radPrivateMain.Checked)
            {
                allSettings["SelectedConnection"].Value = "2";
            }
            if (this.radPublicBackup.Checked)
            {
                allSettings["SelectedConnection"].Value = "3";
            }
            if (this.radPrivateBackup.Checked)
            {
                allSettings["SelectedConnection"].Value = "4";
            }
            // Modified mode writes only the settings that changed.
            configuration.Save(ConfigurationSaveMode.Modified);
            // Without this refresh, later reads of ConfigurationManager.AppSettings, including the
            // constructor on the next opening, would return the cached old code.
            ConfigurationManager.RefreshSection(configuration.AppSettings.SectionInformation.Name);
        }

        private void btnRestart_Click(object sender, EventArgs e)
        {
            DialogResult result = MessageBox.Show("Do you want to restart server connection now?", "Confirmation", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if (result == DialogResult.Yes)
            {
                // The flag is static on clsGlobalSetting, so it is still set after this form
                // closes. Choosing No leaves both the flag and the form unchanged.
                clsGlobalSetting.bRestart = true;
                this.Close();
            }
        }

        private void frmConnSetup_FZ_KeyDown(object sender, KeyEventArgs e)
        {
            // This works while a button has focus because the designer sets KeyPreview to true.
            if (e.KeyCode == Keys.Escape)
            {
                this.Close();
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls, with Public Main checked by default, wires the Click and KeyDown
        /// handlers, and sets up a fixed, centred dialog that has no taskbar entry.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(frmConnSetup_FZ));
            this.radPublicMain = new RadioButton();
            this.radPrivateMain = new RadioButton();
            this.radPrivateBackup = new RadioButton();
            this.radPublicBackup = new RadioButton();
            this.btnSetup = new Button();
            this.btnSet = new Button();
            this.btnRestart = new Button();
            this.groupBox1 = new GroupBox();
            this.btnCancel = new Button();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();

            this.radPublicMain.AutoSize = true;
            this.radPublicMain.BackColor = Color.Transparent;
            this.radPublicMain.Checked = true;
            this.radPublicMain.Font = new Font("Microsoft Sans Serif", 8F, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.radPublicMain.Location = new Point(15, 25);
            this.radPublicMain.Name = "radPublicMain";
            this.radPublicMain.Size = new Size(91, 17);
            this.radPublicMain.TabIndex = 10;
            this.radPublicMain.TabStop = true;
            this.radPublicMain.Text = "Public Main";
            this.radPublicMain.UseVisualStyleBackColor = false;

            this.radPrivateMain.AutoSize = true;
            this.radPrivateMain.BackColor = Color.Transparent;
            this.radPrivateMain.Font = new Font("Microsoft Sans Serif", 8F, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.radPrivateMain.Location = new Point(131, 25);
            this.radPrivateMain.Name = "radPrivateMain";
            this.radPrivateMain.Size = new Size(96, 17);
            this.radPrivateMain.TabIndex = 11;
            this.radPrivateMain.TabStop = true;
            this.radPrivateMain.Text = "Private Main";
            this.radPrivateMain.UseVisualStyleBackColor = false;

            this.radPrivateBackup.AutoSize = true;
            this.radPrivateBackup.BackColor = Color.Transparent;
            this.radPrivateBackup.Font = new Font("Microsoft Sans Serif", 8F, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.radPrivateBackup.Location = new Point(131, 62);
            this.radPrivateBackup.Name = "radPrivateBackup";
            this.radPrivateBackup.Size = new Size(112, 17);
            this.radPrivateBackup.TabIndex = 13;
            this.radPrivateBackup.TabStop = true;
            this.radPrivateBackup.Text = "Private Backup";
            this.radPrivateBackup.UseVisualStyleBackColor = false;

            this.radPublicBackup.AutoSize = true;
            this.radPublicBackup.BackColor = Color.Transparent;
            this.radPublicBackup.Font = new Font("Microsoft Sans Serif", 8F, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.radPublicBackup.Location = new Point(15, 62);
            this.radPublicBackup.Name = "radPublicBackup";
            this.radPublicBackup.Size = new Size(107, 17);
            this.radPublicBackup.TabIndex = 12;
            this.radPublicBackup.TabStop = true;
            this.radPublicBackup.Text = "Public Backup";
            this.radPublicBackup.UseVisualStyleBackColor = false;

            this.btnSetup.Location = new Point(13, 114);
            this.btnSetup.Name = "btnSetup";
            this.btnSetup.Size = new Size(60, 23);
            this.btnSetup.TabIndex = 18;
            this.btnSetup.Text = "&Setup";
            this.btnSetup.UseVisualStyleBackColor = true;
            this.btnSetup.Click += new EventHandler(this.btnSetup_Click);

            this.btnSet.Location = new Point(79, 114);
            this.btnSet.Name = "btnSet";
            this.btnSet.Size = new Size(60, 23);
            this.btnSet.TabIndex = 19;
            this.btnSet.Text = "S&et";
            this.btnSet.UseVisualStyleBackColor = true;
            this.btnSet.Click += new EventHandler(this.btnSet_Click);

            this.btnRestart.Location = new Point(145, 114);
            this.btnRestart.Name = "btnRestart";
            this.btnRestart.Size = new Size(60, 23);
            this.btnRestart.TabIndex = 20;
            this.btnRestart.Text = "&Restart";
            this.btnRestart.UseVisualStyleBackColor = true;
            this.btnRestart.Click += new EventHandler(this.btnRestart_Click);

            this.groupBox1.Controls.Add(this.radPublicMain);
            this.groupBox1.Controls.Add(this.radPublicBackup);
            this.groupBox1.Controls.Add(this.radPrivateBackup);
            this.groupBox1.Controls.Add(this.radPrivateMain);
            this.groupBox1.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.groupBox1.Location = new Point(12, 13);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new Size(260, 95);
            this.groupBox1.TabIndex = 21;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Connection Type";

            this.btnCancel.Location = new Point(211, 114);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(60, 23);
            this.btnCancel.TabIndex = 22;
            this.btnCancel.Text = "&Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);

            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackgroundImageLayout = ImageLayout.Stretch;
            this.ClientSize = new Size(284, 148);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.btnRestart);
            this.Controls.Add(this.btnSet);
            this.Controls.Add(this.btnSetup);
            this.DoubleBuffered = true;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Icon = (Icon)resources.GetObject("$this.Icon");
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmConnSetup_FZ";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Connection Setup";
            this.KeyDown += new KeyEventHandler(this.frmConnSetup_FZ_KeyDown);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
