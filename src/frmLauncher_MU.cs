namespace OLTLauncher
{
    using System;
    using System.ComponentModel;
    using System.Configuration;
    using System.Data;
    using System.Diagnostics;
    using System.Drawing;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Threading;
    using System.Windows.Forms;

    public class frmLauncher_MU : Form
    {
        public Thread _UpdateThread;
        public int _iMax;
        public int _iMin;
        public int _iVal;
        public int _iLen;
        public bool bOkayStart = false;
        public bool bAppStarted = false;
        private int iPort;
        private int iPortBackup;
        public bool bLauncherUpdate = false;
        public bool bCommDLLUpdate = false;
        public bool bConfigUpdate = false;
        public bool bThereIsUpdate = false;
        private IContainer components;
        private TextBox txtUserID;
        private TextBox txtPsw;
        private ProgressBar progressBar1;
        private Label label1;
        public string _szText;
        private string szIPAddress;
        private string szIPAddressBackup;

  

        public frmLauncher_MU()
        {
            _szText = "Initializing, application not ready...";
            this.szIPAddress = "";
            this.szIPAddressBackup = "";
            this.InitializeComponent();
            this.label1.Text = this._szText;
            this.txtPsw.Enabled = false;
            this.txtUserID.Enabled = false;

            clsGlobalSetting.SetSzIpAddress(ConfigurationManager.AppSettings["SelectedConnection"],
                ref this.szIPAddress,        ref this.iPort,
                ref this.szIPAddressBackup, ref this.iPortBackup);

            clsGlobalSetting.OpenSocket(this.szIPAddress, this.iPort, this.szIPAddressBackup, this.iPortBackup);
            // the update thread's BeginInvoke calls need the window handle
            this.CreateHandle();
            this._UpdateThread = new Thread(new ThreadStart(this.StartingUpdate));
            this._UpdateThread.Start();
        }

        public void ChangeLabelTextMethod()
        {
            this.label1.Text = this._szText;
        }

        public void UpdateLabelText(string szTextParam)
        {
            this._szText = szTextParam;
            this.label1.BeginInvoke(new DelegateChangeLabelText(this.ChangeLabelTextMethod));
        }

        public void InitProgressBarMethod()
        {
            this.progressBar1.Maximum = this._iMax;
            this.progressBar1.Minimum = this._iMin;
            this.progressBar1.Value = this._iVal;
            this.progressBar1.Step = 1;
        }

        public void SetValueProgressBarMethod()
        {
            if ((this.progressBar1.Value + this._iLen) <= this._iMax)
            {
                if ((this.progressBar1.Value + this._iLen) >= this._iMin)
                {
                    this.progressBar1.Value += this._iLen;
                }
                else
                {
                    this.progressBar1.Value = this._iMin;
                }
            }
            else
            {
                this.progressBar1.Value = this._iMax;
            }
        }

        public void InitProgressBar(int iMin, int iMax, int iVal)
        {
            this._iMin = iMin;
            this._iMax = iMax;
            this._iVal = iVal;
            this.progressBar1.BeginInvoke(new DelegateChangeProgressBar(this.InitProgressBarMethod));
        }

        public void SetValueProgressBar(int iLen)
        {
            this._iLen = iLen;
            this.progressBar1.Invoke(new DelegateChangeProgressBar(this.SetValueProgressBarMethod));
        }

        public void StartingUpdate()
        {
            ASCIIEncoding encoding = new ASCIIEncoding();
            byte[] byts = null;
            byte _id = 0;
            Thread.Sleep(25);
            this.UpdateLabelText("Login Success, checking for new update now ... ");
            string currentDirectory = Directory.GetCurrentDirectory();
            if (currentDirectory.Length > 0x40)
            {
                this.UpdateLabelText("Application current directory is too long ...");
            }
            else
            {
                byte[] packet = clsMessageComposer.msgPatchFile(currentDirectory, "", "patch.dat");
                clsServiceDll.SendPacketToServer(packet, (uint)packet.Length);
                while (_id != 0xfb)
                {
                    _id = clsMessageComposer.WaitForExpectedIncomingData(0xfb, ref byts);
                    if (_id == 0xfd)
                    {
                        this.UpdateLabelText("Disconnected From LB");
                        return;
                    }
                    if (_id == 250)
                    {
                        this.UpdateLabelText("Request Time Out...");
                        return;
                    }
                    if (_id == 0xf9)
                    {
                        BitConverter.ToUInt32(byts, 6);
                    }
                }
                string path = currentDirectory + @"\Patch";
                string str3 = currentDirectory + @"\Data";
                string str4 = currentDirectory + @"\Bin";
                string str5 = currentDirectory + @"\Workspace";
                try
                {
                    if (!Directory.Exists(path))
                    {
                        Thread.Sleep(25);
                        this.UpdateLabelText("Patch Directory Not Exist, creating patch directory now");
                        Directory.CreateDirectory(path);
                    }
                    if (!Directory.Exists(str3))
                    {
                        Thread.Sleep(25);
                        this.UpdateLabelText("Patch Data Directory Not Exist, creating data directory now");
                        Directory.CreateDirectory(str3);
                    }
                    if (!Directory.Exists(str4))
                    {
                        Thread.Sleep(25);
                        this.UpdateLabelText("Patch Bin Directory Not Exist, creating bin directory now");
                        Directory.CreateDirectory(str4);
                    }
                    if (!Directory.Exists(str5))
                    {
                        Thread.Sleep(25);
                        this.UpdateLabelText("Patch Workspace Directory Not Exist, patch workspace directory now");
                        Directory.CreateDirectory(str5);
                    }
                }
                catch (Exception exception3)
                {
                    this.UpdateLabelText(exception3.Message);
                    return;
                }
                this.InitProgressBar(0, this.CalculateTotalSize(), 0);
                string str19;
                IntPtr moduleHandle;
                ProcessStartInfo startInfo;
                ProcessStartInfo info2;
                StreamReader reader = null;
                try
                {
                    string[] strArray;
                    string str9;
                    uint num;
                    string fileName;
                    string str12;
                    StreamWriter writer;
                    string[] strArray4;
                    string[] strArray5;
                    int num3;
                    int num4;
                    int num5;
                    string path2;
                    string[] strArray6;
                    string[] strArray7;
                    if (File.Exists(path + @"\patch.dat"))
                    {
                        char[] separator = new char[] { '|' };
                        string[] strArray2 = null;
                        string[] strArray3 = null;
                        string[] array = File.ReadAllLines(currentDirectory + @"\patch.dat");
                        string[] strArray9 = File.ReadAllLines(path + @"\patch.dat");
                        int index = 0;
                        bool flag4 = false;
                        bool flag5 = true;
                        bool flag6 = false;
                        for (int i = 0; i < array.Length; i++)
                        {
                            Thread.Sleep(25);
                            string str8 = array[i];
                            strArray2 = str8.Split(separator);
                            if (strArray2.Length > 0)
                            {
                                this.UpdateLabelText(strArray2[0]);
                            }
                            else
                            {
                                this.UpdateLabelText(str8);
                            }
                            if (!flag6)
                            {
                                str9 = strArray9[index];
                                char[] chArray2 = new char[] { '=' };
                                strArray2 = str8.Split(chArray2);
                                char[] chArray3 = new char[] { '=' };
                                strArray3 = str9.Split(chArray3);
                                if ((strArray2.Length > 1) && (strArray3.Length > 1))
                                {
                                    if (strArray2[1] != strArray3[1])
                                    {
                                        Thread.Sleep(25);
                                        this.UpdateLabelText("New update available, checking file to update");
                                        flag6 = true;
                                        this.bThereIsUpdate = true;
                                        continue;
                                    }
                                    this.InitProgressBar(0, 100, 100);
                                    break;
                                }
                            }
                            for (num3 = 1; num3 < strArray9.Length; num3++)
                            {
                                str9 = strArray9[num3];
                                strArray3 = str9.Split(separator);
                                strArray2 = str8.Split(separator);
                                if (strArray2[0] == strArray3[0])
                                {
                                    flag5 = false;
                                    index = num3;
                                    if (strArray2[3] != strArray3[3])
                                    {
                                        flag4 = true;
                                        break;
                                    }
                                    flag4 = false;
                                    break;
                                }
                            }
                            if (flag5)
                            {
                                flag4 = true;
                            }
                            if (flag4)
                            {
                                flag4 = false;
                                if (!IsInsideFolder(path, strArray2[0]) || !IsInsideFolder(currentDirectory, strArray2[0]))
                                {
                                    flag5 = true;
                                    continue;
                                }
                                Thread.Sleep(25);
                                this.UpdateLabelText("Requesting update " + strArray2[0] + " to Server");
                                packet = clsMessageComposer.msgPatchFile(currentDirectory, strArray2[2], strArray2[0]);
                                clsServiceDll.SendPacketToServer(packet, (uint)packet.Length);
                                _id = 0;
                                while (_id != 0xfb)
                                {
                                    _id = clsMessageComposer.WaitForExpectedIncomingData(0xfb, ref byts);
                                    if (_id == 0xfd)
                                    {
                                        this.UpdateLabelText("Disconnected From LB");
                                        return;
                                    }
                                    if (_id == 250)
                                    {
                                        this.UpdateLabelText("Request Time Out...");
                                        return;
                                    }
                                    if (_id == 0xf9)
                                    {
                                        num = BitConverter.ToUInt32(byts, 6);
                                        this.SetValueProgressBar((int)num);
                                    }
                                }
                                File.Delete(path + @"\" + strArray2[0]);
                                if (!File.Exists(path + @"\" + strArray2[0]))
                                {
                                    Thread.Sleep(25);
                                    this.UpdateLabelText("copying file to local patch folder now...");
                                    File.Copy(currentDirectory + @"\" + strArray2[0], path + @"\" + strArray2[0]);
                                    File.Delete(currentDirectory + @"\" + strArray2[0]);
                                    if (strArray2[1] == "Template")
                                    {
                                        clsGlobalSetting.bTemplate = true;
                                    }
                                    if (strArray2[0].IndexOf(".gz") != -1)
                                    {
                                        Thread.Sleep(25);
                                        this.UpdateLabelText("extracting file " + strArray2[0]);
                                        fileName = path + @"\" + strArray2[0];
                                        clsMessageComposer.DecompressedGZFile(fileName, fileName.Remove(fileName.Length - 3, 3));
                                        File.Delete(path + @"\" + strArray2[0]);
                                    }
                                    if (flag5)
                                    {
                                        strArray9 = File.ReadAllLines(path + @"\patch.dat");
                                        strArray4 = new string[strArray9.Length + 1];
                                        for (num4 = 0; num4 < strArray9.Length; num4++)
                                        {
                                            strArray4[num4] = strArray9[num4];
                                        }
                                        strArray4[strArray9.Length] = str8;
                                        File.WriteAllLines(path + @"\patch.dat", strArray4);
                                    }
                                    else
                                    {
                                        strArray5 = new string[strArray9.Length];
                                        for (num5 = 0; num5 < strArray9.Length; num5++)
                                        {
                                            strArray5[num5] = strArray9[num5];
                                        }
                                        strArray5[index] = str8;
                                        File.WriteAllLines(path + @"\patch.dat", strArray5);
                                    }
                                    Thread.Sleep(25);
                                    path2 = strArray2[0].Replace(".gz", "");
                                    if (path2 == "OLTPatcher.exe")
                                    {
                                        this.UpdateLabelText("copying file " + path2);
                                        File.Delete(path2);
                                        if (!File.Exists(path2))
                                        {
                                            File.Copy(path + @"\" + strArray2[0].Replace(".gz", ""), path2);
                                            File.Delete(path + @"\" + strArray2[0].Replace(".gz", ""));
                                        }
                                    }
                                    else
                                    {
                                        StreamWriter writer3 = new StreamWriter(currentDirectory + @"\patcher.txt", true);
                                        writer3.BaseStream.Seek(0L, SeekOrigin.End);
                                        writer3.WriteLine(str8);
                                        writer3.Close();
                                    }
                                    if (path2 == "OLTLauncher.exe")
                                    {
                                        this.bLauncherUpdate = true;
                                    }
                                    if (path2 == "CommDLL.dll")
                                    {
                                        this.bCommDLLUpdate = true;
                                    }
                                    if (path2 == "OLTLauncher.exe.config")
                                    {
                                        this.bConfigUpdate = true;
                                    }
                                }
                            }
                            flag5 = true;
                        }
                        File.Delete(path + @"\patch.dat");
                        File.Copy(currentDirectory + @"\patch.dat", path + @"\patch.dat");
                    }
                    else
                    {
                        if (File.Exists("patcher.txt"))
                        {
                            File.Delete("patcher.txt");
                        }
                        reader = new StreamReader(currentDirectory + @"\patch.dat", false);
                        strArray = File.ReadAllLines(currentDirectory + @"\patch.dat");
                        string[] strArray10 = new string[strArray.Length];
                        int num2 = 0;
                        char[] chArray = new char[] { '|' };
                        strArray6 = null;
                        while (reader.Peek() > 0)
                        {
                            Thread.Sleep(25);
                            str9 = reader.ReadLine();
                            string[] strArray12 = str9.Split(chArray);
                            if (strArray12.Length > 0)
                            {
                                this.UpdateLabelText(strArray12[0]);
                            }
                            else
                            {
                                this.UpdateLabelText(str9);
                            }
                            char[] chArray4 = new char[] { '=' };
                            strArray7 = str9.Split(chArray4);
                            if (strArray7.Length > 1)
                            {
                                strArray10[num2++] = strArray7[0] + '=' + "0";
                                File.WriteAllLines(path + @"\patch.dat", strArray10);
                                continue;
                            }
                            char[] chArray5 = new char[] { '|' };
                            strArray6 = str9.Split(chArray5);
                            if ((strArray6.Length > 0) && IsInsideFolder(path, strArray6[0]) && IsInsideFolder(currentDirectory, strArray6[0]))
                            {
                                Thread.Sleep(25);
                                this.UpdateLabelText("Requesting update " + strArray6[0] + " to Server");
                                packet = clsMessageComposer.msgPatchFile(currentDirectory, strArray6[2], strArray6[0]);
                                clsServiceDll.SendPacketToServer(packet, (uint)packet.Length);
                                _id = 0;
                                while (_id != 0xfb)
                                {
                                    _id = clsMessageComposer.WaitForExpectedIncomingData(0xfb, ref byts);
                                    if (_id == 0xfd)
                                    {
                                        this.UpdateLabelText("Disconnected From LB");
                                        return;
                                    }
                                    if (_id == 250)
                                    {
                                        this.UpdateLabelText("Request Time Out...");
                                        return;
                                    }
                                    if (_id == 0xf9)
                                    {
                                        num = BitConverter.ToUInt32(byts, 6);
                                        this.SetValueProgressBar((int)num);
                                    }
                                }
                                File.Delete(path + @"\" + strArray6[0]);
                                if (!File.Exists(path + @"\" + strArray6[0]))
                                {
                                    Thread.Sleep(25);
                                    this.UpdateLabelText("copying file to local patch folder now...");
                                    File.Copy(currentDirectory + @"\" + strArray6[0], path + @"\" + strArray6[0]);
                                    File.Delete(currentDirectory + @"\" + strArray6[0]);
                                    if (strArray6[1] == "Template")
                                    {
                                        clsGlobalSetting.bTemplate = true;
                                    }
                                    if (strArray6[0].IndexOf(".gz") != -1)
                                    {
                                        Thread.Sleep(25);
                                        this.UpdateLabelText("extracting file " + strArray6[0]);
                                        fileName = path + @"\" + strArray6[0];
                                        clsMessageComposer.DecompressedGZFile(fileName, fileName.Remove(fileName.Length - 3, 3));
                                        File.Delete(path + @"\" + strArray6[0]);
                                    }
                                    strArray10[num2++] = str9;
                                    File.WriteAllLines(path + @"\patch.dat", strArray10);
                                    Thread.Sleep(25);
                                    str12 = strArray6[0].Replace(".gz", "");
                                    if (str12 == "OLTPatcher.exe")
                                    {
                                        this.UpdateLabelText("copying file " + str12);
                                        File.Delete(str12);
                                        if (!File.Exists(str12))
                                        {
                                            File.Copy(path + @"\" + strArray6[0].Replace(".gz", ""), str12);
                                            File.Delete(path + @"\" + strArray6[0].Replace(".gz", ""));
                                        }
                                    }
                                    else
                                    {
                                        writer = new StreamWriter(currentDirectory + @"\patcher.txt", true);
                                        writer.BaseStream.Seek(0L, SeekOrigin.End);
                                        writer.WriteLine(str9);
                                        writer.Close();
                                    }
                                }
                            }
                        }
                        reader.Close();
                        Thread.Sleep(25);
                        this.bLauncherUpdate = true;
                        this.bCommDLLUpdate = true;
                        this.bConfigUpdate = true;
                        this.bThereIsUpdate = true;
                    }
                }
                catch (Exception exception)
                {
                    string message = exception.Message;
                    if (reader != null)
                    {
                        reader.Close();
                    }
                    this.UpdateLabelText(message);
                    return;
                }
                if ((this.bLauncherUpdate || this.bCommDLLUpdate) || this.bConfigUpdate)
                {
                    Thread.Sleep(25);
                    this.UpdateLabelText("Updating files while Launcher will be restarted...");
                    try
                    {
                        clsServiceDll.StopServices();
                        Thread.Sleep(750);
                        moduleHandle = clsServiceDll.GetModuleHandle(@"Bin\CommDLL.dll");
                        clsServiceDll.FreeLibrary(moduleHandle);
                        Thread.Sleep(750);
                    }
                    catch (Exception exception2)
                    {
                        str19 = exception2.Message;
                        MessageBox.Show(str19);
                    }
                    base.Invoke(new MethodInvoker(base.Close));
                }
                else if (this.bThereIsUpdate)
                {
                    Thread.Sleep(25);
                    this.UpdateLabelText("Please wait while the system, writing updated files...");
                    startInfo = new ProcessStartInfo();
                    startInfo.FileName = "OLTPatcher.exe";
                    startInfo.WorkingDirectory = Environment.CurrentDirectory;
                    startInfo.Arguments = "NonLauncher";
                    Thread.Sleep(25);
                    Process.Start(startInfo);
                }
                else if (File.Exists("patcher.txt"))
                {
                    Thread.Sleep(25);
                    this.UpdateLabelText("Please wait while the system, writing updated files...");
                    info2 = new ProcessStartInfo();
                    info2.FileName = "OLTPatcher.exe";
                    info2.WorkingDirectory = Environment.CurrentDirectory;
                    info2.Arguments = "NonLauncher";
                    Thread.Sleep(25);
                    Process.Start(info2);
                }
                Thread.Sleep(150);
                this.bOkayStart = true;
                base.BeginInvoke(new DelegateChangeEnabledControl(this.ChangeEnabledControlMethod));
                this.UpdateLabelText("Application is updated, you may start the application now ...");
            }
        }

        private static bool IsInsideFolder(string baseFolder, string name)
        {
            string fullBase = Path.GetFullPath(baseFolder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(Path.Combine(baseFolder, name));
            return fullPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase);
        }

        public void ChangeEnabledControlMethod()
        {
            this.txtPsw.Enabled = true;
            this.txtUserID.Enabled = true;
            this.txtUserID.Focus();
        }

        private void SubmitToServer()
        {
            ASCIIEncoding encoding = new ASCIIEncoding();
            byte[] byts = null;
            byte[] buffer2 = null;
            byte _id;
            byte num = Convert.ToByte(ConfigurationManager.AppSettings["SelectedConnection"]);
            string strVersion = "MUmu";
            if ((this.txtUserID.Text.Length < 1) || (this.txtPsw.Text.Length < 1))
            {
                MessageBox.Show("User ID or Password can not be empty, please type your user id and password correctly");
            }
            else
            {
                buffer2 = clsMessageComposer.msgLoginToLB(this.txtUserID.Text.Trim().Replace("'","\\'"), this.txtPsw.Text, strVersion, num);
                clsServiceDll.SendPacketToServer(buffer2, (uint)buffer2.Length);
                _id = clsMessageComposer.WaitForExpectedIncomingData(1, ref byts);
                if (_id == 0xfd)
                {
                    MessageBox.Show("Disconnected From LB");
                    base.Close();
                }
                else if (_id == 250)
                {
                    MessageBox.Show("Request Time Out...");
                    base.Close();
                }
                else
                {
                    char ch = (char)byts[6];
                    if (ch == '0')
                    {
                        MessageBox.Show("Failed Login");
                    }
                    else
                    {
                        ch = (char)byts[7];
                        if (ch == 'A')
                        {
                            MessageBox.Show("Failed Server (no server ready) ");
                        }
                        else if (ch == 'B')
                        {
                            MessageBox.Show("Wrong Password or User ID");
                        }
                        else if (ch == 'C')
                        {
                            MessageBox.Show("Already Connected");
                        }
                        else if (ch == 'D')
                        {
                            MessageBox.Show("Not Allow to Connect");
                        }
                        else if (ch == 'E')
                        {
                            MessageBox.Show("Please Try again");
                        }
                        else if (ch == 'F')
                        {
                            MessageBox.Show("Invalid client version");
                        }
                        else if (ch == 'G')
                        {
                            MessageBox.Show("Server in Maintenance");
                        }
                        else if (ch == 'H')
                        {
                            MessageBox.Show("Unregistered ip Address");
                        }
                        else if (ch == 'I')
                        {
                            MessageBox.Show("User ID is Locked");
                        }
                        if (ch == '\0')
                        {
                            string str = encoding.GetString(byts, 0x13, 0x10);
                            str = str.Replace("\0", "");
                            byte[] dst = new byte[4];
                            Buffer.BlockCopy(byts, 0x23, dst, 0, dst.Length);
                            Array.Reverse(dst);
                            int num2 = BitConverter.ToInt32(dst, 0);
                            try
                            {
                                string str3;
                                FileInfo info = new FileInfo("Session.txt");
                                StreamWriter writer = info.CreateText();
                                if (clsGlobalSetting.bTemplate)
                                {
                                    str3 = "1";
                                }
                                else
                                {
                                    str3 = "0";
                                }
                                string[] textArray1 = new string[12];
                                textArray1[0] = "IPCONFIG|";
                                textArray1[1] = str;
                                textArray1[2] = "|";
                                textArray1[3] = num2.ToString();
                                textArray1[4] = "|1.01|";
                                textArray1[5] = ConfigurationManager.AppSettings["SelectedConnection"];
                                textArray1[6] = "|";
                                textArray1[7] = this.txtUserID.Text.Trim().Replace("'", "\\'");
                                textArray1[8] = "|";
                                textArray1[9] = this.txtPsw.Text;
                                textArray1[10] = "|";
                                textArray1[11] = str3;
                                string str2 = string.Concat(textArray1);
                                writer.WriteLine(str2);
                                writer.Close();
                            }
                            catch (Exception exception)
                            {
                                string message = exception.Message;
                                MessageBox.Show(message);
                            }
                            try
                            {
                                clsServiceDll.StopServices();
                                Thread.Sleep(750);
                                IntPtr moduleHandle = clsServiceDll.GetModuleHandle(@"Bin\CommDLL.dll");
                                clsServiceDll.FreeLibrary(moduleHandle);
                                Thread.Sleep(750);
                            }
                            catch (Exception exception2)
                            {
                                string str5 = exception2.Message;
                                MessageBox.Show(str5);
                            }
                            this.bAppStarted = true;
                            base.Close();
                        }
                    }
                }
            }
        }

        private void frmLauncher_MU_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (this._UpdateThread != null)
            {
                this._UpdateThread.Abort();
                if ((this.bLauncherUpdate || this.bCommDLLUpdate) || this.bConfigUpdate)
                {
                    ProcessStartInfo startInfo = new ProcessStartInfo();
                    startInfo.FileName = "OLTPatcher.exe";
                    startInfo.WorkingDirectory = Environment.CurrentDirectory;
                    startInfo.Arguments = "RunLauncher";
                    Process.Start(startInfo);
                }
                if (this.bAppStarted)
                {
                    string fullPath = @"Bin\\Main.exe";
                    System.Diagnostics.Process process = new System.Diagnostics.Process();
                    process.StartInfo.FileName = fullPath;
                    process.Start();
                }
            }
        }

        private void frmLauncher_MU_MouseClick(object sender, MouseEventArgs e)
        {
            if (((e.X >= 0x180) && (e.X <= 460)) && ((e.Y >= 0xa5) && (e.Y <= 190)))
            {
                if (this.bOkayStart)
                {
                    this.SubmitToServer();
                }
                else
                {
                    MessageBox.Show("Application Not Ready !");
                }
            }
            if (((e.X >= 0x1d1) && (e.X <= 490)) && ((e.Y >= 0xa5) && (e.Y <= 190)))
            {
                frmSettings settings = new frmSettings();
                DialogResult result = settings.ShowDialog();
                settings.Dispose();
                if (result == DialogResult.Retry)
                {
                    if (this._UpdateThread != null)
                    {
                        this._UpdateThread.Abort();
                    }
                    this.bOkayStart = false;
                    clsServiceDll.StopServices();

                    clsGlobalSetting.SetSzIpAddress(ConfigurationManager.AppSettings["SelectedConnection"],
                ref this.szIPAddress,        ref this.iPort,
                ref this.szIPAddressBackup, ref this.iPortBackup);

                    Thread.Sleep(500);
                    this.UpdateLabelText("Restarting Server...");
                    clsServiceDll.StartServices();
                    clsGlobalSetting.OpenSocket(this.szIPAddress, this.iPort, this.szIPAddressBackup, this.iPortBackup);
                    this._UpdateThread = new Thread(new ThreadStart(this.StartingUpdate));
                    this._UpdateThread.Start();
                }
            }
            if (((e.X >= 500) && (e.X <= 0x20d)) && ((e.Y >= 0xa5) && (e.Y <= 190)))
            {
                DialogResult result2 = MessageBox.Show("Do you want to quit ?", "CONFIRMATION", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);
                if (result2 == DialogResult.Yes)
                {
                    base.Close();
                }
            }
        }

        private void txtPsw_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                if (this.bOkayStart)
                {
                    this.SubmitToServer();
                }
                else
                {
                    MessageBox.Show("Application Not Ready !");
                }
            }
        }

        private int CalculateTotalSize()
        {
            string currentDirectory = Directory.GetCurrentDirectory();
            string[] strArray;
            string[] strArray3 = File.ReadAllLines(currentDirectory + @"\patch.dat");
            int num = 0;
            if (File.Exists(currentDirectory + @"\Patch\patch.dat"))
            {
                string[] strArray4 = null;
                string[] strArray5 = File.ReadAllLines(currentDirectory + @"\Patch\patch.dat");
                int index = 0;
                bool flag = false;
                bool flag2 = false;
                for (int i = 0; i < strArray3.Length; i++)
                {
                    strArray = strArray3[i].Split('|');
                    if (!flag)
                    {
                        string str = strArray5[index];
                        char[] separator = new char[] { '=' };
                        strArray = strArray3[i].Split(separator);
                        char[] chArray2 = new char[] { '=' };
                        strArray4 = str.Split(chArray2);
                        if (strArray.Length > 1 && strArray4.Length > 1)
                        {
                            if (strArray[1] != strArray4[1])
                            {
                                flag = true;
                                continue;
                            }
                            return num;
                        }
                    }
                    for (int j = 1; j < strArray5.Length; j++)
                    {
                        string str2 = strArray5[j];
                        char[] chArray3 = new char[] { '|' };
                        strArray4 = str2.Split(chArray3);
                        char[] chArray4 = new char[] { '|' };
                        strArray = strArray3[i].Split(chArray4);

                        if (strArray4[0] == "")
                        {
                            flag2 = false;
                            break;
                        }
                        if (strArray[0] == strArray4[0])
                        {
                            if (strArray[3] != strArray4[3])
                            {
                                num += int.Parse(strArray[4]);
                            }
                            flag2 = true;
                            break;
                        }
                    }
                    if (flag2)
                    {
                        flag2 = false;
                    }
                    else
                    {
                        num += int.Parse(strArray[4]);
                    }
                }
            }
            else
            {
                for (int k = 1; k < strArray3.Length; k++)
                {
                    strArray = strArray3[k].Split('|');
                    num += int.Parse(strArray[4]);
                }
            }
            return num;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(frmLauncher_MU));
            this.txtUserID = new TextBox();
            this.txtPsw = new TextBox();
            this.progressBar1 = new ProgressBar();
            this.label1 = new Label();
            base.SuspendLayout();
            this.txtUserID.CharacterCasing = CharacterCasing.Upper;
            this.txtUserID.Font = new Font("Microsoft Sans Serif", 10.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.txtUserID.Location = new Point(0x180, 0x62);
            this.txtUserID.MaxLength = 0x14;
            this.txtUserID.Name = "txtUserID";
            this.txtUserID.Size = new Size(0xdb, 0x18);
            this.txtUserID.TabIndex = 0;
            this.txtPsw.Font = new Font("Microsoft Sans Serif", 10.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.txtPsw.Location = new Point(0x180, 0x85);
            this.txtPsw.MaxLength = 20;
            this.txtPsw.Name = "txtPsw";
            this.txtPsw.PasswordChar = '*';
            this.txtPsw.Size = new Size(0xdb, 0x18);
            this.txtPsw.TabIndex = 1;
            this.txtPsw.KeyDown += new KeyEventHandler(this.txtPsw_KeyDown);
            this.progressBar1.Location = new Point(0x102, 0xd9);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new Size(0x165, 5);
            this.progressBar1.TabIndex = 3;
            this.label1.AutoSize = true;
            this.label1.Font = new Font("Microsoft Sans Serif", 6.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.label1.Location = new Point(0x101, 0xcb);
            this.label1.Name = "label1";
            this.label1.Size = new Size(0x61, 0x0c);
            this.label1.TabIndex = 2;
            this.label1.Text = "Application Not Ready";
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.White;
            this.BackgroundImage = OLTLauncher.Properties.Resources.Belbebex_1;
            this.BackgroundImageLayout = ImageLayout.None;
            base.ClientSize = new Size(0x293, 0xf4);
            base.Controls.Add(this.progressBar1);
            base.Controls.Add(this.label1);
            base.Controls.Add(this.txtUserID);
            base.Controls.Add(this.txtPsw);
            this.DoubleBuffered = true;
            base.FormBorderStyle = FormBorderStyle.None;
            base.Icon = resources.GetObject("$this.Icon") as Icon;
            base.Name = "frmLauncher_MU";
            base.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Ixnevex Online Launcher";
            this.TransparencyKey = Color.FromArgb(200, 180, 180);
            base.MouseClick += new MouseEventHandler(this.frmLauncher_MU_MouseClick);
            base.FormClosing += new FormClosingEventHandler(this.frmLauncher_MU_FormClosing);
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        public delegate void DelegateChangeEnabledControl();

        public delegate void DelegateChangeLabelText();

        public delegate void DelegateChangeProgressBar();
    }
}
