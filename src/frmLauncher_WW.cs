/*
 * Runs a borderless launcher window that brings the local files up to date before it allows a
 * login. The constructor reads the selected connection from app settings, opens the socket and
 * starts StartingUpdate on a background thread. That thread requests the server's patch.dat and
 * compares it with the copy under Patch. It downloads each changed or new file, moves it into
 * Patch (unpacking .gz files) and records it, then either closes the form, starts OLTPatcher.exe
 * or enables the login fields. The worker talks to the UI through shared fields that small methods
 * read on the UI thread. A successful SubmitToServer writes Session.txt and closes, and
 * FormClosing starts Bin\Main.exe or the patcher according to the flags.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Configuration;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;

namespace OLTLauncher
{
	public partial class frmLauncher_WW : System.Windows.Forms.Form
	{	
		/// <summary>
		/// Shown in label1 at construction; afterwards it is the handoff slot that UpdateLabelText
		/// fills on the worker thread and ChangeLabelTextMethod reads on the UI thread.
		/// </summary>
		public String _szText = "Initializing, application not ready...";
		public delegate void DelegateChangeEnabledControl();
		public delegate void DelegateChangeLabelText();
		public delegate void DelegateChangeProgressBar();
		/// <summary>
		/// The background thread running StartingUpdate; picRestart_Click replaces it, and
		/// FormClosing aborts it.
		/// </summary>
		public Thread _UpdateThread;
		/// <summary>
		/// Progress bar values written by the worker before marshalling; the UI-thread methods read
		/// whatever the fields hold when they actually run.
		/// </summary>
		public int	 _iMax;
		public int	 _iMin;
		public int	 _iVal;
		public int	 _iLen;

		/// <summary>
		/// Set only at the very end of a successful StartingUpdate; the Enter key and the login
		/// button check it before SubmitToServer is allowed to run.
		/// </summary>
		public bool bOkayStart = false;
		/// <summary>
		/// Set by a successful SubmitToServer so that FormClosing starts Bin\Main.exe.
		/// </summary>
		public bool bAppStarted = false;
		/// <summary>
		/// Filled through ref parameters by clsGlobalSetting.SetSzIpAddress; the backup address and
		/// port are passed along to OpenSocket.
		/// </summary>
		private int iPort = 0;
		private int iPortBackup = 0;
		private string szIPAddress = "";
		private string szIPAddressBackup = "";

		/// <summary>
		/// Set when OLTLauncher.exe, CommDLL.dll or OLTLauncher.exe.config was downloaded, and all
		/// set on a first run; any of these three makes the worker close the form and FormClosing
		/// start OLTPatcher.exe with "RunLauncher".
		/// </summary>
		public bool bLauncherUpdate = false;
		public bool bCommDLLUpdate = false;
		public bool bConfigUpdate = false;
		/// <summary>
		/// Set when the patch list changed; on its own it starts OLTPatcher.exe with "NonLauncher",
		/// and login is still enabled afterwards.
		/// </summary>
		public bool bThereIsUpdate = false;

		/// <summary>
		/// Source of the manifest resource images that the hover, press and leave handlers swap
		/// into the picture boxes.
		/// </summary>
		private Assembly thisExe = Assembly.GetExecutingAssembly();


		public frmLauncher_WW()
		{
			InitializeComponent();

			label1.Text = _szText;

			// Login stays disabled until the worker finishes and calls ChangeEnabledControlMethod.
			txtUserID.Enabled = false;
			txtPsw.Enabled = false;

			// The setting is the slot key that selects which address and port are loaded into the
			// four fields.
			clsGlobalSetting.SetSzIpAddress(ConfigurationManager.AppSettings["SelectedConnection"],
				ref szIPAddress, ref iPort, ref szIPAddressBackup, ref iPortBackup);
			clsGlobalSetting.OpenSocket(szIPAddress, iPort, szIPAddressBackup, iPortBackup);
			// the update thread's BeginInvoke calls need the window handle
			CreateHandle();
			// Starts the update work off the UI thread; the window stays responsive while files
			// download.
			_UpdateThread = new Thread(new ThreadStart(StartingUpdate));
			_UpdateThread.Start();
		}
		/// <summary>
		/// Runs on the UI thread, queued by the last lines of StartingUpdate.
		/// </summary>
		public void ChangeEnabledControlMethod()
		{
			txtPsw.Enabled = true;
			txtUserID.Enabled = true;
			txtUserID.Focus();
		}
		public void ChangeLabelTextMethod()
		{
			label1.Text = _szText;
		}
		/// <summary>
		/// BeginInvoke returns without waiting, so if several calls come quickly the label may only
		/// show the last text placed in _szText.
		/// </summary>
		public void UpdateLabelText(String szTextParam)
		{	
			_szText = szTextParam;
			label1.BeginInvoke(new DelegateChangeLabelText(
				ChangeLabelTextMethod));
		}
		/// <summary>
		/// Sets Maximum before Minimum and Value, so the new value is checked against the new
		/// range.
		/// </summary>
		public void InitProgressBarMethod()
		{
			progressBar1.Maximum	= _iMax;
			progressBar1.Minimum	= _iMin;
			progressBar1.Value		= _iVal;
			progressBar1.Step		= 1;
		}
		/// <summary>
		/// Clamps the step into the bar's range. Example: range 0–1000 at 900 with _iLen 250 gives
		/// 1150, so the value becomes 1000; at 20 with _iLen −50 it becomes 0.
		/// </summary>
		public void SetValueProgressBarMethod()
		{
			if(progressBar1.Value + _iLen > _iMax)
			{
				progressBar1.Value = _iMax;
				return;
			}
			if(progressBar1.Value + _iLen < _iMin)
			{
				progressBar1.Value = _iMin;
				return;
			}
			progressBar1.Value += _iLen;
		}
		public void InitProgressBar(int iMin, int iMax, int iVal)
		{		
			_iMin = iMin;
			_iMax = iMax;
			_iVal = iVal;
			
			progressBar1.BeginInvoke(new DelegateChangeProgressBar(
				InitProgressBarMethod));
		}
		/// <summary>
		/// Uses Invoke rather than BeginInvoke, so the worker waits until each byte count has been
		/// applied before it reads the next message.
		/// </summary>
		public void SetValueProgressBar(int iLen)
		{
			_iLen = iLen;
			progressBar1.Invoke(new DelegateChangeProgressBar(
				SetValueProgressBarMethod));
		}
		/// <summary>
		/// Runs on the worker thread. Any early return leaves bOkayStart false, so login stays
		/// refused with "Application Not Ready !" until a restart succeeds.
		/// </summary>
		public void StartingUpdate()
		{
			Byte[] subPacketBuffer	= null;
			Byte bRet				= 0;
			string szFileName;
			string szLocalPath;
			string[] szPatchFile = null;

			Thread.Sleep(25);
			UpdateLabelText("Login Success, checking for new update now ... ");	
		
			// The current directory is sent to the server in each request; a path longer than 64
			// characters stops the update here.
			szLocalPath = Environment.CurrentDirectory;
			if(szLocalPath.Length > 64)
			{
				UpdateLabelText("Application current directory is too long ...");	
				return;
			}
			// An empty second argument with "patch.dat" asks for the server's patch list; the code
			// below then reads patch.dat from the current directory.
			byte[] packetToSend = clsMessageComposer.msgPatchFile(szLocalPath, "", "patch.dat");

			clsServiceDll.SendPacketToServer(packetToSend,(uint)packetToSend.Length);

			// Loops until INCOMING_DATA arrives; a disconnect or time-out ends the thread, and any
			// other code just waits again.
			while(bRet != (int)MESSAGE.INCOMING_DATA)
			{	
				bRet = clsMessageComposer.WaitForExpectedIncomingData((int)MESSAGE.INCOMING_DATA,ref subPacketBuffer);

				//Disconnected From LB
				if(bRet==(int)MESSAGE.DISCONNECT_PREPARE)
				{
					UpdateLabelText("Disconnected From LB");
					return;
				}	
				//Request Time Out
				else if(bRet==(int)MESSAGE.REQUEST_TIME_OUT)
				{
					UpdateLabelText("Request Time Out...");
					return;
				}
				//Data Incoming
				else if(bRet==(int)MESSAGE.DATA_INCOMING)
				{
					uint cbRawDataCount = BitConverter.ToUInt32(subPacketBuffer,  6);
				}
			}

			// local patch directory
			string szLocalDataDir;
			string szLocalBinDir;
			string szLocalWorkspaceDir;

			// All four folders sit under the current directory; downloaded files arrive in the
			// current directory and are then moved into Patch.
			string szLocalPatchDir = szLocalPath + "\\Patch";
			szLocalDataDir = szLocalPath + "\\Data";
			szLocalBinDir = szLocalPath + "\\Bin";
			szLocalWorkspaceDir = szLocalPath + "\\Workspace";

			// Any failure while creating a folder is shown on the label and ends the update.
			try
			{
				// if local patch directory not exist, create the directory
				if(!Directory.Exists(szLocalPatchDir))
				{
					Thread.Sleep(25);
					UpdateLabelText("Patch Directory Not Exist, creating patch directory now");
					Directory.CreateDirectory(szLocalPatchDir);					
				}

				if(!Directory.Exists(szLocalDataDir))
				{
					Thread.Sleep(25);
					UpdateLabelText("Patch Data Directory Not Exist, creating data directory now");
					Directory.CreateDirectory(szLocalDataDir);					
				}

				if(!Directory.Exists(szLocalBinDir))
				{
					Thread.Sleep(25);
					UpdateLabelText("Patch Bin Directory Not Exist, creating bin directory now");
					Directory.CreateDirectory(szLocalBinDir);					
				}

				if(!Directory.Exists(szLocalWorkspaceDir))
				{
					Thread.Sleep(25);
					UpdateLabelText("Patch Workspace Directory Not Exist, patch workspace directory now");
					Directory.CreateDirectory(szLocalWorkspaceDir);					
				}				
			}
			catch(Exception ex)
			{
				UpdateLabelText(ex.Message);
				return;
			}

			// The bar's maximum is the total of field 4 over the files that CalculateTotalSize
			// expects to download, and each DATA_INCOMING message advances it.
			InitProgressBar(0, CalculateTotalSize(), 0);
			StreamReader reader = null;
			
			try
			{
				// if local patch.dat not exist, download every file in the list
				if(!File.Exists(szLocalPatchDir + @"\patch.dat"))
				{
					// patcher.txt is rebuilt from empty so it lists only this run's files.
					if(File.Exists("patcher.txt"))
						File.Delete("patcher.txt");
					reader = new StreamReader(szLocalPath+@"\patch.dat",false);
					string[] dataFile = File.ReadAllLines(szLocalPath + @"\patch.dat");
					// Sized like the server list and rewritten after every line, so slots not yet
					// filled are written as empty lines; CalculateTotalSize stops its search at
					// such an empty entry.
					string[] dataPatcherFile = new string[dataFile.Length];
					int iPatcherLine = 0;
					while(reader.Peek()>0)
					{
						Thread.Sleep(25);
						string szSrc = reader.ReadLine();
						szFileName = szSrc.Split('|')[0];
						UpdateLabelText(szFileName);
						// A line containing '=' is stored with its value replaced by 0, e.g.
						// "KEY=12" becomes "KEY=0"; next launch the values differ, so every file
						// is compared again.
						szPatchFile = szSrc.Split('=');
						if(szPatchFile.Length > 1)
						{
							dataPatcherFile[iPatcherLine++] = szPatchFile[0] + "=0";
							File.WriteAllLines(szLocalPatchDir + @"\patch.dat", dataPatcherFile);
						}
						else
						{
							// Fields split on '|': [0] file name, [1] compared with "Template",
							// [2] passed to msgPatchFile; the other branch also uses [3] to detect
							// changes.
							szPatchFile = szSrc.Split('|');
							if(szPatchFile.Length > 0)
							{
								Thread.Sleep(25);
								UpdateLabelText("Requesting update " + szPatchFile[0] + " to Server");
								packetToSend = clsMessageComposer.msgPatchFile(szLocalPath, szPatchFile[2], szPatchFile[0]);
								clsServiceDll.SendPacketToServer(packetToSend,(uint)packetToSend.Length);
								
								bRet = 0;

								// Waits for the file to finish arriving; each DATA_INCOMING
								// carries a byte count at offset 6 that advances the bar.
								while(bRet != (int)MESSAGE.INCOMING_DATA)
								{	
									bRet = clsMessageComposer.WaitForExpectedIncomingData((int)MESSAGE.INCOMING_DATA,ref subPacketBuffer);

									//Disconnected From LB
									if(bRet==(int)MESSAGE.DISCONNECT_PREPARE)
									{
										UpdateLabelText("Disconnected From LB");
										return;
									}	
									//Request Time Out
									else if(bRet==(int)MESSAGE.REQUEST_TIME_OUT)
									{
										UpdateLabelText("Request Time Out...");
										return;
									}
									//Data Incoming
									else if(bRet==(int)MESSAGE.DATA_INCOMING)
									{
										UInt32 cbRawDataCount = BitConverter.ToUInt32(subPacketBuffer,  6);
										SetValueProgressBar((int)cbRawDataCount);
									}
								}
								// delete the old copy of the file
								File.Delete(szLocalPatchDir + @"\" + szPatchFile[0]);					
								// File.Delete does not fail on a missing file, so this check only
								// skips the move when an old copy could not be removed.
								if(!File.Exists(szLocalPatchDir + @"\" + szPatchFile[0]))
								{
									Thread.Sleep(25);
									UpdateLabelText("copying file to local patch folder now...");
									File.Copy(szLocalPath + @"\" + szPatchFile[0], szLocalPatchDir + @"\" + szPatchFile[0]);
									File.Delete(szLocalPath + @"\" + szPatchFile[0]);
									
									// The flag ends up as "1" in the last field of Session.txt.
									if(szPatchFile[1] == "Template")
										clsGlobalSetting.bTemplate = true;

									//CompressionMode.Decompress
									if(szPatchFile[0].IndexOf(".gz")!=-1)
									{
										Thread.Sleep(25);
										UpdateLabelText("extracting file " + szPatchFile[0]);
										string szMergedFile = szLocalPatchDir + @"\" + szPatchFile[0];
										clsMessageComposer.DecompressedGZFile(szMergedFile,szMergedFile.Remove(szMergedFile.Length - 3));
										File.Delete(szLocalPatchDir + @"\" + szPatchFile[0]);
									}		
									// write the line to the local patch.dat
									dataPatcherFile[iPatcherLine++] = szSrc;
									File.WriteAllLines(szLocalPatchDir + @"\patch.dat", dataPatcherFile);


									Thread.Sleep(25);
									string szNewFileName = szPatchFile[0].Replace(".gz", "");
									// The patcher itself is replaced in place in the current
									// directory; every other file is appended to patcher.txt,
									// whose presence later starts OLTPatcher.exe.
									if(szNewFileName == "OLTPatcher.exe")
									{
										UpdateLabelText("copying file " + szNewFileName);
										File.Delete(szNewFileName);
										if(!File.Exists(szNewFileName))
										{										
											File.Copy(szLocalPatchDir + @"\" + szPatchFile[0].Replace(".gz", ""), szNewFileName);
											File.Delete(szLocalPatchDir + @"\" + szPatchFile[0].Replace(".gz", ""));
										}
									}
									else
									{									
										StreamWriter PatcherLogStream = new StreamWriter(szLocalPath + @"\patcher.txt",true);
										PatcherLogStream.BaseStream.Seek(0, System.IO.SeekOrigin.End);
										PatcherLogStream.WriteLine(szSrc);
										PatcherLogStream.Close();
									}								
								}
							}
						}
					}

					reader.Close();
					Thread.Sleep(25);
					// A first run sets every flag, so the form closes and FormClosing starts the
					// patcher with "RunLauncher".
					bLauncherUpdate = true;
					bCommDLLUpdate = true;
					bConfigUpdate = true;
					bThereIsUpdate = true;
				}
				else
				{
					string[] szCurrLine = null;
					string[] szReadLine = null;
					string[] szLogFile = File.ReadAllLines(szLocalPath + @"\patch.dat");
					string[] szPatcherFile = File.ReadAllLines(szLocalPatchDir + @"\patch.dat");

					// Index into the local list: 0 while the first lines are compared, then the
					// position of the last name match for replacing that entry.
					int iLogLine = 0;
					bool bNeedDownload = false;
					bool bNeedCreateNewFile = true;
					bool bUseLogFile = true;

					for (int i = 0; i < szLogFile.Length; i++ )
					{
						Thread.Sleep(25);
						string szCurr = szLogFile[i];
						szCurrLine = szCurr.Split('|');

						if(szCurrLine.Length > 0)
							UpdateLabelText(szCurrLine[0]);
						else
							UpdateLabelText(szCurr);

						// Only the leading '=' line is compared: equal values mean nothing
						// changed, so the bar is filled and the loop ends; different values switch
						// to comparing each following file.
						if(bUseLogFile)
						{
							string szPatch = szPatcherFile[iLogLine];
							
							szCurrLine = szCurr.Split('=');

							szReadLine = szPatch.Split('=');

							if(szCurrLine.Length > 1 && szReadLine.Length > 1)
							{						
								if(szCurrLine[1] != szReadLine[1])
								{
									Thread.Sleep(25);
									UpdateLabelText("New update available, checking file to update");
									bUseLogFile = false;
									bThereIsUpdate = true;
									continue;
								}
								else
								{
									InitProgressBar(0, 100, 100);
									break;
								}
							}
						}

						// Starts at 1 to skip the local first line and stops at the first entry
						// with the same file name.
						for (int a = 1; a < szPatcherFile.Length; a++ )
						{
							string szLog = szPatcherFile[a];
							szReadLine = szLog.Split('|');
							szCurrLine = szCurr.Split('|');
							if(szCurrLine[0] == szReadLine[0])
							{
								bNeedCreateNewFile = false;
								iLogLine = a;
								// A file is fetched when field 3 differs between the server and
								// local entries.
								if(szCurrLine[3] != szReadLine[3])
								{
									bNeedDownload = true;
									break;
								}
								else
								{
									bNeedDownload = false;
									break;
								}
							}
						}
						// A name not found locally is a new file and is always fetched.
						if(bNeedCreateNewFile) bNeedDownload = true;

						if(bNeedDownload)// replace file /create
						{
							bNeedDownload = false;
							Thread.Sleep(25);
							UpdateLabelText("Requesting update " + szCurrLine[0] + " to Server");
							// Field 2 is passed in the same place as in the first-run request.
							packetToSend = clsMessageComposer.msgPatchFile(szLocalPath, szCurrLine[2], szCurrLine[0]);
							clsServiceDll.SendPacketToServer(packetToSend,(uint)packetToSend.Length);
							
							bRet = 0;

							while(bRet != (int)MESSAGE.INCOMING_DATA)
							{	
								bRet = clsMessageComposer.WaitForExpectedIncomingData((int)MESSAGE.INCOMING_DATA,ref subPacketBuffer);

								//Disconnected From LB
								if(bRet==(int)MESSAGE.DISCONNECT_PREPARE)
								{
									UpdateLabelText("Disconnected From LB");
									return;
								}	
								//Request Time Out
								else if(bRet==(int)MESSAGE.REQUEST_TIME_OUT)
								{
									UpdateLabelText("Request Time Out...");
									return;
								}
								//Data Incoming
								else if(bRet==(int)MESSAGE.DATA_INCOMING)
								{
									UInt32 cbRawDataCount = BitConverter.ToUInt32(subPacketBuffer,  6);
									SetValueProgressBar((int)cbRawDataCount);
								}
							}
							// delete the old copy of the file
							File.Delete(szLocalPatchDir + @"\" + szCurrLine[0]);					
							if(!File.Exists(szLocalPatchDir + @"\" + szCurrLine[0]))
							{
								Thread.Sleep(25);
								UpdateLabelText("copying file to local patch folder now...");
								File.Copy(szLocalPath + @"\" + szCurrLine[0], szLocalPatchDir + @"\" + szCurrLine[0]);
								File.Delete(szLocalPath + @"\" + szCurrLine[0]);
									
								if(szCurrLine[1] == "Template")
									clsGlobalSetting.bTemplate = true;

								//CompressionMode.Decompress
								if(szCurrLine[0].IndexOf(".gz")!=-1)
								{
									Thread.Sleep(25);
									UpdateLabelText("extracting file " + szCurrLine[0]);
									string szMergedFile = szLocalPatchDir + @"\" + szCurrLine[0];
									clsMessageComposer.DecompressedGZFile(szMergedFile,szMergedFile.Remove(szMergedFile.Length - 3));
									File.Delete(szLocalPatchDir + @"\" + szCurrLine[0]);
								}
								// update or write new log file
								if(bNeedCreateNewFile)
								{
									szPatcherFile = File.ReadAllLines(szLocalPatchDir + @"\patch.dat");
									string[] szPatcherFiles = new string[szPatcherFile.Length + 1];
									for (int x = 0; x < szPatcherFile.Length; x++ )
									{
										szPatcherFiles[x]= szPatcherFile[x];
									}
									szPatcherFiles[szPatcherFile.Length] = szCurr;
									File.WriteAllLines(szLocalPatchDir + @"\patch.dat", szPatcherFiles);
								}
								else
								{
									string[] szWrittenLine = new string[szPatcherFile.Length];
									for (int j = 0; j < szPatcherFile.Length; j++ )
									{
										szWrittenLine[j] = szPatcherFile[j];
									}
									szWrittenLine[iLogLine] = szCurr;
									File.WriteAllLines(szLocalPatchDir + @"\patch.dat", szWrittenLine);
								}

								Thread.Sleep(25);
								string szNewFileName = szCurrLine[0].Replace(".gz", "");
								if(szNewFileName == "OLTPatcher.exe")
								{
									UpdateLabelText("copying file " + szNewFileName);
									File.Delete(szNewFileName);
									if(!File.Exists(szNewFileName))
									{										
										File.Copy(szLocalPatchDir + @"\" + szCurrLine[0].Replace(".gz", ""), szNewFileName);
										File.Delete(szLocalPatchDir + @"\" + szCurrLine[0].Replace(".gz", ""));
									}
								}
								else
								{									
									StreamWriter PatcherLogStream = new StreamWriter(szLocalPath + @"\patcher.txt",true);
									PatcherLogStream.BaseStream.Seek(0, System.IO.SeekOrigin.End);
									PatcherLogStream.WriteLine(szCurr);
									PatcherLogStream.Close();
								}

								// Downloading any of these three files makes the launcher close
								// and restart through the patcher.
								if(szNewFileName == "OLTLauncher.exe")
									bLauncherUpdate = true;
								if(szNewFileName == "CommDLL.dll")
									bCommDLLUpdate = true;
								if(szNewFileName == "OLTLauncher.exe.config")
									bConfigUpdate = true;							
							}
						}
						// Reset so each server line starts out assumed new until a local match is
						// found.
						bNeedCreateNewFile = true;
					}

					// The server list replaces the local copy, which becomes the baseline for the
					// next launch's comparison.
					File.Delete(szLocalPatchDir + @"\patch.dat");
					File.Copy(szLocalPath + @"\patch.dat", szLocalPatchDir + @"\patch.dat");
				}
			}
			catch(Exception ex)
			{
				if(reader != null)
					reader.Close();
				UpdateLabelText(ex.Message);
				return;
			}

			// CommDLL is stopped and its module freed before the form is closed on the UI thread,
			// and FormClosing then starts the patcher with "RunLauncher".
			if(bLauncherUpdate || bCommDLLUpdate || bConfigUpdate)
			{
				Thread.Sleep(25);
				UpdateLabelText("Updating files while Launcher will be restarted...");	
				try
				{	
					clsServiceDll.StopServices();
					Thread.Sleep(750);				
					IntPtr module = clsServiceDll.GetModuleHandle("Bin\\CommDLL.dll");
					clsServiceDll.FreeLibrary(module);
					Thread.Sleep(750);
				}
				catch(Exception ex)
				{
					MessageBox.Show(ex.Message);
				}
				Invoke(new MethodInvoker(Close));
			}
			else if(bThereIsUpdate)
			{
				Thread.Sleep(25);
				UpdateLabelText("Please wait while the system, writing updated files...");	
				ProcessStartInfo ExteStart = new ProcessStartInfo();
				ExteStart.FileName = @"OLTPatcher.exe";
				ExteStart.WorkingDirectory = Environment.CurrentDirectory;
				ExteStart.Arguments = "NonLauncher";
				Thread.Sleep(25);
				Process.Start(ExteStart);
			}
			else
			{
				// A patcher.txt left over from an earlier run also starts the patcher.
				if(File.Exists("patcher.txt"))
				{
					Thread.Sleep(25);
					UpdateLabelText("Please wait while the system, writing updated files...");	
					ProcessStartInfo ExteStart = new ProcessStartInfo();
					ExteStart.FileName = @"OLTPatcher.exe";
					ExteStart.WorkingDirectory = Environment.CurrentDirectory;
					ExteStart.Arguments = "NonLauncher";
					Thread.Sleep(25);
					Process.Start(ExteStart);
				}
			}

			// Marks the launcher ready, then enables the fields on the UI thread.
			Thread.Sleep(150);
			bOkayStart = true;
			this.BeginInvoke(new DelegateChangeEnabledControl(ChangeEnabledControlMethod));
			UpdateLabelText("Application is updated, you may start the application now ...");	
		}
		/// <summary>
		/// Runs on the UI thread, so the form is unresponsive while it waits for the login reply.
		/// </summary>
		private void SubmitToServer()
		{
			ASCIIEncoding encoding= new ASCIIEncoding();			

			Byte[] packetToReceive	= null;
			Byte bRet				= 0;

			// The same setting used for the connection is sent as a one-byte server slot and
			// written into Session.txt.
			byte bSrvSlot=Convert.ToByte(ConfigurationManager.AppSettings["SelectedConnection"]);
			string szUserAppType= "WWxy";
			if (txtUserID.Text.Length < 1 || txtPsw.Text.Length < 1)
			{
				MessageBox.Show("User ID or Password can not be empty, please type your user id and password correctly");
				return;
			}
			
			// Single quotes in the user ID are escaped with a backslash; the password is sent as
			// typed.
			Byte[] packetToSend = clsMessageComposer.msgLoginToLB(txtUserID.Text.Trim().Replace("'","\\'"), txtPsw.Text, szUserAppType, bSrvSlot);
			clsServiceDll.SendPacketToServer(packetToSend,(uint)packetToSend.Length);

			// A disconnect or time-out closes the launcher without setting bAppStarted, so
			// Bin\Main.exe is not started.
			bRet = clsMessageComposer.WaitForExpectedIncomingData((int)MESSAGE.LOGIN_RESPONSE,ref packetToReceive);
			//Disconnected From LB
			if(bRet==(int)MESSAGE.DISCONNECT_PREPARE)
			{
				MessageBox.Show("Disconnected From LB");
				Close();
				return;
			}	
			//Request Time Out
			else if(bRet==(int)MESSAGE.REQUEST_TIME_OUT)
			{
				MessageBox.Show("Request Time Out...");
				Close();
				return;
			}

			// Byte 6 '0' means failure; otherwise byte 7 holds a result letter, mapped below to a
			// message.
			char cRet = (char)packetToReceive[6];
			if(cRet == '0')
			{
				MessageBox.Show("Failed Login");
				return;
			}
			else
				cRet = (char)packetToReceive[7];
			
			if(cRet=='A')
				MessageBox.Show("Failed Server (no server ready) ");
			else if(cRet == 'B')
				MessageBox.Show("Wrong Password or User ID");
			else if(cRet == 'C')
				MessageBox.Show("Already Connected");
			else if(cRet == 'D')
				MessageBox.Show("Not Allow to Connect");
			else if (cRet == 'E')
				MessageBox.Show("Please Try again");
			else if(cRet == 'F')
				MessageBox.Show("Invalid client version");
			else if (cRet == 'G')
				MessageBox.Show("Server in Maintenance");
			else if (cRet == 'H')
				MessageBox.Show("Unregistered ip Address");
			else if (cRet == 'I')
				MessageBox.Show("User ID is Locked");

			// Every result except LR_ACCEPT stops here, leaving the user on the login screen.
			if(cRet!=(int)LOGIN_RESPONSE.LR_ACCEPT)
				return;
			// Bytes 19–34 are read as ASCII with padding NULs removed; bytes 35–38 are reversed
			// before BitConverter, so they are read big-endian on a little-endian machine: 00 00
			// 01 2C gives 300.
			String szDBLocation = encoding.GetString(packetToReceive,  19, 16);
			szDBLocation = szDBLocation.Replace("\0", "");

			Byte[] btBuffTemp = new Byte[4];
			System.Buffer.BlockCopy(packetToReceive,35,btBuffTemp,0, btBuffTemp.Length);
			Array.Reverse(btBuffTemp);
			int iBodyLen = BitConverter.ToInt32(btBuffTemp,  0);
				
			try
			{
				// Writes one line to Session.txt in the current directory: "IPCONFIG", location,
				// length, "1.01", slot, user ID, password and template flag, each separated by
				// '|'.
				FileInfo txtSessionFile  = new FileInfo("Session.txt");
				StreamWriter SessionFileStream = txtSessionFile.CreateText(); 
			
				string szTemplate;
				if (clsGlobalSetting.bTemplate)
					szTemplate = "1";
				else
					szTemplate = "0";

				string szIP = ("IPCONFIG|" + 
					szDBLocation + 
					"|" + 
					iBodyLen.ToString() + 
					"|1.01|" + 
					ConfigurationManager.AppSettings["SelectedConnection"] + 
					"|" + 
					txtUserID.Text.Trim().Replace("'","\\'") +
					"|" + 
					txtPsw.Text +
					"|" + 
					szTemplate);

				SessionFileStream.WriteLine(szIP);
				SessionFileStream.Close(); 
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message);
			}

			// The same stop-and-free step as the update path, done before the form closes.
			try
			{				
				clsServiceDll.StopServices();
				Thread.Sleep(750);				
				IntPtr module = clsServiceDll.GetModuleHandle("Bin\\CommDLL.dll");
				clsServiceDll.FreeLibrary(module);
				Thread.Sleep(750);
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message);
			}

			// Makes FormClosing start Bin\Main.exe as the form closes.
			this.bAppStarted = true;
			Close();
		}

		/// <summary>
		/// Runs for every close path; aborts the worker first, then starts the patcher and/or
		/// Bin\Main.exe according to the flags.
		/// </summary>
		private void frmLauncher_WW_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			if(_UpdateThread != null)
			{
				_UpdateThread.Abort();

				if(bLauncherUpdate || bCommDLLUpdate || bConfigUpdate)
				{
					ProcessStartInfo ExteStart = new ProcessStartInfo();
					ExteStart.FileName = @"OLTPatcher.exe";
					ExteStart.WorkingDirectory = Environment.CurrentDirectory;
					ExteStart.Arguments = "RunLauncher";
					Process.Start(ExteStart);
				}
				if(this.bAppStarted)
				{
					string szExeDir = @"Bin\Main.exe";
					Process p = new Process();
					p.StartInfo.FileName = szExeDir;
					p.Start();		
				}
			}
		}

		/// <summary>
		/// Enter in the password box submits, the same as the login button.
		/// </summary>
		private void txtPsw_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if(e.KeyCode == Keys.Return)
			{
				if(bOkayStart)
					SubmitToServer();
				else
					MessageBox.Show("Application Not Ready !");	
			}
		}

		/// <summary>
		/// Plays the hover, press and release images in sequence, then tries to log in; since it
		/// uses picLogin directly, the Alt+L handler can call it with null arguments.
		/// </summary>
		private void picLogin_Click(object sender, System.EventArgs e)
		{
			picLogin_MouseHover(picLogin, null);
			picLogin_MouseDown(picLogin, null);
			picLogin_MouseLeave(picLogin, null);
			if(bOkayStart)
				SubmitToServer();
			else
				MessageBox.Show("Application Not Ready !");			
		}

		/// <summary>
		/// Builds the resource name from the sender's Tag: "WWLogin" gives
		/// "OLTLauncher.Resources.WWLogin-B.png"; suffix B is used for hover, C for press and A for
		/// leave, for all three picture boxes.
		/// </summary>
		private void picLogin_MouseHover(object sender, EventArgs e)
		{
			Stream fileStream = thisExe.GetManifestResourceStream("OLTLauncher.Resources." +
				(sender as PictureBox).Tag + "-B.png");
			(sender as PictureBox).Image = Image.FromStream(fileStream);
		}

		private void picLogin_MouseLeave(object sender, EventArgs e)
		{
			Stream fileStream = thisExe.GetManifestResourceStream("OLTLauncher.Resources." +
				(sender as PictureBox).Tag + "-A.png");
			(sender as PictureBox).Image = Image.FromStream(fileStream);
		}

		private void picLogin_MouseDown(object sender, MouseEventArgs e)
		{
			Stream fileStream = thisExe.GetManifestResourceStream("OLTLauncher.Resources." +
				(sender as PictureBox).Tag + "-C.png");
			(sender as PictureBox).Image = Image.FromStream(fileStream);
		}

		private void picSetup_Click(object sender, EventArgs e)
		{
		}

		private void picSet_Click(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Tears down the worker and services, reloads the address from config, reopens the socket,
		/// restarts services and runs the whole update again; ConfigForm calls it.
		/// </summary>
		private void picRestart_Click(object sender, EventArgs e)
		{
			if(_UpdateThread != null)
			{
				_UpdateThread.Abort();
			}
			clsServiceDll.StopServices();
			bOkayStart = false;
			
			clsGlobalSetting.SetSzIpAddress(ConfigurationManager.AppSettings["SelectedConnection"],
				ref szIPAddress, ref iPort, ref szIPAddressBackup, ref iPortBackup);
			clsGlobalSetting.OpenSocket(szIPAddress, iPort, szIPAddressBackup, iPortBackup);

			Thread.Sleep(500);
			UpdateLabelText("Restarting Server...");
			clsServiceDll.StartServices();
			clsGlobalSetting.OpenSocket(szIPAddress, iPort, szIPAddressBackup, iPortBackup);

			_UpdateThread = new Thread(new ThreadStart(StartingUpdate));
			_UpdateThread.Start();
		}

		/// <summary>
		/// Shows the connection setup modally; a restart request it leaves in
		/// clsGlobalSetting.bRestart is consumed here.
		/// </summary>
		private void ConfigForm()
		{
			frmConnSetup_FZ frmCS= new frmConnSetup_FZ();
			frmCS.ShowDialog();
			frmCS.Dispose();
			if (clsGlobalSetting.bRestart)
			{
				clsGlobalSetting.bRestart = false;
				picRestart_Click(null, null);
			}
		}

		/// <summary>
		/// KeyPreview is on, so these shortcuts work whichever control has focus: Esc asks to
		/// close, Alt+L logs in, Alt+C opens the setup.
		/// </summary>
		private void frmLauncher_WW_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Escape)
			{
				picClose_Click(picClose, null);
			}
			else if (e.Alt & e.KeyCode == Keys.L)
			{
				picLogin_Click(null, null);
			}
			else if (e.Alt & e.KeyCode == Keys.C)
			{
				ConfigForm();
			}
		}

		/// <summary>
		/// The default button is No, so pressing Enter on the prompt keeps the launcher open.
		/// </summary>
		private void picClose_Click(object sender, EventArgs e)
		{
			if (MessageBox.Show("Do you want to close this application?",
			    "Confirmation", MessageBoxButtons.YesNo, MessageBoxIcon.Question,
			    MessageBoxDefaultButton.Button2) == DialogResult.Yes)
				Close();
		}

		private void picMinimize_Click(object sender, EventArgs e)
		{
			WindowState = FormWindowState.Minimized; 
		}

		private void label2_Click(object sender, EventArgs e)
		{
			ConfigForm();
		}

		private void label2_MouseHover(object sender, EventArgs e)
		{
			this.label2.ForeColor = Color.ForestGreen;
		}

		private void label2_MouseLeave(object sender, EventArgs e)
		{
			// Restores the designer's red after the green hover colour.
			this.label2.ForeColor = Color.FromArgb(195, 36, 42);
		}

		/// <summary>
		/// Follows the comparison in StartingUpdate without downloading and adds field 4 of every
		/// file it would fetch. Example: server "X=5", "a.gz|T|D|7|1200", "b|T|D|1|300" against
		/// local "X=3", "a.gz|T|D|6|1000", "b|T|D|1|300" totals 1200.
		/// </summary>
		private int CalculateTotalSize()
		{
			string szCurrDirectory = Environment.CurrentDirectory;
			string[] szCurrLine = null;
			string[] szLogFile = File.ReadAllLines(szCurrDirectory + @"\patch.dat");
			
			int iTotalSize = 0;

			// With a local list, equal first-line values return 0, since nothing will be
			// downloaded.
			if(File.Exists(szCurrDirectory + @"\Patch\patch.dat"))
			{
				string[] szReadLine = null;
				string[] szPatcherFile = File.ReadAllLines(szCurrDirectory + @"\Patch\patch.dat");

				int iLogLine = 0;
				bool bNeedCreateNewFile = true;
				bool bUseLogFile = true;

				for (int i = 0; i < szLogFile.Length; i++ )
				{
					string szCurr = szLogFile[i];
					szCurrLine = szCurr.Split('|');

					if(bUseLogFile)
					{
						string szPatch = szPatcherFile[iLogLine];

						szCurrLine = szCurr.Split('=');

						szReadLine = szPatch.Split('=');

						if(szCurrLine.Length > 1 && szReadLine.Length > 1)
						{
							if(szCurrLine[1] != szReadLine[1])
							{
								bUseLogFile = false;
								continue;
							}
							else
							{
								return iTotalSize;
							}
						}
					}

					for (int a = 1; a < szPatcherFile.Length; a++ )
					{
						string szLog = szPatcherFile[a];
						szReadLine = szLog.Split('|');
						szCurrLine = szCurr.Split('|');

						// An empty entry, as left by an interrupted first run, ends the search and
						// the file counts as new.
						if(szReadLine[0] == "")
						{
							bNeedCreateNewFile = true;
							break;
						}
						if(szCurrLine[0] == szReadLine[0])
						{
							bNeedCreateNewFile = false;
							if(szCurrLine[3] != szReadLine[3])
								iTotalSize += int.Parse(szCurrLine[4]);
							break;
						}
					}
					
					if(bNeedCreateNewFile)// new file
					{
						iTotalSize += int.Parse(szCurrLine[4]);
					}
					bNeedCreateNewFile = true;
				}
			}
			else
			{				
				// Without a local list every file after the first line is counted, matching the
				// first-run download.
				for (int i = 1; i < szLogFile.Length; i++ )
				{
					string szCurr = szLogFile[i];
					szCurrLine = szCurr.Split('|');

					iTotalSize += int.Parse(szCurrLine[4]);
				}
			}
			return iTotalSize;
		}
	}
}
