// Stand-in for the Windows Runtime (Windows.Foundation, Windows.Management.Deployment, Windows.System),
// which is part of Windows itself. Only the members that UWPlauncher calls. It works on the package
// store folder named by the environment variable PACKAGE_STORE: installed/<PackageFamilyName> and
// staged/<PackageFamilyName> are text files listing, one a line, the URI schemes that the package handles;
// launched.log gets a line "<link> <family>" for each launch.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Windows.Foundation;

namespace Windows.Foundation
{
    public enum AsyncStatus
    {
        Started,
        Completed,
        Canceled,
        Error
    }

    public delegate void AsyncOperationWithProgressCompletedHandler<TResult, TProgress>(
        AsyncOperationWithProgress<TResult, TProgress> asyncInfo, AsyncStatus asyncStatus);

    /// <summary>
    /// An operation that has ended by the time it is handed out; a Completed handler set afterwards is
    /// called at once, as the Windows Runtime does for a finished operation.
    /// </summary>
    public sealed class AsyncOperationWithProgress<TResult, TProgress>
    {
        private readonly TResult results;

        internal AsyncOperationWithProgress(AsyncStatus status, TResult results, Exception errorCode)
        {
            Status = status;
            this.results = results;
            ErrorCode = errorCode;
        }

        public AsyncStatus Status { get; }

        public Exception ErrorCode { get; }

        public AsyncOperationWithProgressCompletedHandler<TResult, TProgress> Completed
        {
            set { value(this, Status); }
        }

        public TResult GetResults()
        {
            return results;
        }
    }
}

namespace Windows.Management.Deployment
{
    public enum DeploymentOptions
    {
        None = 0
    }

    public sealed class PackageVolume
    {
    }

    public struct DeploymentProgress
    {
    }

    public sealed class DeploymentResult
    {
        internal DeploymentResult(string errorText)
        {
            ErrorText = errorText;
        }

        public string ErrorText { get; }
    }

    public sealed class PackageManager
    {
        // ERROR_INSTALL_PACKAGE_NOT_FOUND
        private const int PackageNotFound = unchecked((int)0x80073CF1);

        /// <summary>
        /// Moves a staged package to installed/; an installed one is left as it is. Any other family ends
        /// in Error.
        /// </summary>
        public AsyncOperationWithProgress<DeploymentResult, DeploymentProgress> RegisterPackageByFamilyNameAsync(
            string mainPackageFamilyName, IEnumerable<string> dependencyPackageFamilyNames,
            DeploymentOptions deploymentOptions, PackageVolume appDataVolume, IEnumerable<string> optionalPackageFamilyNames)
        {
            string store = Environment.GetEnvironmentVariable("PACKAGE_STORE");
            string staged = Path.Combine(store, "staged", mainPackageFamilyName);
            string installed = Path.Combine(store, "installed", mainPackageFamilyName);
            if (File.Exists(staged))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(installed));
                File.Move(staged, installed);
            }
            if (File.Exists(installed))
            {
                return new AsyncOperationWithProgress<DeploymentResult, DeploymentProgress>(
                    AsyncStatus.Completed, new DeploymentResult(""), null);
            }
            string errorText = "Package " + mainPackageFamilyName + " is neither staged nor installed.";
            return new AsyncOperationWithProgress<DeploymentResult, DeploymentProgress>(
                AsyncStatus.Error, new DeploymentResult(errorText), new COMException(errorText, PackageNotFound));
        }
    }
}

namespace Windows.System
{
    public enum LaunchQuerySupportType
    {
        Uri
    }

    public enum LaunchQuerySupportStatus
    {
        Available,
        NotSupported
    }

    public sealed class LauncherOptions
    {
        public bool TreatAsUntrusted { get; set; }
    }

    public static class Launcher
    {
        /// <summary>
        /// Available when the installed package of this family lists the link's scheme.
        /// </summary>
        public static Task<LaunchQuerySupportStatus> QueryUriSupportAsync(
            Uri uri, LaunchQuerySupportType launchQuerySupportType, string packageFamilyName)
        {
            string file = Path.Combine(Environment.GetEnvironmentVariable("PACKAGE_STORE"), "installed", packageFamilyName);
            bool handles = File.Exists(file) && Handles(file, uri);
            return Task.FromResult(handles ? LaunchQuerySupportStatus.Available : LaunchQuerySupportStatus.NotSupported);
        }

        /// <summary>
        /// Hands the link to the first installed package that lists its scheme, and logs the launch.
        /// </summary>
        public static Task<bool> LaunchUriAsync(Uri uri, LauncherOptions options)
        {
            string store = Environment.GetEnvironmentVariable("PACKAGE_STORE");
            string installed = Path.Combine(store, "installed");
            string handler = Directory.Exists(installed)
                ? Directory.GetFiles(installed).OrderBy(f => f, StringComparer.Ordinal).FirstOrDefault(f => Handles(f, uri))
                : null;
            if (handler != null)
            {
                File.AppendAllText(Path.Combine(store, "launched.log"),
                    uri.OriginalString + " " + Path.GetFileName(handler) + Environment.NewLine);
            }
            return Task.FromResult(handler != null);
        }

        private static bool Handles(string packageFile, Uri uri)
        {
            return File.ReadLines(packageFile).Any(line => string.Equals(line.Trim(), uri.Scheme, StringComparison.OrdinalIgnoreCase));
        }
    }
}
