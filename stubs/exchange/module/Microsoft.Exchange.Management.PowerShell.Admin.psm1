# Stands in for the Exchange 2007 management shell snap-in (Microsoft.Exchange.Management.PowerShell.Admin),
# as a module over the Exchange stand-in's store (../Store.cs): storage groups, mailbox databases
# and mailboxes read, created, mounted, dismounted and removed as the shell's commands do.
Add-Type -Path $PSScriptRoot/ExchangeStandIn.dll

# A record's identity: server\group for a storage group, server\group\name for its databases.
function Id($r) {
    if ($r['Kind'] -eq 'storagegroup') { $r['Server'] + '\' + $r['Name'] }
    elseif ($r['StorageGroup']) { $r['Server'] + '\' + $r['StorageGroup'] + '\' + $r['Name'] } else { $r['Name'] }
}

# The records of a kind, those of one identity (or name) when given.
function Find($store, $kind, $identity) {
    $store.All($kind) | Where-Object { -not $identity -or (Id $_) -eq $identity -or $_['Name'] -eq $identity }
}

function NotFound($identity) {
    Write-Error "The operation couldn't be performed because object '$identity' couldn't be found on the domain controller."
}

# A record as the command's object: its values as properties (True/False as booleans) and its
# Identity, which is also its text.
function Out($r) {
    $o = [ordered]@{ Identity = Id $r }
    foreach ($k in $r.Keys) { if ($k -ne 'Kind') { $o[$k] = if ($r[$k] -in 'True', 'False') { $r[$k] -eq 'True' } else { $r[$k] } } }
    [pscustomobject]$o | Add-Member ScriptMethod ToString { $this.Identity } -Force -PassThru
}

# The objects of a kind that pass the filter, those of one identity when given (an error when none).
function Get($kind, $identity, [scriptblock]$filter = { $true }) {
    $found = @(Find ([ExchangeStandIn.Store]::new()) $kind $identity | Where-Object $filter)
    if ($identity -and -not $found) { NotFound $identity }
    $found | ForEach-Object { Out $_ }
}

function Get-ExchangeServer($Identity) { Get server $Identity }

function Get-StorageGroup($Identity, $Server) { Get storagegroup $Identity { -not $Server -or $_['Server'] -eq $Server } }

function New-StorageGroup($Name, $Server, $LogFolderPath, $SystemFolderPath, [switch]$Recovery) {
    $s = [ExchangeStandIn.Store]::new()
    if (-not ($srv = $s.Find('server', $Server))) { return NotFound $Server }
    if (Find $s storagegroup "$Server\$Name") { return Write-Error "The storage group '$Server\$Name' already exists." }
    $r = $s.Add('storagegroup', $Name, 'Server', $srv['Name'], 'Recovery', "$([bool]$Recovery)", 'LogFolderPath', $LogFolderPath,
        'SystemFolderPath', $SystemFolderPath, 'Replicated', 'None', 'CircularLoggingEnabled', 'False')
    $s.Save()
    Out $r
}

function Remove-StorageGroup {
    [CmdletBinding(SupportsShouldProcess)] param($Identity)
    $s = [ExchangeStandIn.Store]::new()
    if (-not ($r = Find $s storagegroup $Identity)) { return NotFound $Identity }
    if (Find $s database | Where-Object { $_['Server'] -eq $r['Server'] -and $_['StorageGroup'] -eq $r['Name'] }) {
        return Write-Error "The storage group '$Identity' still contains databases; remove them first."
    }
    [void]$s.Records.Remove($r)
    $s.Save()
}

# Mailbox databases; Mounted is read only with -Status.
function Get-MailboxDatabase($Identity, $Server, $StorageGroup, [switch]$Status, $DomainController) {
    Get database $Identity { (-not $Server -or $_['Server'] -eq $Server) -and (-not $StorageGroup -or $_['Server'] + '\' + $_['StorageGroup'] -eq $StorageGroup) } |
        ForEach-Object { if (-not $Status) { $_.PSObject.Properties.Remove('Mounted') }; $_ }
}

# A database in a storage group; a recovery group's database names the database it recovers.
function New-MailboxDatabase {
    [CmdletBinding(SupportsShouldProcess)] param($StorageGroup, $Name, $MailboxDatabaseToRecover, $EdbFilePath)
    $s = [ExchangeStandIn.Store]::new()
    if (-not ($g = Find $s storagegroup $StorageGroup)) { return NotFound $StorageGroup }
    if (($g['Recovery'] -eq 'True') -ne [bool]$MailboxDatabaseToRecover) {
        return Write-Error "A database in a recovery storage group must name the database it recovers with MailboxDatabaseToRecover, and only there."
    }
    if ($MailboxDatabaseToRecover -and -not (Find $s database $MailboxDatabaseToRecover)) { return NotFound $MailboxDatabaseToRecover }
    if (Find $s database "$StorageGroup\$Name") { return Write-Error "The database '$StorageGroup\$Name' already exists." }
    $r = $s.Add('database', $Name, 'Server', $g['Server'], 'StorageGroup', $g['Name'], 'Recovery', $g['Recovery'], 'EdbFilePath', $EdbFilePath,
        'Mounted', 'False', 'AllowFileRestore', 'False')
    if ($MailboxDatabaseToRecover) { $r['MailboxDatabaseToRecover'] = $MailboxDatabaseToRecover }
    $s.Save()
    Out $r
}

function Remove-MailboxDatabase {
    [CmdletBinding(SupportsShouldProcess)] param($Identity)
    $s = [ExchangeStandIn.Store]::new()
    if (-not ($r = Find $s database $Identity)) { return NotFound $Identity }
    [void]$s.Records.Remove($r)
    $s.Save()
}

function Set-MailboxDatabase($Identity, [bool]$AllowFileRestore) {
    $s = [ExchangeStandIn.Store]::new()
    if (-not ($r = Find $s database $Identity)) { return NotFound $Identity }
    $r['AllowFileRestore'] = "$AllowFileRestore"
    $s.Save()
}

# Mounting needs the database file (a restore puts it there); dismounting always succeeds.
function Mount-Database {
    [CmdletBinding(SupportsShouldProcess)] param($Identity)
    $s = [ExchangeStandIn.Store]::new()
    if (-not ($r = Find $s database $Identity)) { return NotFound $Identity }
    if (-not (Test-Path -LiteralPath $r['EdbFilePath'])) { return Write-Error "Couldn't mount the database '$Identity': the database file '$($r['EdbFilePath'])' is missing." }
    $r['Mounted'] = 'True'
    $s.Save()
}

function Dismount-Database {
    [CmdletBinding(SupportsShouldProcess)] param($Identity)
    $s = [ExchangeStandIn.Store]::new()
    if (-not ($r = Find $s database $Identity)) { return NotFound $Identity }
    $r['Mounted'] = 'False'
    $s.Save()
}

function Get-PublicFolderDatabase($Identity, $Server, [switch]$Status) { Get publicfolderdatabase $Identity { -not $Server -or $_['Server'] -eq $Server } }

# Mailboxes by identity, or by ambiguous name resolution (-Anr: names starting with the text).
function Get-Mailbox($Identity, $Anr, $ResultSize) { Get mailbox $Identity { -not $Anr -or $_['Name'] -like "$Anr*" } }

# Copies a mailbox's folders from a mounted recovery database (which holds the mailboxes of the
# database it recovers) into a folder of the target mailbox, noted on the target's record.
function Restore-Mailbox {
    [CmdletBinding(SupportsShouldProcess)] param($Identity, $RSGDatabase, $RSGMailbox, $IncludeFolders, $TargetFolder)
    $s = [ExchangeStandIn.Store]::new()
    if (-not ($db = Find $s database $RSGDatabase) -or $db['Mounted'] -ne 'True' -or $db['Recovery'] -ne 'True') {
        return Write-Error "The database '$RSGDatabase' isn't a mounted recovery database."
    }
    $source = Find $s mailbox ($RSGMailbox ?? $Identity) | Where-Object { ($_['Database'] -split '\\')[-1] -eq ($db['MailboxDatabaseToRecover'] -split '\\')[-1] }
    if (-not $source -or -not ($target = Find $s mailbox $Identity)) { return NotFound ($source ? $Identity : ($RSGMailbox ?? $Identity)) }
    $target['Restored'] = (@($target['Restored']) + ($IncludeFolders | ForEach-Object { "$TargetFolder\$_" }) | Where-Object { $_ }) -join ';'
    $s.Save()
    [pscustomobject]@{ Identity = $Identity; RSGMailbox = $source['Name']; TargetFolder = $TargetFolder; Status = 'Completed' }
}
