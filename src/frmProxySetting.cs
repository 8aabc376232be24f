/*
 * Edits the HTTP proxy that clsGlobalSetting.OpenSocket connects through while UseProxy is "1":
 * frmIPConfig's address editor, filled from the ProxyAddress and ProxyPort appSettings and saving
 * back to them in the same way. Cancel closes without saving.
 */
using System.Configuration;

namespace OLTLauncher
{
    public class frmProxySetting : frmIPConfig
    {
        public frmProxySetting()
        {
            this.Name = "frmProxySetting";
            this.Text = "Proxy Setting";
            this.txtBoxIPAddress.Text = clsGlobalSetting.SafeString(ConfigurationManager.AppSettings["ProxyAddress"]);
            this.txtBoxPort.Text = clsGlobalSetting.SafeString(ConfigurationManager.AppSettings["ProxyPort"]);
        }

        public override bool SaveSetting()
        {
            return clsGlobalSetting.SaveAddress("ProxyAddress", this.txtBoxIPAddress.Text, "ProxyPort", this.txtBoxPort.Text);
        }
    }
}
