/*
 * Edits the address and port of one server connection. The caller fills txtBoxIPAddress and
 * txtBoxPort and sets m_iSelected to the connection's code (1 Public Main, 2 Private Main,
 * 3 Public Backup, 4 Private Backup). Save writes both to that connection's appSettings keys, the
 * V keys when clsGlobalSetting.bVirtual is set, and closes; a port that is not a number is refused.
 * Cancel closes without saving.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace OLTLauncher
{
    public class frmIPConfig : Form
    {
        public TextBox txtBoxIPAddress;
        public TextBox txtBoxPort;
        /// <summary>
        /// This is the connection code that SaveSetting maps to its keys. Any value outside 1 to 4
        /// makes SaveSetting return false and save nothing.
        /// </summary>
        public int m_iSelected;
        private Label lblIPAddress;
        private Label lblPort;
        private Button btnSave;
        private Button btnCancel;

        public frmIPConfig()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The method is virtual so frmProxySetting can save to its own keys and still reuse
        /// btnSave_Click. It returns false when nothing was saved. The key pair follows
        /// clsGlobalSetting.bVirtual as it stands at save time, not when the form was made.
        /// </summary>
        public virtual bool SaveSetting()
        {
            string szKey = clsGlobalSetting.GetAddressKey(this.m_iSelected, false);
            if (szKey == null)
            {
                return false;
            }
            return clsGlobalSetting.SaveAddress(szKey, this.txtBoxIPAddress.Text,
                clsGlobalSetting.GetAddressKey(this.m_iSelected, true), this.txtBoxPort.Text);
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            // On refusal the dialog stays open with both boxes as typed, so the user can correct
            // the port and save again.
            if (!this.SaveSetting())
            {
                MessageBox.Show("Port must be a number");
                return;
            }
            // OK tells a ShowDialog caller that the save went through. Cancel gets
            // DialogResult.Cancel from btnCancel's DialogResult without any handler.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void InitializeComponent()
        {
            this.lblIPAddress = new Label();
            this.txtBoxIPAddress = new TextBox();
            this.lblPort = new Label();
            this.txtBoxPort = new TextBox();
            this.btnSave = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();

            this.lblIPAddress.AutoSize = true;
            this.lblIPAddress.Location = new Point(12, 15);
            this.lblIPAddress.Name = "lblIPAddress";
            this.lblIPAddress.Text = "IP Address";

            this.txtBoxIPAddress.Location = new Point(80, 12);
            this.txtBoxIPAddress.MaxLength = 64;
            this.txtBoxIPAddress.Name = "txtBoxIPAddress";
            this.txtBoxIPAddress.Size = new Size(150, 20);
            this.txtBoxIPAddress.TabIndex = 0;

            this.lblPort.AutoSize = true;
            this.lblPort.Location = new Point(12, 41);
            this.lblPort.Name = "lblPort";
            this.lblPort.Text = "Port";

            this.txtBoxPort.Location = new Point(80, 38);
            this.txtBoxPort.MaxLength = 5;
            this.txtBoxPort.Name = "txtBoxPort";
            this.txtBoxPort.Size = new Size(60, 20);
            this.txtBoxPort.TabIndex = 1;

            this.btnSave.Location = new Point(80, 70);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new Size(70, 23);
            this.btnSave.TabIndex = 2;
            this.btnSave.Text = "&Save";
            this.btnSave.Click += new EventHandler(this.btnSave_Click);

            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(160, 70);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(70, 23);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "&Cancel";

            this.AcceptButton = this.btnSave;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(244, 105);
            this.Controls.Add(this.lblIPAddress);
            this.Controls.Add(this.txtBoxIPAddress);
            this.Controls.Add(this.lblPort);
            this.Controls.Add(this.txtBoxPort);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmIPConfig";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "IP Configuration";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
