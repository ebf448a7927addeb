# Stand-in for Windows' Appx and provisioning commands (the package store is part of Windows, which this
# machine lacks). Only the four commands that RMUWPUninstaller calls, with the parameters it passes.
# The store is the folder named by $env:PACKAGE_STORE: installed/<PackageFamilyName> holds a file for each of
# the user's packages, provisioned/<PackageFamilyName> one for each provisioned package.

function Get-StorePackage([string]$Kind) {
    $folder = Join-Path $env:PACKAGE_STORE $Kind
    if (Test-Path $folder) { Get-ChildItem -File $folder }
}

function Get-AppxPackage {
    param([Parameter(Position = 0)] [string]$Name = '*')
    foreach ($file in Get-StorePackage 'installed') {
        $packageName = $file.Name.Split('_')[0]
        if ($packageName -like $Name) {
            [pscustomobject]@{ Name = $packageName; PackageFullName = $file.Name }
        }
    }
}

function Remove-AppxPackage {
    param([Parameter(Mandatory, ValueFromPipelineByPropertyName)] [string]$PackageFullName)
    process { Remove-Item -LiteralPath (Join-Path $env:PACKAGE_STORE "installed/$PackageFullName") }
}

function Get-ProvisionedAppPackage {
    param([switch]$Online)
    foreach ($file in Get-StorePackage 'provisioned') {
        [pscustomobject]@{ DisplayName = $file.Name.Split('_')[0]; PackageName = $file.Name }
    }
}

function Remove-AppxProvisionedPackage {
    param([switch]$Online, [Parameter(Mandatory, ValueFromPipelineByPropertyName)] [string]$PackageName)
    process { Remove-Item -LiteralPath (Join-Path $env:PACKAGE_STORE "provisioned/$PackageName") }
}

Export-ModuleMember -Function Get-AppxPackage, Remove-AppxPackage, Get-ProvisionedAppPackage, Remove-AppxProvisionedPackage
