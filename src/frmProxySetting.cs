/*
 * Edits the HTTP proxy that clsGlobalSetting.OpenSocket connects through while UseProxy is "1":
 * the address and port are read from the ProxyAddress and ProxyPort appSettings and saved back
 * the same way as frmIPConfig saves a server address. Cancel closes without saving.
 */
using System;
using System.Configuration;
using System.Drawing;
using System.Windows.Forms;

namespace OLTLauncher
{
    public class frmProxySetting : Form
    {
        public TextBox txtProxyAddress;
        public TextBox txtProxyPort;
        private Label lblProxyAddress;
        private Label lblProxyPort;
        private Button btnSave;
        private Button btnCancel;

        public frmProxySetting()
        {
            this.InitializeComponent();
            this.txtProxyAddress.Text = clsGlobalSetting.SafeString(ConfigurationManager.AppSettings["ProxyAddress"]);
            this.txtProxyPort.Text = clsGlobalSetting.SafeString(ConfigurationManager.AppSettings["ProxyPort"]);
        }

        public bool SaveSetting()
        {
            return clsGlobalSetting.SaveAddress("ProxyAddress", this.txtProxyAddress.Text, "ProxyPort", this.txtProxyPort.Text);
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            if (!this.SaveSetting())
            {
                MessageBox.Show("Port must be a number");
                return;
            }
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void InitializeComponent()
        {
            this.lblProxyAddress = new Label();
            this.txtProxyAddress = new TextBox();
            this.lblProxyPort = new Label();
            this.txtProxyPort = new TextBox();
            this.btnSave = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();

            this.lblProxyAddress.AutoSize = true;
            this.lblProxyAddress.Location = new Point(12, 15);
            this.lblProxyAddress.Name = "lblProxyAddress";
            this.lblProxyAddress.Text = "Proxy Address";

            this.txtProxyAddress.Location = new Point(95, 12);
            this.txtProxyAddress.MaxLength = 64;
            this.txtProxyAddress.Name = "txtProxyAddress";
            this.txtProxyAddress.Size = new Size(150, 20);
            this.txtProxyAddress.TabIndex = 0;

            this.lblProxyPort.AutoSize = true;
            this.lblProxyPort.Location = new Point(12, 41);
            this.lblProxyPort.Name = "lblProxyPort";
            this.lblProxyPort.Text = "Proxy Port";

            this.txtProxyPort.Location = new Point(95, 38);
            this.txtProxyPort.MaxLength = 5;
            this.txtProxyPort.Name = "txtProxyPort";
            this.txtProxyPort.Size = new Size(60, 20);
            this.txtProxyPort.TabIndex = 1;

            this.btnSave.Location = new Point(95, 70);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new Size(70, 23);
            this.btnSave.TabIndex = 2;
            this.btnSave.Text = "&Save";
            this.btnSave.Click += new EventHandler(this.btnSave_Click);

            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(175, 70);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(70, 23);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "&Cancel";
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);

            this.AcceptButton = this.btnSave;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(259, 105);
            this.Controls.Add(this.lblProxyAddress);
            this.Controls.Add(this.txtProxyAddress);
            this.Controls.Add(this.lblProxyPort);
            this.Controls.Add(this.txtProxyPort);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmProxySetting";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Proxy Setting";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
