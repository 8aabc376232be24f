/*
 * Lets the user choose among four server connections, open an editor for the chosen one's address
 * and port, and toggle proxy use, keeping these choices in the executable's appSettings. The
 * constructor reads SelectedConnection (codes 1 to 4) and UseProxy to preset the radio buttons and
 * proxy controls, and reads keys with a V suffix instead when clsGlobalSetting.bVirtual is set.
 * The Setup button passes the same 1 to 4 code to frmIPConfig, and the Set button writes the code
 * back and closes with Retry. The proxy checkbox saves UseProxy as soon as it changes, so that
 * setting is kept even when the user closes without pressing Set.
 */
using System;
using System.ComponentModel;
using System.Configuration;
using System.Drawing;
using System.Windows.Forms;

namespace OLTLauncher
{
    public class frmSettings : Form
    {
        private IContainer components;
        private Button btnClose;
        private Button btnSet;
        private Button btnSetup;
        private GroupBox groupBox1;
        /// <summary>
        /// All four radio buttons sit in groupBox1, so Windows Forms lets at most one be checked at
        /// a time. Each maps to a SelectedConnection code: radPublicMain 1, radPrivateMain 2,
        /// radPublicBackup 3, radPrivateBackup 4.
        /// </summary>
        private RadioButton radPublicMain;
        private RadioButton radPrivateBackup;
        private RadioButton radPrivateMain;
        private RadioButton radPublicBackup;
        private Label lblTitle;
        private Label lblVersion;
        private Button btnProxySetup;
        private CheckBox chkProxy;
        /// <summary>
        /// Address and port of the chosen connection plus its partner of the same public or private
        /// kind, filled by the constructor from appSettings. They stay null and 0 when
        /// SelectedConnection is missing or is not 1 to 4.
        /// </summary>
        private string szIPAddress;
        private int iPort;
        private string szIPAddressBackup;
        private int iPortBackup;

        /// <summary>
        /// Frees the designer's component container only on an explicit dispose; the base call then
        /// disposes the form and its child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls and wires their events. chkProxy's CheckedChanged is attached
        /// here, so any later change to Checked fires it, including the one the constructor makes.
        /// Suspending and resuming layout keeps the group box from relaying itself out after each
        /// added control.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnClose = new Button();
            this.btnSet = new Button();
            this.btnSetup = new Button();
            this.groupBox1 = new GroupBox();
            this.radPublicMain = new RadioButton();
            this.radPrivateBackup = new RadioButton();
            this.radPrivateMain = new RadioButton();
            this.radPublicBackup = new RadioButton();
            this.lblTitle = new Label();
            this.lblVersion = new Label();
            this.chkProxy = new CheckBox();
            this.btnProxySetup = new Button();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnClose
            // 
            this.btnClose.BackColor = SystemColors.Control;
            this.btnClose.Location = new Point(313, 134);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new Size(152, 27);
            this.btnClose.TabIndex = 9;
            this.btnClose.Text = "&Close";
            this.btnClose.UseVisualStyleBackColor = false;
            this.btnClose.Click += new EventHandler(this.btnClose_Click);
            // 
            // btnSet
            // 
            this.btnSet.BackColor = SystemColors.Control;
            this.btnSet.Location = new Point(155, 134);
            this.btnSet.Name = "btnSet";
            this.btnSet.Size = new Size(152, 27);
            this.btnSet.TabIndex = 8;
            this.btnSet.Text = "Se&t";
            this.btnSet.UseVisualStyleBackColor = false;
            this.btnSet.Click += new EventHandler(this.btnSet_Click);
            // 
            // btnSetup
            // 
            this.btnSetup.BackColor = SystemColors.Control;
            this.btnSetup.Location = new Point(12, 134);
            this.btnSetup.Name = "btnSetup";
            this.btnSetup.Size = new Size(137, 27);
            this.btnSetup.TabIndex = 7;
            this.btnSetup.Text = "Set&up";
            this.btnSetup.UseVisualStyleBackColor = false;
            this.btnSetup.Click += new EventHandler(this.btnSetup_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.btnProxySetup);
            this.groupBox1.Controls.Add(this.chkProxy);
            this.groupBox1.Controls.Add(this.radPublicMain);
            this.groupBox1.Controls.Add(this.radPrivateBackup);
            this.groupBox1.Controls.Add(this.radPrivateMain);
            this.groupBox1.Controls.Add(this.radPublicBackup);
            this.groupBox1.FlatStyle = FlatStyle.Flat;
            this.groupBox1.Font = new Font("Microsoft Sans Serif", 10f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.groupBox1.Location = new Point(17, 38);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new Size(439, 92);
            this.groupBox1.TabIndex = 6;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "SELECTION";
            // 
            // radPublicMain
            // 
            this.radPublicMain.AutoSize = true;
            this.radPublicMain.Font = new Font("Microsoft Sans Serif", 9f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.radPublicMain.Location = new Point(36, 34);
            this.radPublicMain.Name = "radPublicMain";
            this.radPublicMain.Size = new Size(101, 19);
            this.radPublicMain.TabIndex = 0;
            this.radPublicMain.TabStop = true;
            this.radPublicMain.Text = "Public &Main";
            this.radPublicMain.UseVisualStyleBackColor = true;
            // 
            // radPrivateBackup
            // 
            this.radPrivateBackup.AutoSize = true;
            this.radPrivateBackup.Font = new Font("Microsoft Sans Serif", 9f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.radPrivateBackup.Location = new Point(158, 59);
            this.radPrivateBackup.Name = "radPrivateBackup";
            this.radPrivateBackup.Size = new Size(120, 19);
            this.radPrivateBackup.TabIndex = 3;
            this.radPrivateBackup.TabStop = true;
            this.radPrivateBackup.Text = "Private B&ackup";
            this.radPrivateBackup.UseVisualStyleBackColor = true;
            // 
            // radPrivateMain
            // 
            this.radPrivateMain.AutoSize = true;
            this.radPrivateMain.Font = new Font("Microsoft Sans Serif", 9f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.radPrivateMain.Location = new Point(158, 34);
            this.radPrivateMain.Name = "radPrivateMain";
            this.radPrivateMain.Size = new Size(105, 19);
            this.radPrivateMain.TabIndex = 1;
            this.radPrivateMain.TabStop = true;
            this.radPrivateMain.Text = "&Private Main";
            this.radPrivateMain.UseVisualStyleBackColor = true;
            // 
            // radPublicBackup
            // 
            this.radPublicBackup.AutoSize = true;
            this.radPublicBackup.Font = new Font("Microsoft Sans Serif", 9f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.radPublicBackup.Location = new Point(36, 59);
            this.radPublicBackup.Name = "radPublicBackup";
            this.radPublicBackup.Size = new Size(116, 19);
            this.radPublicBackup.TabIndex = 2;
            this.radPublicBackup.TabStop = true;
            this.radPublicBackup.Text = "Public &Backup";
            this.radPublicBackup.UseVisualStyleBackColor = true;
            // 
            // lblTitle
            // 
            this.lblTitle.AutoSize = true;
            this.lblTitle.Font = new Font("Microsoft Sans Serif", 16f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.lblTitle.Location = new Point(12, 9);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new Size(254, 26);
            this.lblTitle.TabIndex = 5;
            this.lblTitle.Text = "CONNECTION SETUP";
            // 
            // lblVersion
            // 
            this.lblVersion.AutoSize = true;
            this.lblVersion.Location = new Point(252, 173);
            this.lblVersion.Name = "lblVersion";
            this.lblVersion.Size = new Size(213, 13);
            this.lblVersion.TabIndex = 10;
            this.lblVersion.Text = "Launcher Ver. 1.0, All Right Reserved 2012";
            // 
            // chkProxy
            // 
            this.chkProxy.AutoSize = true;
            this.chkProxy.Location = new Point(301, 35);
            this.chkProxy.Name = "chkProxy";
            this.chkProxy.Size = new Size(100, 21);
            this.chkProxy.TabIndex = 4;
            this.chkProxy.Text = "Use Proxy";
            this.chkProxy.UseVisualStyleBackColor = true;
            this.chkProxy.CheckedChanged += new EventHandler(this.chkProxy_CheckedChanged);
            // 
            // btnProxySetup
            // 
            this.btnProxySetup.BackColor = SystemColors.Control;
            this.btnProxySetup.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.btnProxySetup.Location = new Point(301, 56);
            this.btnProxySetup.Name = "btnProxySetup";
            this.btnProxySetup.Size = new Size(92, 30);
            this.btnProxySetup.TabIndex = 11;
            this.btnProxySetup.Text = "Proxy Setup";
            this.btnProxySetup.UseVisualStyleBackColor = false;
            this.btnProxySetup.Click += new EventHandler(this.btnProxySetup_Click);
            // 
            // frmSettings
            // 
            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(475, 196);
            this.Controls.Add(this.lblVersion);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.btnSet);
            this.Controls.Add(this.btnSetup);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.lblTitle);
            this.FormBorderStyle = FormBorderStyle.Fixed3D;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmSettings";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Settings";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public frmSettings()
        {
            // Must run first, because every control read or set below is created here.
            this.InitializeComponent();
            // SelectedConnection decides which key pair becomes the main address and which becomes
            // the backup. For example, "3" without bVirtual loads MainBackup and MainBackupPort as
            // main and MainPublic and MainPublicPort as backup, then checks radPublicBackup. A
            // missing key or any other value leaves all four radio buttons unchecked.
            string szSelected = ConfigurationManager.AppSettings["SelectedConnection"];
            if (szSelected != null)
            {
                if (szSelected != "1")
                {
                    if (szSelected != "2")
                    {
                        if (szSelected != "3")
                        {
                            if (szSelected == "4")
                            {
                                // Code 4: the private backup pair is main and the private main
                                // pair is its backup, read from the V keys when bVirtual is
                                // set.
                                if (clsGlobalSetting.bVirtual)
                                {
                                    this.szIPAddress = clsGlobalSetting.SafeString(ConfigurationManager.AppSettings["PrivateBackupV"]);
                                    this.iPort = clsGlobalSetting.SafeInt(ConfigurationManager.AppSettings["PrivateBackupPortV"]);
                                    this.szIPAddressBackup = clsGlobalSetting.SafeString(ConfigurationManager.AppSettings["MainPrivateV"]);
                                    this.iPortBackup = clsGlobalSetting.SafeInt(ConfigurationManager.AppSettings["MainPrivatePortV"]);
                                    this.radPrivateBackup.Checked = true;
                                }
                                else
                                {
                                    this.szIPAddress = clsGlobalSetting.SafeString(ConfigurationManager.AppSettings["PrivateBackup"]);
                                    this.iPort = clsGlobalSetting.SafeInt(ConfigurationManager.AppSettings["PrivateBackupPort"]);
                                    this.szIPAddressBackup = clsGlobalSetting.SafeString(ConfigurationManager.AppSettings["MainPrivate"]);
                                    this.iPortBackup = clsGlobalSetting.SafeInt(ConfigurationManager.AppSettings["MainPrivatePort"]);
                                    this.radPrivateBackup.Checked = true;
                                }
                            }
                        }
                        else if (clsGlobalSetting.bVirtual)
                        {
                            // Code 3 with bVirtual: the public backup pair is main and the
                            // public main pair is its backup.
                            this.szIPAddress = clsGlobalSetting.SafeString(ConfigurationManager.AppSettings["MainBackupV"]);
                            this.iPort = clsGlobalSetting.SafeInt(ConfigurationManager.AppSettings["MainBackupPortV"]);
                            this.szIPAddressBackup = ConfigurationManager.AppSettings["MainPublicV"];
                            this.iPortBackup = clsGlobalSetting.SafeInt(ConfigurationManager.AppSettings["MainPublicPortV"]);
                            this.radPublicBackup.Checked = true;
                        }
                        else
                        {
                            this.szIPAddress = clsGlobalSetting.SafeString(ConfigurationManager.AppSettings["MainBackup"]);
                            this.iPort = clsGlobalSetting.SafeInt(ConfigurationManager.AppSettings["MainBackupPort"]);
                            this.szIPAddressBackup = clsGlobalSetting.SafeString(ConfigurationManager.AppSettings["MainPublic"]);
                            this.iPortBackup = clsGlobalSetting.SafeInt(ConfigurationManager.AppSettings["MainPublicPort"]);
                            this.radPublicBackup.Checked = true;
                        }
                    }
                    else if (clsGlobalSetting.bVirtual)
                    {
                        // Code 2: the private main pair is main and the private backup pair is
                        // its backup.
                        this.szIPAddress = clsGlobalSetting.SafeString(ConfigurationManager.AppSettings["MainPrivateV"]);
                        this.iPort = clsGlobalSetting.SafeInt(ConfigurationManager.AppSettings["MainPrivatePortV"]);
                        this.szIPAddressBackup = clsGlobalSetting.SafeString(ConfigurationManager.AppSettings["PrivateBackupV"]);
                        this.iPortBackup = clsGlobalSetting.SafeInt(ConfigurationManager.AppSettings["PrivateBackupPortV"]);
                        this.radPrivateMain.Checked = true;
                    }
                    else
                    {
                        this.szIPAddress = clsGlobalSetting.SafeString(ConfigurationManager.AppSettings["MainPrivate"]);
                        this.iPort = clsGlobalSetting.SafeInt(ConfigurationManager.AppSettings["MainPrivatePort"]);
                        this.szIPAddressBackup = clsGlobalSetting.SafeString(ConfigurationManager.AppSettings["PrivateBackup"]);
                        this.iPortBackup = clsGlobalSetting.SafeInt(ConfigurationManager.AppSettings["PrivateBackupPort"]);
                        this.radPrivateMain.Checked = true;
                    }
                }
                else if (clsGlobalSetting.bVirtual)
                {
                    // Code 1: the public main pair is main and the public backup pair is its
                    // backup.
                    this.szIPAddress = clsGlobalSetting.SafeString(ConfigurationManager.AppSettings["MainPublicV"]);
                    this.iPort = clsGlobalSetting.SafeInt(ConfigurationManager.AppSettings["MainPublicPortV"]);
                    this.szIPAddressBackup = clsGlobalSetting.SafeString(ConfigurationManager.AppSettings["MainBackupV"]);
                    this.iPortBackup = clsGlobalSetting.SafeInt(ConfigurationManager.AppSettings["MainBackupPortV"]);
                    this.radPublicMain.Checked = true;
                }
                else
                {
                    this.szIPAddress = clsGlobalSetting.SafeString(ConfigurationManager.AppSettings["MainPublic"]);
                    this.iPort = clsGlobalSetting.SafeInt(ConfigurationManager.AppSettings["MainPublicPort"]);
                    this.szIPAddressBackup = clsGlobalSetting.SafeString(ConfigurationManager.AppSettings["MainBackup"]);
                    this.iPortBackup = clsGlobalSetting.SafeInt(ConfigurationManager.AppSettings["MainBackupPort"]);
                    this.radPublicMain.Checked = true;
                }
            }
            // UseProxy goes through SafeInt and then SafeString, and only the resulting text "0"
            // or "1" changes the controls. Any other result leaves chkProxy unchecked and
            // btnProxySetup enabled, as the designer built them.
            string szUseProxy = clsGlobalSetting.SafeString(clsGlobalSetting.SafeInt(ConfigurationManager.AppSettings["UseProxy"]));
            if (szUseProxy != "0")
            {
                if (szUseProxy == "1")
                {
                    this.btnProxySetup.Enabled = true;
                    // Setting Checked raises chkProxy_CheckedChanged, which writes UseProxy
                    // back as "1" and saves the file while the form is still being built.
                    this.chkProxy.Checked = true;
                }
            }
            else
            {
                // The checkbox is already unchecked here, so no event fires and only the
                // button needs disabling.
                this.btnProxySetup.Enabled = false;
            }
        }

        /// <summary>
        /// Opens frmIPConfig for whichever connection is checked. It is prefilled with the address
        /// and port read from the same keys the constructor uses, and gets the connection's 1 to 4
        /// code through m_iSelected. Because the radio buttons are exclusive, at most one block
        /// runs, and with none checked nothing opens. ShowDialog blocks until the editor closes,
        /// and its result is not read here.
        /// </summary>
        private void btnSetup_Click(object sender, EventArgs e)
        {
            if (this.radPublicMain.Checked)
            {
                frmIPConfig publicMainConfig = new frmIPConfig();
                if (clsGlobalSetting.bVirtual)
                {
                    publicMainConfig.txtBoxIPAddress.Text = clsGlobalSetting.SafeString(ConfigurationManager.AppSettings["MainPublicV"]);
                    publicMainConfig.txtBoxPort.Text = clsGlobalSetting.SafeString(ConfigurationManager.AppSettings["MainPublicPortV"]);
                }
                else
                {
                    publicMainConfig.txtBoxIPAddress.Text = clsGlobalSetting.SafeString(ConfigurationManager.AppSettings["MainPublic"]);
                    publicMainConfig.txtBoxPort.Text = clsGlobalSetting.SafeString(ConfigurationManager.AppSettings["MainPublicPort"]);
                }
                publicMainConfig.m_iSelected = 1;
                publicMainConfig.ShowDialog();
                publicMainConfig.Dispose();
            }
            if (this.radPrivateMain.Checked)
            {
                frmIPConfig privateMainConfig = new frmIPConfig();
                if (clsGlobalSetting.bVirtual)
                {
                    privateMainConfig.txtBoxIPAddress.Text = clsGlobalSetting.SafeString(ConfigurationManager.AppSettings["MainPrivateV"]);
                    privateMainConfig.txtBoxPort.Text = clsGlobalSetting.SafeString(ConfigurationManager.AppSettings["MainPrivatePortV"]);
                }
                else
                {
                    privateMainConfig.txtBoxIPAddress.Text = clsGlobalSetting.SafeString(ConfigurationManager.AppSettings["MainPrivate"]);
                    privateMainConfig.txtBoxPort.Text = clsGlobalSetting.SafeString(ConfigurationManager.AppSettings["MainPrivatePort"]);
                }
                privateMainConfig.m_iSelected = 2;
                privateMainConfig.ShowDialog();
                privateMainConfig.Dispose();
            }
            if (this.radPublicBackup.Checked)
            {
                frmIPConfig publicBackupConfig = new frmIPConfig();
                if (clsGlobalSetting.bVirtual)
                {
                    publicBackupConfig.txtBoxIPAddress.Text = clsGlobalSetting.SafeString(ConfigurationManager.AppSettings["MainBackupV"]);
                    publicBackupConfig.txtBoxPort.Text = clsGlobalSetting.SafeString(ConfigurationManager.AppSettings["MainBackupPortV"]);
                }
                else
                {
                    publicBackupConfig.txtBoxIPAddress.Text = clsGlobalSetting.SafeString(ConfigurationManager.AppSettings["MainBackup"]);
                    publicBackupConfig.txtBoxPort.Text = clsGlobalSetting.SafeString(ConfigurationManager.AppSettings["MainBackupPort"]);
                }
                publicBackupConfig.m_iSelected = 3;
                publicBackupConfig.ShowDialog();
                publicBackupConfig.Dispose();
            }
            if (this.radPrivateBackup.Checked)
            {
                frmIPConfig privateBackupConfig = new frmIPConfig();
                if (clsGlobalSetting.bVirtual)
                {
                    privateBackupConfig.txtBoxIPAddress.Text = clsGlobalSetting.SafeString(ConfigurationManager.AppSettings["PrivateBackupV"]);
                    privateBackupConfig.txtBoxPort.Text = clsGlobalSetting.SafeString(ConfigurationManager.AppSettings["PrivateBackupPortV"]);
                }
                else
                {
                    privateBackupConfig.txtBoxIPAddress.Text = clsGlobalSetting.SafeString(ConfigurationManager.AppSettings["PrivateBackup"]);
                    privateBackupConfig.txtBoxPort.Text = clsGlobalSetting.SafeString(ConfigurationManager.AppSettings["PrivateBackupPort"]);
                }
                privateBackupConfig.m_iSelected = 4;
                privateBackupConfig.ShowDialog();
                privateBackupConfig.Dispose();
            }
        }

        /// <summary>
        /// Stores the checked connection's code as SelectedConnection in the executable's config
        /// file. The key must already exist there, because the collection's indexer returns null
        /// for a missing key rather than adding it. With no radio button checked, the old value
        /// stays, but the file is still saved and the form still returns Retry.
        /// </summary>
        private void btnSet_Click(object sender, EventArgs e)
        {
            Configuration configuration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            KeyValueConfigurationCollection settings = configuration.AppSettings.Settings;
            if (this.radPublicMain.Checked)
            {
                settings["SelectedConnection"].Value = "1";
            }
            if (this.radPrivateMain.Checked)
            {
                settings["SelectedConnection"].Value = "2";
            }
            if (this.radPublicBackup.Checked)
            {
                settings["SelectedConnection"].Value = "3";
            }
            if (this.radPrivateBackup.Checked)
            {
                settings["SelectedConnection"].Value = "4";
            }
            // Modified writes only the changed entries. RefreshSection drops the cached
            // appSettings so that later ConfigurationManager.AppSettings reads, such as those in a
            // new frmSettings constructor, see the new value.
            configuration.Save(ConfigurationSaveMode.Modified);
            ConfigurationManager.RefreshSection(configuration.AppSettings.SectionInformation.Name);
            // Retry is the value the caller receives from ShowDialog. Setting DialogResult on a
            // modal form already ends it, and Close covers the case where the form was not shown
            // modally.
            this.DialogResult = DialogResult.Retry;
            this.Close();
        }

        /// <summary>
        /// Asks before closing. Yes returns Retry like the Set button but saves no selection. No
        /// closes the form, and under ShowDialog Windows Forms then reports Cancel.
        /// </summary>
        private void btnClose_Click(object sender, EventArgs e)
        {
            DialogResult dialogResult = MessageBox.Show("Do you want to restart connection ?", "CONFIRMATION", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);
            if (dialogResult == DialogResult.Yes)
            {
                this.DialogResult = DialogResult.Retry;
            }
            this.Close();
        }

        /// <summary>
        /// Opens the proxy editor modally. The button is disabled whenever UseProxy is read or
        /// saved as 0, so this normally runs only while proxy use is on.
        /// </summary>
        private void btnProxySetup_Click(object sender, EventArgs e)
        {
            frmProxySetting frmProxy = new frmProxySetting();
            frmProxy.ShowDialog();
            frmProxy.Dispose();
        }

        /// <summary>
        /// Saves UseProxy on every change, independently of the Set button, and keeps btnProxySetup
        /// enabled exactly while the box is checked. Like btnSet_Click, it needs the UseProxy key
        /// to exist already in the file. It refreshes the section so later AppSettings reads see
        /// the change.
        /// </summary>
        private void chkProxy_CheckedChanged(object sender, EventArgs e)
        {
            Configuration configuration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            KeyValueConfigurationCollection settings = configuration.AppSettings.Settings;
            if (this.chkProxy.Checked)
            {
                this.btnProxySetup.Enabled = true;
                settings["UseProxy"].Value = "1";
            }
            else
            {
                this.btnProxySetup.Enabled = false;
                settings["UseProxy"].Value = "0";
            }
            configuration.Save(ConfigurationSaveMode.Modified);
            ConfigurationManager.RefreshSection(configuration.AppSettings.SectionInformation.Name);
        }
    }
}
