using System;
using System.IO;
using System.Linq;
using System.Text;


namespace MireRex.SSMSTools2019.SetupActions
{
  public class CustomActions
  {
    private static readonly string SSMS_EXTENSIONS_X32_PATH = "{0}Program Files (x86)\\Microsoft SQL Server Management Studio 18\\Common7\\IDE\\Extensions";
    private static readonly string SSMS_EXTENSIONS_X64_PATH = "{0}Program Files\\Microsoft SQL Server Management Studio 18\\Common7\\IDE\\Extensions";
    private static readonly string VSIX_MANIFEST_FILE_NAME = "extension.vsixmanifest";
    private static readonly string PACKAGE_DEFINITION_FILE_NAME = "MireRex.SSMSTools2019.pkgdef";

    private static readonly string VSIX_MANIFEST = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<Vsix xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" Version=\"1.0.0\" xmlns=\"http://schemas.microsoft.com/developer/vsx-schema/2010\">\r\n    <Identifier Id=\"f9b554d9-2606-4227-b8b0-e144dbf6a029\">\r\n        <Name>MireRex(r) - SSMS Tools 2019</Name>\r\n        <Author>MireRex(r)</Author>\r\n        <Version>1.0</Version>\r\n        <Description xml:space=\"preserve\">Tools for SQL Server Management Studio 2019</Description>\r\n        <Locale>1033</Locale>\r\n        <InstalledByMsi>true</InstalledByMsi>\r\n        <SupportedProducts>\r\n          <IsolatedShell Version=\"1.0\">ssms</IsolatedShell>\r\n        </SupportedProducts>\r\n        <SupportedFrameworkRuntimeEdition MinVersion=\"4.6\" MaxVersion=\"4.7\" />\r\n        <SystemComponent>true</SystemComponent>\r\n    </Identifier>\r\n    <References />\r\n    <Content>\r\n        <VsPackage>MireRex.SSMSTools2019.pkgdef</VsPackage>\r\n    </Content>\r\n</Vsix>\r\n";
    /// <summary>
    /// This part ends inside an open CodeBase string. The assembly directory goes here, and the
    /// second part supplies the closing quote.
    /// </summary>
    private static readonly string PACKAGE_DEFINITION_FIRST_PART = "[$RootKey$\\InstalledProducts\\MireRexPackage]\r\n@=\"#110\"\r\n\"Package\"=\"{61c0339e-a29b-450b-92ef-ca079e5f7eb2}\"\r\n\"PID\"=\"1.0\"\r\n\"ProductDetails\"=\"#112\"\r\n\"LogoID\"=\"#400\"\r\n[$RootKey$\\Packages\\{61c0339e-a29b-450b-92ef-ca079e5f7eb2}]\r\n@=\"MireRexPackage\"\r\n\"InprocServer32\"=\"$WinDir$\\SYSTEM32\\MSCOREE.DLL\"\r\n\"Class\"=\"MireRex.SSMSTools2019.MireRexPackage\"\r\n\"CodeBase\"=\"";
    private static readonly string PACKAGE_DEFINITION_SECOND_PART = "\\MireRex.SSMSTools2019.dll\"\r\n[$RootKey$\\AutoLoadPackages\\{e80ef1cb-6d64-4609-8faa-feacfd3bc89f}]\r\n\"{61c0339e-a29b-450b-92ef-ca079e5f7eb2}\"=dword:00000000\r\n";


    private static void Main(string[] args)
    {
      try
      {
        // A missing argument throws IndexOutOfRangeException, which the catch below swallows.
        // Surrounding spaces are ignored. Any value other than "1" or "2" does nothing.
        // A failed install ends the program with exit code 1, so the setup stops instead of
        // going on without the add-in.
        if (args[0].Trim().Equals("1", StringComparison.InvariantCultureIgnoreCase))
        {
          Environment.ExitCode = InstallPackage() == 1 ? 0 : 1;
        }
        if (args[0].Trim().Equals("2", StringComparison.InvariantCultureIgnoreCase))
        {
          UninstallPackage();
        }
      }
      catch (Exception ex)
      {
      }
    }


    /// <summary>
    /// Install the tools for SQL Server Management Studio 2019 is a custom action in a Windows Setup file
    /// </summary>
    public static uint InstallPackage()
    {
      string strInstallPackagePath = null;

      //*********************************************************************

      try
      {
        // A null path, meaning the studio was not found, makes Directory.Exists return false.
        // CreateDirectory(null) then throws, the catch returns 0, and nothing is written.
        strInstallPackagePath = GetInstallPackagePath();
        if (!Directory.Exists(strInstallPackagePath))
        {
          Directory.CreateDirectory(strInstallPackagePath);
        }

        File.WriteAllText(Path.Combine(strInstallPackagePath, VSIX_MANIFEST_FILE_NAME), VSIX_MANIFEST, Encoding.UTF8);
        // The package definition is written in big-endian UTF-16, while the manifest uses UTF-8.
        // If the assembly directory comes back null, the concatenation inserts nothing, and
        // CodeBase becomes just "\MireRex.SSMSTools2019.dll".
        File.WriteAllText(Path.Combine(strInstallPackagePath, PACKAGE_DEFINITION_FILE_NAME), PACKAGE_DEFINITION_FIRST_PART + GetDLLInstalationPath() + PACKAGE_DEFINITION_SECOND_PART, Encoding.BigEndianUnicode);
      }
      catch (Exception ex)
      {
        //If something fails it returns 0
        return 0;
      }

      // 1 is returned only when both files were written.
      return 1;
    }

    /// <summary>
    /// Uninstall the tools for SQL Server Management Studio 2019 is a custom action in a Windows Setup file
    /// </summary>
    public static uint UninstallPackage()
    {
      string strInstallPackagePath = null;

      //*********************************************************************

      try
      {
        strInstallPackagePath = GetInstallPackagePath();
        if (Directory.Exists(strInstallPackagePath))
        {
          // The delete is recursive and removes every file in the add-in folder, not only the two
          // written by InstallPackage.
          Directory.Delete(strInstallPackagePath, true);
        }
      }
      catch (Exception ex)
      {
        //If something fails it returns "success" 
      }

      // 1 is returned on every path, including when the folder could not be deleted.
      return 1;
    }


    /// <summary>
    /// Iterate over all disks in the user's machine (C:, D:, E:...) and look if SSMS is installed there
    /// If SSMS is installed returns the path to extensions folder in user's machine
    /// Else it returns null
    /// </summary>
    private static string GetInstallPackagePath()
    {
      string strInstallPackagePath = null;
      string[] disks = null;
      int diskIndex = 0;

      //****************************************************************

      try
      {
        //Get logical disks, ex: [C:\], [D:\], [E:\], [F:\]
        disks = System.IO.DriveInfo.GetDrives().Select(item => item.Name).ToArray();

        // Every drive is checked for the x86 location before any drive is checked for the 64-bit
        // one. An x86 install on a later drive therefore wins over a 64-bit install on the first
        // drive.
        while ((diskIndex < disks.Length) && (strInstallPackagePath == null))
        {
          // Drive names such as "C:\" already end with a separator, so "{0}Program Files" yields
          // "C:\Program Files".
          strInstallPackagePath = string.Format(SSMS_EXTENSIONS_X32_PATH, disks[diskIndex]);
          if (!Directory.Exists(strInstallPackagePath))
          {
            strInstallPackagePath = null;
          }

          diskIndex++;
        }

        if (strInstallPackagePath == null)
        {
          diskIndex = 0;

          while ((diskIndex < disks.Length) && (strInstallPackagePath == null))
          {
            strInstallPackagePath = string.Format(SSMS_EXTENSIONS_X64_PATH, disks[diskIndex]);
            if (!Directory.Exists(strInstallPackagePath))
            {
              strInstallPackagePath = null;
            }

            diskIndex++;
          }
        }

        if (strInstallPackagePath != null)
        {
          // Install and uninstall both resolve this same subfolder, so uninstall deletes only this
          // folder and not the whole Extensions folder.
          strInstallPackagePath = $@"{strInstallPackagePath}\MireRex_SSMSTools2019";
        }
      }
      catch (Exception ex)
      {
        //No expected Error
      }


      // Null means no Extensions folder was found on any drive, or enumerating the drives threw.
      return strInstallPackagePath;
    }

    /// <summary>
    /// Get the path where the current dll is in the user's computer
    /// Usually: "Program Files (x86)\Microsoft SQL Server Management Studio 18\Common7\IDE\Extensions\MireRex_SSMSTools2019"
    /// </summary>
    private static string GetDLLInstalationPath()
    {
      string strDLLLocation = null;

      try
      {
        // This is the directory of this assembly's file. The package definition points the studio
        // at the add-in dll in that same directory.
        strDLLLocation = Path.GetDirectoryName(typeof(CustomActions).Assembly.Location);
      }
      catch (Exception ex)
      {
        //No expected Error
      }

      return strDLLLocation;
    }
  }
}
