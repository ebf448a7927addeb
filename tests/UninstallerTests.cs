/*
 * Runs RMUWPUninstaller on a store holding an installed and a provisioned RalleFen.ELTELIN file,
 * each named differently, beside Other.App_y, and expects no output and only Other.App_y left.
 */
using Xunit;
using static Tests.Programs;

namespace Tests;

public class UninstallerTests
{
    [Fact]
    public void RemovesTheUsersPackageAndItsProvisionedCopyOnly()
    {
        string store = NewStore(
            ("installed/RalleFen.ELTELIN_1.0.0.0_x64__cfnzzhwkr8z5w", ""), ("installed/Other.App_y", ""),
            ("provisioned/RalleFen.ELTELIN_1.0.0.0_neutral_~_cfnzzhwkr8z5w", ""), ("provisioned/Other.App_y", ""));

        Assert.Empty(Run(store, "dotnet", Uninstaller));

        Assert.Equal(["Other.App_y"], Directory.GetFiles(Path.Combine(store, "installed")).Select(Path.GetFileName));
        Assert.Equal(["Other.App_y"], Directory.GetFiles(Path.Combine(store, "provisioned")).Select(Path.GetFileName));
    }
}
