using System.Diagnostics;

namespace Tests;

/// <summary>Runs the built programs as the README starts them, on a package store folder of the test's own.</summary>
internal static class Programs
{
    private static readonly string Output = Path.TrimEndingDirectorySeparator(AppContext.BaseDirectory);
    private static readonly string Configuration = Path.GetFileName(Path.GetDirectoryName(Output)!);
    private static readonly string Root = Path.GetFullPath(Path.Combine(Output, "..", "..", "..", ".."));

    internal static readonly string Uninstaller =
        Path.Combine(Root, "RMUWPUninstaller", "bin", Configuration, "net10.0", "RMUWPUninstaller.dll");
    internal static readonly string Launcher =
        Path.Combine(Root, "UWPlauncher", "bin", Configuration, "net48", "UWPlauncher.exe");

    /// <summary>A new store holding each (path, schemes) file, such as ("installed/A_x", "a").</summary>
    internal static string NewStore(params (string Path, string Schemes)[] packages)
    {
        string store = Directory.CreateTempSubdirectory("store").FullName;
        foreach (var package in packages)
        {
            AddPackage(store, package.Path, package.Schemes);
        }
        return store;
    }

    internal static void AddPackage(string store, string path, string schemes)
    {
        string file = Path.Combine(store, path);
        Directory.CreateDirectory(Path.GetDirectoryName(file)!);
        File.WriteAllText(file, schemes + "\n");
    }

    internal static string[] Launched(string store)
    {
        string log = Path.Combine(store, "launched.log");
        return File.Exists(log) ? File.ReadAllLines(log) : [];
    }

    /// <summary>Runs the command to its end and returns the lines it printed.</summary>
    internal static string[] Run(string store, string command, params string[] args)
    {
        var start = new ProcessStartInfo(command, args) { RedirectStandardOutput = true };
        start.Environment["PACKAGE_STORE"] = store;
        start.Environment["PSModulePath"] = Path.Combine(Root, "stubs", "modules");
        start.Environment["PATH"] = Path.Combine(Root, "stubs", "bin") + Path.PathSeparator + start.Environment["PATH"];
        using var process = Process.Start(start)!;
        // Read to the end: a program that the launcher starts shares its output, so this waits for it too.
        string output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        return output.Split('\n', StringSplitOptions.RemoveEmptyEntries);
    }

    internal static string[] Launch(string store, params string[] args) => Run(store, "mono", [Launcher, .. args]);
}
