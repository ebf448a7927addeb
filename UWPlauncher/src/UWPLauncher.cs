/*
 * Maps one command-line switch to a custom URI scheme and asks Windows to open whichever app
 * handles it. Main reads only the first argument. For two switches it first registers a package by
 * family name and waits for that to finish. It then blocks on AppLauncher.LaunchAppAsync. For
 * several schemes the launcher first checks whether a specific package family handles the URI; on
 * a NotSupported answer it opens the volume mixer or a Store product page instead. Any exception,
 * including one raised inside the launch task, ends in the single catch in Main, which prints it.
 */
using System;
using System.Threading.Tasks;
using Windows.Management.Deployment;
using Windows.System;
using System.Diagnostics;

namespace UWPlauncher
{ 
    class Program
    {
        /// <summary>
        /// With no arguments nothing runs and nothing is printed, and arguments after the first are
        /// ignored.
        /// </summary>
        static void Main(string[] args)
        {
            try
            {
                // The package manager is used only by the two branches that register a package
                // before launching.
                PackageManager pm = new PackageManager();
                
                Program p = new Program();
                string param = null;
                if (args.Length != 0)
                {
                    Console.WriteLine("Param: " + args[0]);

                    // ToUpper makes the switch match case-insensitively, so /lgcc and /LgCc select
                    // the same scheme. Each match only sets param, and the single launch happens
                    // after the whole chain.
                    if (args[0].ToUpper() == "/LGCC")
                    {
                        param = "lgcc://";
                    }
                    else if (args[0].ToUpper() == "/DTS")
                    {
                        param = "dtspostprocessing.hpxv1://";
                    }
                    else if (args[0].ToUpper() == "/DTSULTRA")
                    {
                        Console.WriteLine("DTSULTRA");
                        param = "dtspostprocessing.dtsxultra://";
                    }
                    else if (args[0].ToUpper() == "/RTK")
                    {
                        param = "rtkuwp://";
                    }
                    else if (args[0].ToUpper() == "/LGPM")
                    {
                        param = "lgpm://";
                    }
                    else if (args[0].ToUpper() == "/LGCHAT")
                    {
                        param = "lgchatbot://";
                    }
                    else if (args[0].ToUpper() == "/LGSC")
                    {
                        param = "lgsc://";
                    }
                    else if (args[0].ToUpper() == "/LGRM")
                    {
                        // Registers the package by family name, then blocks this thread until the
                        // operation finishes, because Main is synchronous.
                        var deploymentOperation = pm.RegisterPackageByFamilyNameAsync("ReaderMode_3tktd0saefeka", null, 0, null, null);

                        // Register an AsyncOperationWithProgressCompletedHandler
                        // to be called when registration is complete:
                        System.Threading.ManualResetEvent opCompletedEvent =
                           new System.Threading.ManualResetEvent(false);

                        // The handler only signals the event, and the status is read afterwards
                        // from the operation itself. WaitOne must therefore come before the status
                        // checks.
                        deploymentOperation.Completed =
                           (depProgress, status) => { opCompletedEvent.Set(); };
                        opCompletedEvent.WaitOne();

                        if (deploymentOperation.Status == Windows.Foundation.AsyncStatus.Error)
                        {
                            var deploymentResult = deploymentOperation.GetResults();
                            Console.WriteLine("Registration error");
                            Console.WriteLine("Error Code: {0}", deploymentOperation.ErrorCode);
                            Console.WriteLine("Error Text: {0}", deploymentResult.ErrorText);
                        }
                        else if (deploymentOperation.Status == Windows.Foundation.AsyncStatus.Canceled)
                        {
                            Console.WriteLine("Registartion Canceled");
                        }
                        else if (deploymentOperation.Status == Windows.Foundation.AsyncStatus.Completed)
                        {
                            Console.WriteLine("Registartion Completed");
                        }
                        else
                        {
                            Console.WriteLine("Registration Status Unknown");
                        }
                        // param is set whatever the registration status was, so a failed or
                        // canceled registration still leads to a launch attempt.
                        param = "lgrm://";
                    }
                    else if (args[0].ToUpper() == "/LGOSD")
                    {
                        // Uses the same register-and-wait sequence as the branch above, with a
                        // different package family and scheme.
                        var deploymentOperation = pm.RegisterPackageByFamilyNameAsync("osd3_hr09y03dc542j", null, 0, null, null);

                        // Register an AsyncOperationWithProgressCompletedHandler
                        // to be called when registration is complete:
                        System.Threading.ManualResetEvent opCompletedEvent =
                           new System.Threading.ManualResetEvent(false);

                        deploymentOperation.Completed =
                           (depProgress, status) => { opCompletedEvent.Set(); };
                        opCompletedEvent.WaitOne();

                        if (deploymentOperation.Status == Windows.Foundation.AsyncStatus.Error)
                        {
                            var deploymentResult = deploymentOperation.GetResults();
                            Console.WriteLine("Registration error");
                            Console.WriteLine("Error Code: {0}", deploymentOperation.ErrorCode);
                            Console.WriteLine("Error Text: {0}", deploymentResult.ErrorText);
                        }
                        else if (deploymentOperation.Status == Windows.Foundation.AsyncStatus.Canceled)
                        {
                            Console.WriteLine("Registartion Canceled");
                        }
                        else if (deploymentOperation.Status == Windows.Foundation.AsyncStatus.Completed)
                        {
                            Console.WriteLine("Registartion Completed");
                        }
                        else
                        {
                            Console.WriteLine("Registration Status Unknown");
                        }
                        param = "lgosd://";
                    }
                    else if (args[0].ToUpper() == "/MSSAMPLE")
                    {
                        param = "test-launchpage1://";
                    }
                    else
                    {
                        // An unknown switch leaves param null. new Uri then throws
                        // ArgumentNullException, which comes out of Wait inside an
                        // AggregateException and is printed by the catch below.
                        param = null;
                    }

                    // Wait blocks until the launch task ends and rethrows any failure wrapped in
                    // an AggregateException, so the catch below also sees errors from the async
                    // code.
                    p.LaunchAsync(param).Wait();
                }
            }
            catch (Exception e)
            {
                // Printing ToString shows the full exception, including inner exceptions, so
                // errors wrapped by Wait keep their original message.
                Console.WriteLine(e.ToString());
            }
        }
        /// <summary>
        /// Creates a fresh AppLauncher on each call, since the launcher keeps no state between
        /// launches.
        /// </summary>
        public async Task LaunchAsync(string param)
        {
            await new AppLauncher().LaunchAppAsync(param);
        }
    }

    /// <summary>
    /// Opens a URI through the Windows launcher, giving some schemes a per-package support check
    /// and a fallback action.
    /// </summary>
    class AppLauncher
    {
        /// <summary>
        /// Returns the first process whose name matches, or null when none is running. The loop
        /// body returns on its first pass, so the loop only checks index zero.
        /// </summary>
        private static Process IsExistProcess(string processName)
        {
            Process[] processes = Process.GetProcessesByName(processName);
            for (int i = 0; i < processes.Length; i++)
            {
                return processes[i];
            }
            return null;
        }
        public async Task LaunchAppAsync(string uriStr)
        {
            // Parsing happens before any branch, so a null or malformed string throws here and
            // nothing is launched.
            var u = new Uri(uriStr);
            var options = new Windows.System.LauncherOptions();
            // False means the launch is not treated as coming from untrusted content, so no
            // warning prompt is requested.
            options.TreatAsUntrusted = false;

            // CompareTo returning 0 means the strings are equal. The exact scheme strings come
            // from Main, so each branch matches only its own switch.
            if (uriStr.CompareTo("dtspostprocessing.hpxv1://")==0)
            {
                Console.WriteLine(uriStr);
                // Asks whether the named package family can handle this URI. A NotSupported
                // answer, for example when that package is absent, opens the volume mixer instead
                // of launching.
                var status = await Windows.System.Launcher.QueryUriSupportAsync(u, LaunchQuerySupportType.Uri, "DTSInc.51789B84BE3D7_t5j2fzbtdg37r");
                if (status == LaunchQuerySupportStatus.NotSupported)
                {
                    Console.WriteLine("LaunchQuerySupportStatus : " + status.ToString());
                    Process.Start("SndVol.exe");
                }
                else
                {
                    bool success = await Windows.System.Launcher.LaunchUriAsync(u, options);
                    if (!success)
                    {
                        Console.WriteLine("Launch failed");
                    }
                }
            }
            else if (uriStr.CompareTo("dtspostprocessing.dtsxultra://")==0)
            {
                Console.WriteLine(uriStr);
                // Runs the same check as the branch above, against a different package family.
                var status = await Windows.System.Launcher.QueryUriSupportAsync(u, LaunchQuerySupportType.Uri, "DTSInc.DTSXUltra_t5j2fzbtdg37r");
                if (status == LaunchQuerySupportStatus.NotSupported)
                {
                    Console.WriteLine("LaunchQuerySupportStatus : " + status.ToString());
                    Process.Start("SndVol.exe");
                }
                else
                {
                    bool success = await Windows.System.Launcher.LaunchUriAsync(u, options);
                    if (!success)
                    {
                        Console.WriteLine("Launch failed");
                    }
                    else
                    {
                        // Only this branch prints the result after a successful launch.
                        Console.WriteLine("[RESULT]: {0}", success.ToString());
                    }

                }
            }
            else if (uriStr.CompareTo("lgcc://")==0)
            {
                Console.WriteLine(uriStr);
                var status = await Windows.System.Launcher.QueryUriSupportAsync(u, LaunchQuerySupportType.Uri, "RalleFen.LGControlCenter_cfnzzhwkr8z5w");
                if (status == LaunchQuerySupportStatus.NotSupported)
                {
                    // Process.Start is given a Store URI rather than an executable, so the Store
                    // product page for the missing app opens.
                    Process.Start("ms-windows-store://pdp/?productid=9PKXKX0241S3");
                    Console.WriteLine("LaunchQuerySupportStatus : " + status.ToString());
                }
                else
                {
                    bool success = await Windows.System.Launcher.LaunchUriAsync(u, options);
                    if (!success)
                    {
                        Console.WriteLine("Launch failed");
                    }
                }
            }
            else if (uriStr.CompareTo("lgsc://")==0)
            {
                // The launch is skipped entirely, with no output, while a process with this name
                // is already running.
                if (IsExistProcess("LGUWPService") == null)
                {
                    Console.WriteLine(uriStr);
                    var status = await Windows.System.Launcher.QueryUriSupportAsync(u, LaunchQuerySupportType.Uri, "RalleFen.317580FB9E72B_cfnzzhwkr8z5w");
                    if (status == LaunchQuerySupportStatus.NotSupported)
                    {
                        Process.Start("ms-windows-store://pdp/?productid=9P3MRPQ4M3RD");
                        Console.WriteLine("LaunchQuerySupportStatus : " + status.ToString());
                    }
                    else
                    {

                        bool success = await Windows.System.Launcher.LaunchUriAsync(u, options);
                        if (!success)
                        {
                            Console.WriteLine("Launch failed");
                        }
                    }
                }

            }
            else if (uriStr.CompareTo("rtkuwp://")==0)
            {
                Console.WriteLine(uriStr);
                // Falls back to the volume mixer when the named package cannot handle the URI.
                var status = await Windows.System.Launcher.QueryUriSupportAsync(u, LaunchQuerySupportType.Uri, "RealtekSemiconductorCorp.RealtekAudioControl_dt26b99r8h8gj");
                if (status == LaunchQuerySupportStatus.NotSupported)
                {
                    Console.WriteLine("LaunchQuerySupportStatus : " + status.ToString());
                    Process.Start("SndVol.exe");
                }
                else
                {
                    bool success = await Windows.System.Launcher.LaunchUriAsync(u, options);
                    if (!success)
                    {
                        Console.WriteLine("Launch failed");
                    }
                }
            }
            else
            {
            
                // Schemes without a package check, namely those for /LGPM, /LGCHAT, /LGRM, /LGOSD
                // and /MSSAMPLE, are launched directly. The result only decides whether a failure
                // is printed.
                Console.WriteLine(uriStr);
                var success = await Windows.System.Launcher.LaunchUriAsync(u, options);               
                if (!success)
                {
                    Console.WriteLine("Launch failed");
                }
            }
        }
    }
}
