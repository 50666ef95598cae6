/*
 * Upgrades stored settings according to the first command-line argument. "2.0.10" adds a new entry
 * to NstConfig.xml. "3.2.10" loads the old nsTool.dat and, if an upgrade is needed, rebuilds
 * NSTData.xml, converts nst.config when it exists, and deletes the old 3.2.10 folder. Any other or
 * missing argument does nothing, and any exception is only logged.
 */
using System;
using System.IO;
using LogUtility;

namespace NSTProfileUpgrader
{
    class Program
    {
        static void Main(string[] args)
        {
            NSTProfileUpgrader upgrader = new NSTProfileUpgrader();
			try
			{
				string reqVerison = string.Empty;
				string nstdatPath = Path.Combine(SerializeManager.FileHelper.GetNstAppDataPath("", "", false), "3.2.10\\nsTool.dat");
				string nstDataPath = SerializeManager.FileHelper.GetNstAppDataPath("2.0.10", "NSTData.xml", false);
				string nstconfigPath = SerializeManager.FileHelper.GetNstAppDataPath("2.0.10", "NstConfig.xml", false);

				if (args.Length > 0)
				{
					reqVerison = args[0];
				}

				if (reqVerison.Equals("2.0.10"))
				{
					upgrader.UpdateXmlWithNewEntry(nstconfigPath);
				}
				else if (reqVerison.Equals("3.2.10"))
				{
					upgrader.LoadNsToolDatFile(nstdatPath, nstDataPath);
					if (upgrader.IsUpgradeRequried())
					{
						//Create NSTData Xml from XmlInfo.
						upgrader.CreateNSTDataXMLFromXmlInfo();
						string nstConfigPath = Path.Combine(Path.GetDirectoryName(nstdatPath), "nst.config");
						string sNSTConfigPath = Path.Combine(Path.GetDirectoryName(nstDataPath), "NSTConfig.xml");

						// The flag starts true so that a folder with no nst.config is still
						// deleted, while a failed conversion keeps the old files.
						bool converted = true;
						if (File.Exists(nstConfigPath))
						{
							converted = upgrader.CreateNSTConfigXMLFromNSTConfig(nstConfigPath, sNSTConfigPath);
							if (converted)
							{
								upgrader.UpdateNSTConfigData();
							}
						}
						
						string path = Path.GetDirectoryName(nstdatPath);
						if (converted && Directory.Exists(path))
						{
							string[] files = Directory.GetFiles(path);

							foreach (string s in files)
							{
								File.Delete(s);
							}
							// The delete is not recursive, so a subfolder left in the old folder
							// makes it throw, and the error goes to the log.
							Directory.Delete(path);
						}
					}
				}
			}
			catch (Exception ex)
			{
				Logger.WriteLog(ex.Message, "Main");
			}
        }

	}
}
