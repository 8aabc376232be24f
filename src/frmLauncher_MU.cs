/*
 * Runs a launcher window that, on a background thread, compares the server's file list with a
 * local record of applied files, downloads and stages what changed, and only then lets the user
 * log in. When no record exists, every listed file is downloaded instead. The constructor resolves
 * the selected connection, opens the socket and starts StartingUpdate, which reports progress
 * through UpdateLabelText and the progress-bar helpers; these hand values to the UI thread through
 * shared fields. When the pass ends normally, it sets bOkayStart and enables the inputs.
 * SubmitToServer then logs in, writes Session.txt and closes the form, and FormClosing starts the
 * patcher, the main program, or both, according to flags set earlier.
 */
namespace OLTLauncher
{
    using System;
    using System.ComponentModel;
    using System.Configuration;
    using System.Diagnostics;
    using System.Drawing;
    using System.IO;
    using System.Text;
    using System.Threading;
    using System.Windows.Forms;

    public class frmLauncher_MU : Form
    {
        /// <summary>
        /// Worker running StartingUpdate; aborted and replaced when the settings dialog returns
        /// Retry, and aborted again when the form closes.
        /// </summary>
        public Thread _UpdateThread;
        /// <summary>
        /// _iMin, _iMax and _iVal are written by the worker and read on the UI thread by
        /// InitProgressBarMethod; _iMin and _iMax also bound every step taken in
        /// SetValueProgressBarMethod.
        /// </summary>
        public int _iMax;
        public int _iMin;
        public int _iVal;
        /// <summary>
        /// Byte count of the latest received chunk, handed from SetValueProgressBar to
        /// SetValueProgressBarMethod.
        /// </summary>
        public int _iLen;
        /// <summary>
        /// Set only at the end of an update pass that did not return early; a click on the login
        /// area or Enter in the password box is refused while it is false.
        /// </summary>
        public bool bOkayStart = false;
        /// <summary>
        /// Set after an accepted login so that FormClosing starts Bin\Main.exe.
        /// </summary>
        public bool bAppStarted = false;
        private int iPort;
        private int iPortBackup;
        /// <summary>
        /// These three flags mark downloads of the launcher executable, its config file or
        /// CommDLL.dll; any of them sends the update pass down the stop, unload and close path,
        /// after which FormClosing starts the patcher with RunLauncher.
        /// </summary>
        public bool bLauncherUpdate = false;
        public bool bCommDLLUpdate = false;
        public bool bConfigUpdate = false;
        /// <summary>
        /// True once the server's version line differs from the record, or after a first full
        /// download; without the three flags above it starts the patcher with NonLauncher.
        /// </summary>
        public bool bThereIsUpdate = false;
        private IContainer components;
        private TextBox txtUserID;
        private TextBox txtPsw;
        private ProgressBar progressBar1;
        private Label label1;
        /// <summary>
        /// Text read by ChangeLabelTextMethod when the queued UI call runs.
        /// </summary>
        public string _szText = "Initializing, application not ready...";
        /// <summary>
        /// Primary and backup endpoints filled by clsGlobalSetting.SetSzIpAddress for the
        /// SelectedConnection setting; they are refilled on a reconnect from the settings dialog.
        /// </summary>
        private string szIPAddress = "";
        private string szIPAddressBackup = "";

        public frmLauncher_MU()
        {
            this.InitializeComponent();
            this.label1.Text = this._szText;
            // Login inputs stay disabled until StartingUpdate reaches its end and queues
            // ChangeEnabledControlMethod.
            this.txtPsw.Enabled = false;
            this.txtUserID.Enabled = false;

            // Primary and backup address and port are resolved from the selected connection before
            // the socket is opened with them.
            clsGlobalSetting.SetSzIpAddress(ConfigurationManager.AppSettings["SelectedConnection"],
                ref this.szIPAddress, ref this.iPort,
                ref this.szIPAddressBackup, ref this.iPortBackup);

            clsGlobalSetting.OpenSocket(this.szIPAddress, this.iPort, this.szIPAddressBackup, this.iPortBackup);
            // the update thread's BeginInvoke calls need the window handle
            this.CreateHandle();
            // The update runs off the UI thread because it blocks on server replies and sleeps
            // between steps.
            this._UpdateThread = new Thread(new ThreadStart(this.StartingUpdate));
            this._UpdateThread.Start();
        }

        public void ChangeLabelTextMethod()
        {
            this.label1.Text = this._szText;
        }

        /// <summary>
        /// Stores the text and queues ChangeLabelTextMethod without waiting; the queued call reads
        /// _szText when it runs, so if several updates land first, the label shows only the latest.
        /// </summary>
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

        /// <summary>
        /// Adds _iLen but keeps the result within _iMin.._iMax, since ProgressBar.Value throws
        /// outside its range. With range 0..1000 and value 950, a chunk of 80 gives 1030, so the
        /// value becomes 1000; a sum below _iMin sets _iMin.
        /// </summary>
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

        /// <summary>
        /// Queued with BeginInvoke, so the worker continues while the UI thread applies the new
        /// range and start value.
        /// </summary>
        public void InitProgressBar(int iMin, int iMax, int iVal)
        {
            this._iMin = iMin;
            this._iMax = iMax;
            this._iVal = iVal;
            this.progressBar1.BeginInvoke(new DelegateChangeProgressBar(this.InitProgressBarMethod));
        }

        /// <summary>
        /// Uses Invoke, which blocks the worker until the step is applied, so _iLen is read before
        /// the next chunk overwrites it.
        /// </summary>
        public void SetValueProgressBar(int iLen)
        {
            this._iLen = iLen;
            this.progressBar1.Invoke(new DelegateChangeProgressBar(this.SetValueProgressBarMethod));
        }

        /// <summary>
        /// Update pass on the worker thread: request the server's patch.dat, make sure the Patch,
        /// Data, Bin and Workspace folders exist, and size the progress bar. It then either
        /// compares the list with Patch\patch.dat or, when that record is missing, downloads every
        /// entry, and finally chooses between restarting, starting the patcher or nothing. A
        /// disconnect, timeout or exception shows a message and returns with bOkayStart still
        /// false, so login stays blocked.
        /// </summary>
        public void StartingUpdate()
        {
            byte[] subPacketBuffer = null;
            byte bRet = 0;
            Thread.Sleep(25);
            this.UpdateLabelText("Login Success, checking for new update now ... ");
            string szLocalPath = Directory.GetCurrentDirectory();
            // A working folder longer than 64 characters ends the pass at once, leaving the inputs
            // disabled.
            if (szLocalPath.Length > 64)
            {
                this.UpdateLabelText("Application current directory is too long ...");
            }
            else
            {
                // Requests patch.dat with an empty second argument; after the wait below, the list
                // is read from the application folder's patch.dat.
                byte[] packetToSend = clsMessageComposer.msgPatchFile(szLocalPath, "", "patch.dat");
                clsServiceDll.SendPacketToServer(packetToSend, (uint)packetToSend.Length);
                // Loops until WaitForExpectedIncomingData returns INCOMING_DATA;
                // DISCONNECT_PREPARE or REQUEST_TIME_OUT shows a message and ends the pass.
                while (bRet != (int)MESSAGE.INCOMING_DATA)
                {
                    bRet = clsMessageComposer.WaitForExpectedIncomingData((int)MESSAGE.INCOMING_DATA, ref subPacketBuffer);
                    if (bRet == (int)MESSAGE.DISCONNECT_PREPARE)
                    {
                        this.UpdateLabelText("Disconnected From LB");
                        return;
                    }
                    if (bRet == (int)MESSAGE.REQUEST_TIME_OUT)
                    {
                        this.UpdateLabelText("Request Time Out...");
                        return;
                    }
                    if (bRet == (int)MESSAGE.DATA_INCOMING)
                    {
                        BitConverter.ToUInt32(subPacketBuffer, 6);
                    }
                }
                // Folders under the working directory; Patch holds the local record and the staged
                // files.
                string szLocalPatchDir = szLocalPath + @"\Patch";
                string szLocalDataDir = szLocalPath + @"\Data";
                string szLocalBinDir = szLocalPath + @"\Bin";
                string szLocalWorkspaceDir = szLocalPath + @"\Workspace";
                try
                {
                    if (!Directory.Exists(szLocalPatchDir))
                    {
                        Thread.Sleep(25);
                        this.UpdateLabelText("Patch Directory Not Exist, creating patch directory now");
                        Directory.CreateDirectory(szLocalPatchDir);
                    }
                    if (!Directory.Exists(szLocalDataDir))
                    {
                        Thread.Sleep(25);
                        this.UpdateLabelText("Patch Data Directory Not Exist, creating data directory now");
                        Directory.CreateDirectory(szLocalDataDir);
                    }
                    if (!Directory.Exists(szLocalBinDir))
                    {
                        Thread.Sleep(25);
                        this.UpdateLabelText("Patch Bin Directory Not Exist, creating bin directory now");
                        Directory.CreateDirectory(szLocalBinDir);
                    }
                    if (!Directory.Exists(szLocalWorkspaceDir))
                    {
                        Thread.Sleep(25);
                        this.UpdateLabelText("Patch Workspace Directory Not Exist, patch workspace directory now");
                        Directory.CreateDirectory(szLocalWorkspaceDir);
                    }
                }
                catch (Exception ex)
                {
                    this.UpdateLabelText(ex.Message);
                    return;
                }
                // The range is the byte total from CalculateTotalSize; each received chunk then
                // moves the bar by its own byte count.
                this.InitProgressBar(0, this.CalculateTotalSize(), 0);
                StreamReader reader = null;
                try
                {
                    // A local record exists, so lines are compared with it and only changed or
                    // unknown files are downloaded.
                    if (File.Exists(szLocalPatchDir + @"\patch.dat"))
                    {
                        string[] szCurrLine = null;
                        string[] szReadLine = null;
                        // Both lists share one layout, as the indexes below show: a key=value
                        // version line first, then one '|' separated entry per file. In each
                        // entry, field 0 is the name and field 1 the type; field 2 is sent with
                        // the request, field 3 is compared to decide on a download, and field 4 is
                        // the size.
                        string[] szLogFile = File.ReadAllLines(szLocalPath + @"\patch.dat");
                        string[] szPatcherFile = File.ReadAllLines(szLocalPatchDir + @"\patch.dat");
                        // Index into szPatcherFile: starts at the version line, then holds the
                        // matching record entry of the current file so that entry can be replaced
                        // in place.
                        int iLogLine = 0;
                        bool bNeedDownload = false;
                        bool bNeedCreateNewFile = true;
                        bool bVersionChanged = false;
                        for (int i = 0; i < szLogFile.Length; i++)
                        {
                            Thread.Sleep(25);
                            string szCurr = szLogFile[i];
                            szCurrLine = szCurr.Split('|');
                            if (szCurrLine.Length > 0)
                            {
                                this.UpdateLabelText(szCurrLine[0]);
                            }
                            else
                            {
                                this.UpdateLabelText(szCurr);
                            }
                            // Until a version difference is found, each server line is compared
                            // with szPatcherFile[iLogLine] after splitting on '='. Equal values
                            // mean nothing to update, so the bar is filled and the loop stops.
                            // Different values mark an update, and continue moves on to the first
                            // file entry.
                            if (!bVersionChanged)
                            {
                                string szPatch = szPatcherFile[iLogLine];
                                szCurrLine = szCurr.Split('=');
                                szReadLine = szPatch.Split('=');
                                if (szCurrLine.Length > 1 && szReadLine.Length > 1)
                                {
                                    if (szCurrLine[1] != szReadLine[1])
                                    {
                                        Thread.Sleep(25);
                                        this.UpdateLabelText("New update available, checking file to update");
                                        bVersionChanged = true;
                                        this.bThereIsUpdate = true;
                                        continue;
                                    }
                                    this.InitProgressBar(0, 100, 100);
                                    break;
                                }
                            }
                            // Searches the record from index 1, past its version line, for the
                            // same name. A match clears bNeedCreateNewFile and downloads only if
                            // field 3 differs; no match leaves the flag true, which forces a
                            // download below.
                            for (int a = 1; a < szPatcherFile.Length; a++)
                            {
                                string szLog = szPatcherFile[a];
                                szReadLine = szLog.Split('|');
                                szCurrLine = szCurr.Split('|');
                                if (szCurrLine[0] == szReadLine[0])
                                {
                                    bNeedCreateNewFile = false;
                                    iLogLine = a;
                                    if (szCurrLine[3] != szReadLine[3])
                                    {
                                        bNeedDownload = true;
                                        break;
                                    }
                                    bNeedDownload = false;
                                    break;
                                }
                            }
                            if (bNeedCreateNewFile)
                            {
                                bNeedDownload = true;
                            }
                            if (bNeedDownload)
                            {
                                bNeedDownload = false;
                                // The name is used under both the Patch folder and the application
                                // folder, so it must resolve inside each; otherwise the entry is
                                // skipped with no download and no record change. The flag is reset
                                // here because continue bypasses the reset at the loop's end.
                                if (!IsInsideFolder(szLocalPatchDir, szCurrLine[0]) || !IsInsideFolder(szLocalPath, szCurrLine[0]))
                                {
                                    bNeedCreateNewFile = true;
                                    continue;
                                }
                                Thread.Sleep(25);
                                this.UpdateLabelText("Requesting update " + szCurrLine[0] + " to Server");
                                // Requests this one file, sending field 2 with the working folder
                                // and the name.
                                packetToSend = clsMessageComposer.msgPatchFile(szLocalPath, szCurrLine[2], szCurrLine[0]);
                                clsServiceDll.SendPacketToServer(packetToSend, (uint)packetToSend.Length);
                                bRet = 0;
                                // A DATA_INCOMING reply carries a 32-bit byte count at offset 6,
                                // read in host byte order, that advances the bar; INCOMING_DATA
                                // ends the wait.
                                while (bRet != (int)MESSAGE.INCOMING_DATA)
                                {
                                    bRet = clsMessageComposer.WaitForExpectedIncomingData((int)MESSAGE.INCOMING_DATA, ref subPacketBuffer);
                                    if (bRet == (int)MESSAGE.DISCONNECT_PREPARE)
                                    {
                                        this.UpdateLabelText("Disconnected From LB");
                                        return;
                                    }
                                    if (bRet == (int)MESSAGE.REQUEST_TIME_OUT)
                                    {
                                        this.UpdateLabelText("Request Time Out...");
                                        return;
                                    }
                                    if (bRet == (int)MESSAGE.DATA_INCOMING)
                                    {
                                        uint cbRawDataCount = BitConverter.ToUInt32(subPacketBuffer, 6);
                                        this.SetValueProgressBar((int)cbRawDataCount);
                                    }
                                }
                                // File.Copy without an overwrite flag throws if the target exists,
                                // so any staged copy is removed first. The download is then moved
                                // from the application folder into Patch.
                                File.Delete(szLocalPatchDir + @"\" + szCurrLine[0]);
                                if (!File.Exists(szLocalPatchDir + @"\" + szCurrLine[0]))
                                {
                                    Thread.Sleep(25);
                                    this.UpdateLabelText("copying file to local patch folder now...");
                                    File.Copy(szLocalPath + @"\" + szCurrLine[0], szLocalPatchDir + @"\" + szCurrLine[0]);
                                    File.Delete(szLocalPath + @"\" + szCurrLine[0]);
                                    // A Template entry sets a global flag that SubmitToServer
                                    // writes into Session.txt as 1.
                                    if (szCurrLine[1] == "Template")
                                    {
                                        clsGlobalSetting.bTemplate = true;
                                    }
                                    // A name ending in .gz is unpacked beside itself with the last
                                    // three characters dropped, e.g. Patch\a.dll.gz becomes
                                    // Patch\a.dll, and the archive is then deleted.
                                    if (szCurrLine[0].IndexOf(".gz") != -1)
                                    {
                                        Thread.Sleep(25);
                                        this.UpdateLabelText("extracting file " + szCurrLine[0]);
                                        string szMergedFile = szLocalPatchDir + @"\" + szCurrLine[0];
                                        clsMessageComposer.DecompressedGZFile(szMergedFile, szMergedFile.Remove(szMergedFile.Length - 3, 3));
                                        File.Delete(szLocalPatchDir + @"\" + szCurrLine[0]);
                                    }
                                    // The record is rewritten after each file, so an interrupted
                                    // pass keeps what was done. A new file is appended to a fresh
                                    // read of the record; a known file replaces its line at
                                    // iLogLine.
                                    if (bNeedCreateNewFile)
                                    {
                                        szPatcherFile = File.ReadAllLines(szLocalPatchDir + @"\patch.dat");
                                        string[] szPatcherFiles = new string[szPatcherFile.Length + 1];
                                        for (int x = 0; x < szPatcherFile.Length; x++)
                                        {
                                            szPatcherFiles[x] = szPatcherFile[x];
                                        }
                                        szPatcherFiles[szPatcherFile.Length] = szCurr;
                                        File.WriteAllLines(szLocalPatchDir + @"\patch.dat", szPatcherFiles);
                                    }
                                    else
                                    {
                                        string[] szWrittenLine = new string[szPatcherFile.Length];
                                        for (int j = 0; j < szPatcherFile.Length; j++)
                                        {
                                            szWrittenLine[j] = szPatcherFile[j];
                                        }
                                        szWrittenLine[iLogLine] = szCurr;
                                        File.WriteAllLines(szLocalPatchDir + @"\patch.dat", szWrittenLine);
                                    }
                                    Thread.Sleep(25);
                                    // For example, a.dll.gz becomes a.dll, the name the unpacked
                                    // file now has in Patch.
                                    string szNewFileName = szCurrLine[0].Replace(".gz", "");
                                    // The patcher executable is replaced in the working folder
                                    // right away. Every other file's server line is appended to
                                    // patcher.txt, whose presence is checked after the pass to
                                    // decide whether to start the patcher.
                                    if (szNewFileName == "OLTPatcher.exe")
                                    {
                                        this.UpdateLabelText("copying file " + szNewFileName);
                                        File.Delete(szNewFileName);
                                        if (!File.Exists(szNewFileName))
                                        {
                                            File.Copy(szLocalPatchDir + @"\" + szCurrLine[0].Replace(".gz", ""), szNewFileName);
                                            File.Delete(szLocalPatchDir + @"\" + szCurrLine[0].Replace(".gz", ""));
                                        }
                                    }
                                    else
                                    {
                                        StreamWriter PatcherLogStream = new StreamWriter(szLocalPath + @"\patcher.txt", true);
                                        PatcherLogStream.BaseStream.Seek(0L, SeekOrigin.End);
                                        PatcherLogStream.WriteLine(szCurr);
                                        PatcherLogStream.Close();
                                    }
                                    // Downloads of these three names set the flags that force the
                                    // stop, unload and close path.
                                    if (szNewFileName == "OLTLauncher.exe")
                                    {
                                        this.bLauncherUpdate = true;
                                    }
                                    if (szNewFileName == "CommDLL.dll")
                                    {
                                        this.bCommDLLUpdate = true;
                                    }
                                    if (szNewFileName == "OLTLauncher.exe.config")
                                    {
                                        this.bConfigUpdate = true;
                                    }
                                }
                            }
                            // Each file line starts unmatched until the search above finds it in
                            // the record.
                            bNeedCreateNewFile = true;
                        }
                        // The record becomes a copy of the server list, so the next start finds
                        // equal versions on the first line and stops there.
                        File.Delete(szLocalPatchDir + @"\patch.dat");
                        File.Copy(szLocalPath + @"\patch.dat", szLocalPatchDir + @"\patch.dat");
                    }
                    else
                    {
                        // No record, so every entry is downloaded. Any patcher.txt left from
                        // before is removed first, so it lists only this pass.
                        if (File.Exists("patcher.txt"))
                        {
                            File.Delete("patcher.txt");
                        }
                        // The list is read twice: ReadAllLines only sizes the new record, and the
                        // reader walks the lines.
                        reader = new StreamReader(szLocalPath + @"\patch.dat", false);
                        string[] dataFile = File.ReadAllLines(szLocalPath + @"\patch.dat");
                        // Unfilled slots stay null and are written as empty lines;
                        // CalculateTotalSize stops scanning a record at the first empty name.
                        string[] dataPatcherFile = new string[dataFile.Length];
                        int iPatcherLine = 0;
                        while (reader.Peek() > 0)
                        {
                            Thread.Sleep(25);
                            string szSrc = reader.ReadLine();
                            string[] szSrcLine = szSrc.Split('|');
                            if (szSrcLine.Length > 0)
                            {
                                this.UpdateLabelText(szSrcLine[0]);
                            }
                            else
                            {
                                this.UpdateLabelText(szSrc);
                            }
                            // The version line is recorded with value 0, e.g. Version=12 becomes
                            // Version=0. If this pass is interrupted, the next start sees a
                            // different version, takes the comparison branch and fetches only
                            // files still missing or changed.
                            string[] szVersionLine = szSrc.Split('=');
                            if (szVersionLine.Length > 1)
                            {
                                dataPatcherFile[iPatcherLine++] = szVersionLine[0] + "=0";
                                File.WriteAllLines(szLocalPatchDir + @"\patch.dat", dataPatcherFile);
                                continue;
                            }
                            string[] szPatchFile = szSrc.Split('|');
                            // Only names that resolve inside both the Patch folder and the
                            // application folder are requested; others get no record line.
                            if ((szPatchFile.Length > 0) && IsInsideFolder(szLocalPatchDir, szPatchFile[0]) && IsInsideFolder(szLocalPath, szPatchFile[0]))
                            {
                                Thread.Sleep(25);
                                this.UpdateLabelText("Requesting update " + szPatchFile[0] + " to Server");
                                packetToSend = clsMessageComposer.msgPatchFile(szLocalPath, szPatchFile[2], szPatchFile[0]);
                                clsServiceDll.SendPacketToServer(packetToSend, (uint)packetToSend.Length);
                                bRet = 0;
                                while (bRet != (int)MESSAGE.INCOMING_DATA)
                                {
                                    bRet = clsMessageComposer.WaitForExpectedIncomingData((int)MESSAGE.INCOMING_DATA, ref subPacketBuffer);
                                    if (bRet == (int)MESSAGE.DISCONNECT_PREPARE)
                                    {
                                        this.UpdateLabelText("Disconnected From LB");
                                        return;
                                    }
                                    if (bRet == (int)MESSAGE.REQUEST_TIME_OUT)
                                    {
                                        this.UpdateLabelText("Request Time Out...");
                                        return;
                                    }
                                    if (bRet == (int)MESSAGE.DATA_INCOMING)
                                    {
                                        uint cbRawDataCount = BitConverter.ToUInt32(subPacketBuffer, 6);
                                        this.SetValueProgressBar((int)cbRawDataCount);
                                    }
                                }
                                File.Delete(szLocalPatchDir + @"\" + szPatchFile[0]);
                                if (!File.Exists(szLocalPatchDir + @"\" + szPatchFile[0]))
                                {
                                    Thread.Sleep(25);
                                    this.UpdateLabelText("copying file to local patch folder now...");
                                    File.Copy(szLocalPath + @"\" + szPatchFile[0], szLocalPatchDir + @"\" + szPatchFile[0]);
                                    File.Delete(szLocalPath + @"\" + szPatchFile[0]);
                                    if (szPatchFile[1] == "Template")
                                    {
                                        clsGlobalSetting.bTemplate = true;
                                    }
                                    if (szPatchFile[0].IndexOf(".gz") != -1)
                                    {
                                        Thread.Sleep(25);
                                        this.UpdateLabelText("extracting file " + szPatchFile[0]);
                                        string szMergedFile = szLocalPatchDir + @"\" + szPatchFile[0];
                                        clsMessageComposer.DecompressedGZFile(szMergedFile, szMergedFile.Remove(szMergedFile.Length - 3, 3));
                                        File.Delete(szLocalPatchDir + @"\" + szPatchFile[0]);
                                    }
                                    // Each completed file goes into the record at once, so an
                                    // interrupted pass leaves a record of what was fetched.
                                    dataPatcherFile[iPatcherLine++] = szSrc;
                                    File.WriteAllLines(szLocalPatchDir + @"\patch.dat", dataPatcherFile);
                                    Thread.Sleep(25);
                                    string szNewFileName = szPatchFile[0].Replace(".gz", "");
                                    if (szNewFileName == "OLTPatcher.exe")
                                    {
                                        this.UpdateLabelText("copying file " + szNewFileName);
                                        File.Delete(szNewFileName);
                                        if (!File.Exists(szNewFileName))
                                        {
                                            File.Copy(szLocalPatchDir + @"\" + szPatchFile[0].Replace(".gz", ""), szNewFileName);
                                            File.Delete(szLocalPatchDir + @"\" + szPatchFile[0].Replace(".gz", ""));
                                        }
                                    }
                                    else
                                    {
                                        StreamWriter PatcherLogStream = new StreamWriter(szLocalPath + @"\patcher.txt", true);
                                        PatcherLogStream.BaseStream.Seek(0L, SeekOrigin.End);
                                        PatcherLogStream.WriteLine(szSrc);
                                        PatcherLogStream.Close();
                                    }
                                }
                            }
                        }
                        reader.Close();
                        Thread.Sleep(25);
                        // A first full download sets every flag, so the pass always takes the
                        // restart path afterwards.
                        this.bLauncherUpdate = true;
                        this.bCommDLLUpdate = true;
                        this.bConfigUpdate = true;
                        this.bThereIsUpdate = true;
                    }
                }
                catch (Exception ex)
                {
                    // The reader is open only in the no-record branch, hence the null test before
                    // closing it.
                    if (reader != null)
                    {
                        reader.Close();
                    }
                    this.UpdateLabelText(ex.Message);
                    return;
                }
                // Restart path: stop services, wait, release the Bin\CommDLL.dll module handle and
                // wait again. Failures there are shown but do not stop the close.
                if (this.bLauncherUpdate || this.bCommDLLUpdate || this.bConfigUpdate)
                {
                    Thread.Sleep(25);
                    this.UpdateLabelText("Updating files while Launcher will be restarted...");
                    try
                    {
                        clsServiceDll.StopServices();
                        Thread.Sleep(750);
                        IntPtr moduleHandle = clsServiceDll.GetModuleHandle(@"Bin\CommDLL.dll");
                        clsServiceDll.FreeLibrary(moduleHandle);
                        Thread.Sleep(750);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message);
                    }
                    // Close must run on the UI thread, hence Invoke from the worker; FormClosing
                    // then starts the patcher with RunLauncher.
                    this.Invoke(new MethodInvoker(this.Close));
                }
                else if (this.bThereIsUpdate)
                {
                    Thread.Sleep(25);
                    this.UpdateLabelText("Please wait while the system, writing updated files...");
                    ProcessStartInfo startInfo = new ProcessStartInfo();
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
                    ProcessStartInfo startInfo = new ProcessStartInfo();
                    startInfo.FileName = "OLTPatcher.exe";
                    startInfo.WorkingDirectory = Environment.CurrentDirectory;
                    startInfo.Arguments = "NonLauncher";
                    Thread.Sleep(25);
                    Process.Start(startInfo);
                }
                // Every path that reaches here unlocks login: bOkayStart is set and the inputs are
                // enabled on the UI thread.
                Thread.Sleep(150);
                this.bOkayStart = true;
                this.BeginInvoke(new DelegateChangeEnabledControl(this.ChangeEnabledControlMethod));
                this.UpdateLabelText("Application is updated, you may start the application now ...");
            }
        }

        /// <summary>
        /// Resolves both paths to full form and requires the combined one to start with the base
        /// plus a separator, case-insensitively. With base C:\App\Patch, "..\x.dll" resolves to
        /// C:\App\x.dll and gives false. The added separator stops C:\App\PatchOld\x from matching
        /// C:\App\Patch, and a rooted name is checked as given, because Path.Combine returns it
        /// unchanged.
        /// </summary>
        private static bool IsInsideFolder(string baseFolder, string name)
        {
            string fullBase = Path.GetFullPath(baseFolder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(Path.Combine(baseFolder, name));
            return fullPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Queued from the worker once the update pass ends; focus goes to the user ID box.
        /// </summary>
        public void ChangeEnabledControlMethod()
        {
            this.txtPsw.Enabled = true;
            this.txtUserID.Enabled = true;
            this.txtUserID.Focus();
        }

        /// <summary>
        /// Sends the login request and waits for the reply. A disconnect or timeout closes the
        /// form; a refusal shows a message and leaves the form open. On acceptance it writes
        /// Session.txt, stops services, releases the DLL handle and closes with bAppStarted set.
        /// </summary>
        private void SubmitToServer()
        {
            ASCIIEncoding encoding = new ASCIIEncoding();
            byte[] packetToReceive = null;
            // The SelectedConnection setting doubles as the slot byte in the login request;
            // Convert.ToByte gives 0 for a null string and throws for text that is not a number
            // from 0 to 255.
            byte bSrvSlot = Convert.ToByte(ConfigurationManager.AppSettings["SelectedConnection"]);
            string szUserAppType = "MUmu";
            if (this.txtUserID.Text.Length < 1 || this.txtPsw.Text.Length < 1)
            {
                MessageBox.Show("User ID or Password can not be empty, please type your user id and password correctly");
            }
            else
            {
                // The user ID is trimmed and its single quotes backslash-escaped; the password is
                // sent as typed. The call then waits for a LOGIN_RESPONSE reply.
                byte[] packetToSend = clsMessageComposer.msgLoginToLB(this.txtUserID.Text.Trim().Replace("'","\\'"), this.txtPsw.Text, szUserAppType, bSrvSlot);
                clsServiceDll.SendPacketToServer(packetToSend, (uint)packetToSend.Length);
                byte bRet = clsMessageComposer.WaitForExpectedIncomingData((int)MESSAGE.LOGIN_RESPONSE, ref packetToReceive);
                // Closing here leaves bAppStarted false, so FormClosing does not start the main
                // program.
                if (bRet == (int)MESSAGE.DISCONNECT_PREPARE)
                {
                    MessageBox.Show("Disconnected From LB");
                    this.Close();
                }
                else if (bRet == (int)MESSAGE.REQUEST_TIME_OUT)
                {
                    MessageBox.Show("Request Time Out...");
                    this.Close();
                }
                else
                {
                    char cRet = (char)packetToReceive[6];
                    if (cRet == '0')
                    {
                        MessageBox.Show("Failed Login");
                    }
                    else
                    {
                        cRet = (char)packetToReceive[7];
                        if (cRet == 'A')
                        {
                            MessageBox.Show("Failed Server (no server ready) ");
                        }
                        else if (cRet == 'B')
                        {
                            MessageBox.Show("Wrong Password or User ID");
                        }
                        else if (cRet == 'C')
                        {
                            MessageBox.Show("Already Connected");
                        }
                        else if (cRet == 'D')
                        {
                            MessageBox.Show("Not Allow to Connect");
                        }
                        else if (cRet == 'E')
                        {
                            MessageBox.Show("Please Try again");
                        }
                        else if (cRet == 'F')
                        {
                            MessageBox.Show("Invalid client version");
                        }
                        else if (cRet == 'G')
                        {
                            MessageBox.Show("Server in Maintenance");
                        }
                        else if (cRet == 'H')
                        {
                            MessageBox.Show("Unregistered ip Address");
                        }
                        else if (cRet == 'I')
                        {
                            MessageBox.Show("User ID is Locked");
                        }
                        // Acceptance is tested on the same byte 7 value, against LR_ACCEPT.
                        if (cRet == (int)LOGIN_RESPONSE.LR_ACCEPT)
                        {
                            // Reads 16 ASCII bytes from offset 19 with NUL padding removed. The 4
                            // bytes at 35 are reversed before BitConverter, turning big-endian
                            // order into the host's little-endian order: 00 00 01 2C becomes 300.
                            string szDBLocation = encoding.GetString(packetToReceive, 19, 16);
                            szDBLocation = szDBLocation.Replace("\0", "");
                            byte[] btBuffTemp = new byte[4];
                            Buffer.BlockCopy(packetToReceive, 35, btBuffTemp, 0, btBuffTemp.Length);
                            Array.Reverse(btBuffTemp);
                            int iBodyLen = BitConverter.ToInt32(btBuffTemp, 0);
                            try
                            {
                                string szTemplate;
                                // Session.txt in the working folder is created or overwritten with
                                // one line: IPCONFIG, location, number, 1.01, slot, user ID,
                                // password and the template flag, separated by '|'.
                                FileInfo txtSessionFile = new FileInfo("Session.txt");
                                StreamWriter SessionFileStream = txtSessionFile.CreateText();
                                if (clsGlobalSetting.bTemplate)
                                {
                                    szTemplate = "1";
                                }
                                else
                                {
                                    szTemplate = "0";
                                }
                                string szIP = "IPCONFIG|" + szDBLocation + "|" + iBodyLen.ToString() + "|1.01|" +
                                    ConfigurationManager.AppSettings["SelectedConnection"] + "|" +
                                    this.txtUserID.Text.Trim().Replace("'", "\\'") + "|" + this.txtPsw.Text + "|" + szTemplate;
                                SessionFileStream.WriteLine(szIP);
                                SessionFileStream.Close();
                            }
                            catch (Exception ex)
                            {
                                MessageBox.Show(ex.Message);
                            }
                            try
                            {
                                // Same stop and release sequence as the restart path, done before
                                // the form closes.
                                clsServiceDll.StopServices();
                                Thread.Sleep(750);
                                IntPtr moduleHandle = clsServiceDll.GetModuleHandle(@"Bin\CommDLL.dll");
                                clsServiceDll.FreeLibrary(moduleHandle);
                                Thread.Sleep(750);
                            }
                            catch (Exception ex)
                            {
                                MessageBox.Show(ex.Message);
                            }
                            // Makes FormClosing start Bin\Main.exe.
                            this.bAppStarted = true;
                            this.Close();
                        }
                    }
                }
            }
        }

        private void frmLauncher_MU_FormClosing(object sender, FormClosingEventArgs e)
        {
            // _UpdateThread is assigned in the constructor, so this block runs on every close.
            if (this._UpdateThread != null)
            {
                this._UpdateThread.Abort();
                // Any restart flag starts the patcher with RunLauncher; if the login was accepted,
                // Bin\Main.exe is also started.
                if (this.bLauncherUpdate || this.bCommDLLUpdate || this.bConfigUpdate)
                {
                    ProcessStartInfo startInfo = new ProcessStartInfo();
                    startInfo.FileName = "OLTPatcher.exe";
                    startInfo.WorkingDirectory = Environment.CurrentDirectory;
                    startInfo.Arguments = "RunLauncher";
                    Process.Start(startInfo);
                }
                if (this.bAppStarted)
                {
                    string szExeDir = @"Bin\Main.exe";
                    Process process = new Process();
                    process.StartInfo.FileName = szExeDir;
                    process.Start();
                }
            }
        }

        /// <summary>
        /// The login, settings and quit buttons are drawn in the background image, so each is a
        /// rectangle in client coordinates, all with Y from 165 to 190: login X 384-460, settings X
        /// 465-490, quit X 500-525.
        /// </summary>
        private void frmLauncher_MU_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.X >= 384 && e.X <= 460 && e.Y >= 165 && e.Y <= 190)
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
            if (e.X >= 465 && e.X <= 490 && e.Y >= 165 && e.Y <= 190)
            {
                frmSettings settings = new frmSettings();
                DialogResult result = settings.ShowDialog();
                settings.Dispose();
                // Retry reconnects: the running pass is aborted and login blocked. Then services
                // stop, the endpoints are reread from the possibly changed setting, services and
                // socket restart, and a new update pass begins.
                if (result == DialogResult.Retry)
                {
                    if (this._UpdateThread != null)
                    {
                        this._UpdateThread.Abort();
                    }
                    this.bOkayStart = false;
                    clsServiceDll.StopServices();

                    clsGlobalSetting.SetSzIpAddress(ConfigurationManager.AppSettings["SelectedConnection"],
                        ref this.szIPAddress, ref this.iPort,
                        ref this.szIPAddressBackup, ref this.iPortBackup);

                    Thread.Sleep(500);
                    this.UpdateLabelText("Restarting Server...");
                    clsServiceDll.StartServices();
                    clsGlobalSetting.OpenSocket(this.szIPAddress, this.iPort, this.szIPAddressBackup, this.iPortBackup);
                    this._UpdateThread = new Thread(new ThreadStart(this.StartingUpdate));
                    this._UpdateThread.Start();
                }
            }
            if (e.X >= 500 && e.X <= 525 && e.Y >= 165 && e.Y <= 190)
            {
                DialogResult result = MessageBox.Show("Do you want to quit ?", "CONFIRMATION", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);
                if (result == DialogResult.Yes)
                {
                    this.Close();
                }
            }
        }

        /// <summary>
        /// Enter in the password box submits like the login area, under the same bOkayStart gate.
        /// </summary>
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

        /// <summary>
        /// Sums field 4 of every file StartingUpdate will download, using the same comparison. With
        /// equal versions the result is 0. With a record, a changed a.dll of 500, an unchanged
        /// b.dll of 300 and an unknown c.dll of 200 give 700. Without a record, every line after
        /// the first counts.
        /// </summary>
        private int CalculateTotalSize()
        {
            string szCurrDirectory = Directory.GetCurrentDirectory();
            string[] szCurrLine;
            string[] szLogFile = File.ReadAllLines(szCurrDirectory + @"\patch.dat");
            int iTotalSize = 0;
            if (File.Exists(szCurrDirectory + @"\Patch\patch.dat"))
            {
                string[] szReadLine = null;
                string[] szPatcherFile = File.ReadAllLines(szCurrDirectory + @"\Patch\patch.dat");
                int iLogLine = 0;
                bool bVersionChanged = false;
                bool bFileListed = false;
                for (int i = 0; i < szLogFile.Length; i++)
                {
                    // The '|' split is kept for lines reached after the version check, where field
                    // 4 is read.
                    szCurrLine = szLogFile[i].Split('|');
                    if (!bVersionChanged)
                    {
                        string szPatch = szPatcherFile[iLogLine];
                        szCurrLine = szLogFile[i].Split('=');
                        szReadLine = szPatch.Split('=');
                        if (szCurrLine.Length > 1 && szReadLine.Length > 1)
                        {
                            if (szCurrLine[1] != szReadLine[1])
                            {
                                bVersionChanged = true;
                                continue;
                            }
                            return iTotalSize;
                        }
                    }
                    for (int j = 1; j < szPatcherFile.Length; j++)
                    {
                        string szLog = szPatcherFile[j];
                        szReadLine = szLog.Split('|');
                        szCurrLine = szLogFile[i].Split('|');

                        // An empty name marks the unfilled tail of a record written during a first
                        // download; the scan stops there, and the entry counts as unlisted.
                        if (szReadLine[0] == "")
                        {
                            bFileListed = false;
                            break;
                        }
                        if (szCurrLine[0] == szReadLine[0])
                        {
                            if (szCurrLine[3] != szReadLine[3])
                            {
                                iTotalSize += int.Parse(szCurrLine[4]);
                            }
                            bFileListed = true;
                            break;
                        }
                    }
                    // A listed entry was already counted above if its field 3 differed; an
                    // unlisted one is new, so its full size is added.
                    if (bFileListed)
                    {
                        bFileListed = false;
                    }
                    else
                    {
                        iTotalSize += int.Parse(szCurrLine[4]);
                    }
                }
            }
            else
            {
                // Starts at 1 to skip the version line.
                for (int k = 1; k < szLogFile.Length; k++)
                {
                    szCurrLine = szLogFile[k].Split('|');
                    iTotalSize += int.Parse(szCurrLine[4]);
                }
            }
            return iTotalSize;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds a borderless form whose buttons are regions of the background image rather than
        /// controls. The user ID is forced to upper case, both boxes take at most 20 characters,
        /// and the colour set as TransparencyKey is drawn transparent.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(frmLauncher_MU));
            this.txtUserID = new TextBox();
            this.txtPsw = new TextBox();
            this.progressBar1 = new ProgressBar();
            this.label1 = new Label();
            this.SuspendLayout();
            this.txtUserID.CharacterCasing = CharacterCasing.Upper;
            this.txtUserID.Font = new Font("Microsoft Sans Serif", 10.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.txtUserID.Location = new Point(384, 98);
            this.txtUserID.MaxLength = 20;
            this.txtUserID.Name = "txtUserID";
            this.txtUserID.Size = new Size(219, 24);
            this.txtUserID.TabIndex = 0;
            this.txtPsw.Font = new Font("Microsoft Sans Serif", 10.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.txtPsw.Location = new Point(384, 133);
            this.txtPsw.MaxLength = 20;
            this.txtPsw.Name = "txtPsw";
            this.txtPsw.PasswordChar = '*';
            this.txtPsw.Size = new Size(219, 24);
            this.txtPsw.TabIndex = 1;
            this.txtPsw.KeyDown += new KeyEventHandler(this.txtPsw_KeyDown);
            this.progressBar1.Location = new Point(258, 217);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new Size(357, 5);
            this.progressBar1.TabIndex = 3;
            this.label1.AutoSize = true;
            this.label1.Font = new Font("Microsoft Sans Serif", 6.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.label1.Location = new Point(257, 203);
            this.label1.Name = "label1";
            this.label1.Size = new Size(97, 12);
            this.label1.TabIndex = 2;
            this.label1.Text = "Application Not Ready";
            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.White;
            this.BackgroundImage = OLTLauncher.Properties.Resources.Belbebex_1;
            this.BackgroundImageLayout = ImageLayout.None;
            this.ClientSize = new Size(659, 244);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.txtUserID);
            this.Controls.Add(this.txtPsw);
            this.DoubleBuffered = true;
            this.FormBorderStyle = FormBorderStyle.None;
            this.Icon = resources.GetObject("$this.Icon") as Icon;
            this.Name = "frmLauncher_MU";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Ixnevex Online Launcher";
            this.TransparencyKey = Color.FromArgb(200, 180, 180);
            this.MouseClick += new MouseEventHandler(this.frmLauncher_MU_MouseClick);
            this.FormClosing += new FormClosingEventHandler(this.frmLauncher_MU_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// These parameterless delegates carry the UI-update methods through Invoke and BeginInvoke
        /// from the worker thread.
        /// </summary>
        public delegate void DelegateChangeEnabledControl();

        public delegate void DelegateChangeLabelText();

        public delegate void DelegateChangeProgressBar();
    }
}
