using System.Diagnostics;
using Xunit;
using static Tests.Programs;

namespace Tests;

public class LauncherTests
{
    [Theory]
    [InlineData("/LGCC", "RalleFen.LGControlCenter_cfnzzhwkr8z5w", "lgcc", "lgcc://")]
    [InlineData("/DTS", "DTSInc.51789B84BE3D7_t5j2fzbtdg37r", "dtspostprocessing.hpxv1", "dtspostprocessing.hpxv1://")]
    [InlineData("/dtsultra", "DTSInc.DTSXUltra_t5j2fzbtdg37r", "dtspostprocessing.dtsxultra", "[RESULT]: True")]
    [InlineData("/RTK", "RealtekSemiconductorCorp.RealtekAudioControl_dt26b99r8h8gj", "rtkuwp", "rtkuwp://")]
    [InlineData("/LGSC", "RalleFen.317580FB9E72B_cfnzzhwkr8z5w", "lgsc", "lgsc://")]
    public void QueriedLinkIsLaunchedOnceWhenItsPackageHandlesIt(string param, string family, string scheme, string lastLine)
    {
        string store = NewStore(("installed/" + family, scheme));

        Assert.Equal(lastLine, Launch(store, param).Last());
        Assert.Equal([scheme + ":// " + family], Launched(store));
    }

    [Theory]
    [InlineData("/DTS", "dtspostprocessing.hpxv1://")]
    [InlineData("/DTSULTRA", "dtspostprocessing.dtsxultra://")]
    [InlineData("/RTK", "rtkuwp://")]
    public void AudioLinkFallsBackToTheVolumeMixerWhenItsPackageIsMissing(string param, string link)
    {
        string store = NewStore(("installed/Other.App_y", link.TrimEnd(':', '/')));

        Assert.Equal([link, "LaunchQuerySupportStatus : NotSupported"], Launch(store, param).TakeLast(2));
        // The only logged launch is "SndVol.exe", not the link.
        Assert.Equal(["SndVol.exe"], Launched(store));
    }

    [Fact]
    public void CompanionAppIsLeftAloneWhileTheServiceRuns()
    {
        string store = NewStore(("installed/RalleFen.317580FB9E72B_cfnzzhwkr8z5w", "lgsc"));
        // A copy of sleep named LGUWPService keeps a process of that name running for 60 seconds;
        // the finally block kills it and waits so that it does not outlive the test.
        string service = Path.Combine(store, "LGUWPService");
        File.Copy("/bin/sleep", service);
        using var running = Process.Start(service, "60");
        try
        {
            Assert.Equal(["Param: /LGSC"], Launch(store, "/LGSC"));
            Assert.Empty(Launched(store));
        }
        finally
        {
            running.Kill();
            running.WaitForExit();
        }
    }

    [Theory]
    [InlineData("/LGPM", "lgpm://")]
    [InlineData("/LGCHAT", "lgchatbot://")]
    [InlineData("/MSSAMPLE", "test-launchpage1://")]
    public void PlainLinkIsLaunchedByAnyPackageThatHandlesIt(string param, string link)
    {
        string store = NewStore();
        // With no installed folder, LaunchUriAsync returns false, so the link is followed by
        // "Launch failed".
        Assert.Equal([link, "Launch failed"], Launch(store, param).TakeLast(2));

        // Any family works here, because LaunchUriAsync takes the first installed file, in ordinal
        // order, that lists the scheme.
        AddPackage(store, "installed/Handler.App_z", link.TrimEnd(':', '/'));
        Assert.Equal(link, Launch(store, param).Last());
        Assert.Equal([link + " Handler.App_z"], Launched(store));
    }

    [Theory]
    [InlineData("/LGRM", "ReaderMode_3tktd0saefeka", "lgrm://")]
    [InlineData("/LGOSD", "osd3_hr09y03dc542j", "lgosd://")]
    public void PackageIsRegisteredAndItsLinkTriedWhateverCameOfIt(string param, string family, string link)
    {
        string store = NewStore();
        // With nothing staged, registration ends in Error with a COMException carrying 0x80073CF1
        // and text naming the family, yet the link is still tried.
        string[] failed = Launch(store, param);
        Assert.Equal("Registration error", failed[1]);
        Assert.Contains("0x80073CF1", failed[2]);
        Assert.StartsWith("Error Text: ", failed[3]);
        Assert.Contains(family, failed[3]);
        Assert.Equal([link, "Launch failed"], failed.TakeLast(2));

        // On the second run, RegisterPackageByFamilyNameAsync moves this staged file to
        // installed/, so the launch that follows finds it.
        AddPackage(store, "staged/" + family, link.TrimEnd(':', '/'));
        Assert.Equal(["Param: " + param, "Registartion Completed", link], Launch(store, param));
        Assert.True(File.Exists(Path.Combine(store, "installed", family)));
        Assert.Equal([link + " " + family], Launched(store));
    }

    [Fact]
    public void UnknownSwitchLaunchesNothingAndNoSwitchPrintsNothing()
    {
        string store = NewStore(("installed/Handler.App_z", "lgcc"));

        // An unknown switch is expected to print an ArgumentNullException, and no argument prints
        // nothing.
        Assert.Contains(Launch(store, "/LGXX"), line => line.Contains("System.ArgumentNullException"));
        Assert.Empty(Launch(store));
        Assert.Empty(Launched(store));
    }
}
