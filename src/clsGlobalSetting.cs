using System;
using System.Configuration;
using System.Configuration.Internal;
using System.Reflection;

namespace OLTLauncher
{
	public static class clsGlobalSetting
	{
		public static bool bTemplate = false;
		public static bool bRestart = false;
		public static bool bVirtual = false;

		// Address keys by connection code "1" to "4"; each key's port is under the key plus "Port".
		private static string[] szCodes = { "1", "2", "3", "4" };
		private static string[] szKeys = { "MainPublic", "MainPrivate", "MainBackup", "PrivateBackup" };
		// The backup pair of each code: public main and public backup stand in for each other, and
		// so do private main and private backup.
		private static int[] iBackups = { 3, 4, 1, 2 };

		// Mono's configuration system reads the exe configuration once and its RefreshSection does
		// nothing, so what the dialogs save would not be read back before a restart; this one starts
		// Mono's afresh on each RefreshSection, as .NET refreshes the section. .NET keeps its own.
		private class clsRefreshingConfigSystem : IInternalConfigSystem
		{
			private Type typeConfigSystem;
			private IInternalConfigSystem configSystem;

			public clsRefreshingConfigSystem(Type typeConfigSystemParam)
			{
				typeConfigSystem = typeConfigSystemParam;
				RefreshConfig(null);
			}
			public object GetSection(string szConfigKey)
			{
				return configSystem.GetSection(szConfigKey);
			}
			public void RefreshConfig(string szSectionName)
			{
				configSystem = (IInternalConfigSystem)Activator.CreateInstance(typeConfigSystem, true);
			}
			public bool SupportsUserConfig
			{
				get { return configSystem.SupportsUserConfig; }
			}
		}

		static clsGlobalSetting()
		{
			FieldInfo fieldConfigSystem = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static);
			if(Type.GetType("Mono.Runtime") != null && fieldConfigSystem != null)
				fieldConfigSystem.SetValue(null, new clsRefreshingConfigSystem(fieldConfigSystem.GetValue(null).GetType()));
		}

		public static string SafeString(object objValue)
		{
			if(objValue == null)
				return "";
			return objValue.ToString();
		}

		public static int SafeInt(string szValue)
		{
			int iValue;
			if(int.TryParse(szValue, out iValue))
				return iValue;
			return 0;
		}

		// The appSettings key of a connection code's address, with the V suffix when bVirtual;
		// null for a code other than 1 to 4.
		public static string GetAddressKey(int iCode, bool bPort)
		{
			if(iCode < 1 || iCode > 4)
				return null;
			return szKeys[iCode - 1] + (bPort ? "Port" : "") + (bVirtual ? "V" : "");
		}

		public static void SetSzIpAddress(string szCode, ref string szIPAddress, ref int iPort,
			ref string szIPAddressBackup, ref int iPortBackup)
		{
			int iCode = Array.IndexOf(szCodes, szCode) + 1;
			if(iCode == 0)
				return;
			int iBackup = iBackups[iCode - 1];
			szIPAddress = SafeString(ConfigurationManager.AppSettings[GetAddressKey(iCode, false)]);
			iPort = SafeInt(ConfigurationManager.AppSettings[GetAddressKey(iCode, true)]);
			szIPAddressBackup = SafeString(ConfigurationManager.AppSettings[GetAddressKey(iBackup, false)]);
			iPortBackup = SafeInt(ConfigurationManager.AppSettings[GetAddressKey(iBackup, true)]);
		}

		// Saves an address and its port to the exe configuration, as frmSettings saves its choice;
		// a port that is not a number is refused and nothing is saved.
		public static bool SaveAddress(string szKey, string szAddress, string szPortKey, string szPort)
		{
			int iPort;
			if(!int.TryParse(szPort, out iPort))
				return false;
			Configuration configuration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
			KeyValueConfigurationCollection settings = configuration.AppSettings.Settings;
			settings[szKey].Value = szAddress.Trim();
			settings[szPortKey].Value = iPort.ToString();
			configuration.Save(ConfigurationSaveMode.Modified);
			ConfigurationManager.RefreshSection(configuration.AppSettings.SectionInformation.Name);
			return true;
		}

		// Connects to the main address and, when that fails, to the backup; through the saved proxy
		// when UseProxy is "1".
		public static bool OpenSocket(string szIPAddress, int iPort, string szIPAddressBackup, int iPortBackup)
		{
			string szProxyAddress = "";
			int iProxyPort = 0;
			if(ConfigurationManager.AppSettings["UseProxy"] == "1")
			{
				szProxyAddress = SafeString(ConfigurationManager.AppSettings["ProxyAddress"]);
				iProxyPort = SafeInt(ConfigurationManager.AppSettings["ProxyPort"]);
			}
			if(clsServiceDll.ConnectToServer(SafeString(szIPAddress), iPort, szProxyAddress, iProxyPort))
				return true;
			return clsServiceDll.ConnectToServer(SafeString(szIPAddressBackup), iPortBackup, szProxyAddress, iProxyPort);
		}
	}
}
