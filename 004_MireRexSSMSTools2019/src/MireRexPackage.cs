using System;
using System.Runtime.InteropServices;
using System.ComponentModel.Design;
using System.Globalization;
using System.Windows.Forms;
using System.Threading;
using Thread = System.Threading.Thread;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio.PlatformUI.Shell;
using Microsoft.VisualStudio.PlatformUI.Shell.Controls;
using EnvDTE80;
using EnvDTE;

using MireRex.SSMSTools2019.SaveFiles;
using MireRex.SSMSTools2019.Tabs;
using MireRex.SSMSTools2019.Menus;
using MireRex.SSMSTools2019.Regions;

using System.Windows.Media;

namespace MireRex.SSMSTools2019
{
	/// <summary>
	/// This is the class that implements the package exposed by this assembly.
	/// </summary>
	/// <remarks>
	/// <para>
	/// The minimum requirement for a class to be considered a valid package for Visual Studio
	/// is to implement the IVsPackage interface and register itself with the shell.
	/// This package uses the helper classes defined inside the Managed Package Framework (MPF)
	/// to do it: it derives from the Package class that provides the implementation of the
	/// IVsPackage interface and uses the registration attributes defined in the framework to
	/// register itself and its components with the shell. These attributes tell the pkgdef creation
	/// utility what data to put into .pkgdef file.
	/// </para>
	/// </remarks>
	[PackageRegistration(UseManagedResourcesOnly = true)]	
	// This attribute is used to register the informations needed to show the this package
    // in the Help/About dialog of Visual Studio.
    [InstalledProductRegistration("#110", "#112", "1.0", IconResourceID = 400)]
    // The package is loaded automatically in this UI context.
    [ProvideAutoLoad("{E80EF1CB-6D64-4609-8FAA-FEACFD3BC89F}")]
    // This is the GUID of this package.
    [Guid(MireRexPackage.PackageGuidString)]
    public sealed class MireRexPackage : Package
    {
        public const string PackageGuidString = "61c0339e-a29b-450b-92ef-ca079e5f7eb2";

        private DTE2 _applicationObject = null;
        private TabController _tabController = null;
        private RegionController _regionController = null;
        private static WindowConditions _windowConditions = null;
        private static Thread _controlSkipLoadingThread = null;

        public MireRexPackage()
        {
            this.IgnoreWindowsFormsCrossThread();
        }

        protected override void Initialize()
        {
            base.Initialize();

            // The watcher starts before the version check, so the SkipLoading mark is written
            // under the 18.0_IsoShell key even when the add-in then stays inactive.
            _controlSkipLoadingThread = new Thread(ControlSkipLoading);
            _controlSkipLoadingThread.IsBackground = true;
            _controlSkipLoadingThread.Name = "ControlSkipLoadingThread";
            _controlSkipLoadingThread.Start();
            
            _applicationObject = (DTE2)GetService(typeof(DTE));

            if (IsForThisSSMSVersion())
            {
                _windowConditions = new WindowConditions();

                try
                {
                    _windowConditions.Load();
                }
                catch (Exception) { }
                
                MenuController.Initialize(ref _applicationObject, ref _windowConditions, this);
                _tabController = new TabController(ref _applicationObject, ref _windowConditions, this);
                _regionController = new RegionController(ref _applicationObject, this);
            }
        }

        private void ControlSkipLoading()
        {
            bool controlEnded = false;
            string packageKey = null;
            RegistryKey key = null;

            try
            {
                // Full path of this package's own key; the GUID is the same as PackageGuidString
                // and must be kept in step with it.
                packageKey = @"Software\Microsoft\SQL Server Management Studio\18.0_IsoShell\Packages\{61c0339e-a29b-450b-92ef-ca079e5f7eb2}";

                // Each pass makes at most one registry write. The loop ends once a write has been
                // made or the IsoShell key is missing; while SkipLoading already equals 1 it polls
                // again every 2 seconds.
                while (!controlEnded)
                {
                    key = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\SQL Server Management Studio\18.0_IsoShell\Packages", true);

                    if (key != null) //Packages exists
                    {
                        // This probe only checks that the key exists; the handle it returns is not
                        // kept.
                        if (Registry.CurrentUser.OpenSubKey(packageKey) == null) //{61c0339e-a29b-450b-92ef-ca079e5f7eb2} package key does not exist
                        {
                            key = key.CreateSubKey("{61c0339e-a29b-450b-92ef-ca079e5f7eb2}", RegistryKeyPermissionCheck.ReadWriteSubTree);
                            key.SetValue("SkipLoading", 1, RegistryValueKind.DWord);
                            controlEnded = true;
                        }
                        else
                        {
                            key = Registry.CurrentUser.OpenSubKey(packageKey, true);

                            // A value that is not an integer makes GetKeyValue return null, so it
                            // is overwritten with 1 as well.
                            if (GetKeyValue(ref key, "SkipLoading") is null || GetKeyValue(ref key, "SkipLoading") != 1)
                            {
                                key.SetValue("SkipLoading", 1, RegistryValueKind.DWord);
                                controlEnded = true;
                            }
                        }
                    }
                    else
                    {
                        // When Packages is missing, the whole path is built under the IsoShell
                        // key. If that key is also absent, nothing is written and the watcher
                        // stops.
                        key = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\SQL Server Management Studio\18.0_IsoShell", true);

                        if (key != null)
                        {
                            key = key.CreateSubKey("Packages", RegistryKeyPermissionCheck.ReadWriteSubTree);
                            key = key.CreateSubKey("{61c0339e-a29b-450b-92ef-ca079e5f7eb2}", RegistryKeyPermissionCheck.ReadWriteSubTree);
                            key.SetValue("SkipLoading", "00000001", RegistryValueKind.DWord);
                        }
                        controlEnded = true;
                    }

                    key = null;
                    Thread.Sleep(2000);
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Returns null when the value is missing, or when it cannot be cast to int?, for example a
        /// string or QWORD value.
        /// </summary>
        private int? GetKeyValue(ref RegistryKey Key, string ValueName)
        {
            int? returnData = default(int?);

            try
            {
                returnData = (int?)Key.GetValue(ValueName);
            }
            catch (Exception)
            {
                returnData = null;
            }

            return returnData;
        }

        /// <summary>
        /// Activates only for the Management Studio application whose DTE version's first two parts
        /// parse in en-US as at least 2018.0150 and below 2019, for example "2018.0150.18118.0";
        /// any failure means false.
        /// </summary>
        private bool IsForThisSSMSVersion()
        {
            bool returnData = false;
            decimal ssmsVersion = default(decimal);

            try
            {
                try
                {
				    if (_applicationObject.Name.Equals("Microsoft SQL Server Management Studio", StringComparison.InvariantCultureIgnoreCase))
				    {
					    // The first two parts ("2018.0150") in the en-US culture, which keeps '.' as
					    // the decimal separator whatever the user's locale is.
					    ssmsVersion = Convert.ToDecimal(string.Join(".", _applicationObject.Version.Split('.'), 0, 2), new CultureInfo("en-US"));
					    if (ssmsVersion >= 2018.0150M && ssmsVersion < 2019M)
					    {
						    returnData = true;
					    }
				    }
			    }
                catch (Exception) { }
            }
            finally
            {
                GC.ReRegisterForFinalize(ssmsVersion);
            }

            return returnData;
        }

        /// <summary>
        /// Clears the WinForms cross-thread check from a short-lived STA thread. The property is
        /// static, so the setting applies across the whole process.
        /// </summary>
        private void IgnoreWindowsFormsCrossThread()
		{
            try
			{
                Thread newThread = new Thread(() =>
                {
                    System.Windows.Forms.Control.CheckForIllegalCrossThreadCalls = false;
                });
                newThread.SetApartmentState(ApartmentState.STA);
                newThread.Start();
			}
            catch (Exception) { }
		}
    }
}
