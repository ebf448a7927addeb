/*
 * Removes a Windows app package for the current user, then its provisioned copy from the running
 * system, through two separate PowerShell pipelines.
 */
using System.Management.Automation;
using System.Management.Automation.Runspaces;

namespace RMUWPUninstaller
{
    class Program
    {
        static void Main(string[] args)
        {
            PowerShell.Create().AddScript(@"get-AppxPackage RalleFen.ELTELIN | Remove-AppxPackage").Invoke();
            // -Match treats the name as a regular expression, so its dots match any character;
            // removing the provisioned copy stops installation for new accounts.
            PowerShell.Create().AddScript(@"Get-ProvisionedAppPackage -online | where displayname -Match RalleFen.ELTELIN | Remove-AppxProvisionedPackage -Online").Invoke();
        }
    }
}
