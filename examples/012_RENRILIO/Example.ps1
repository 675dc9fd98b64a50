# Plays the native Exchange agent's part for the Exchange shell library (012): a recovery database
# for "Mailbox Database 01" through the Exchange 2007 path (MonadSupportv2), then the remote path.
param($dir)
Add-Type -Path "$PSScriptRoot/../../012_RENRILIO/bin/Debug/net10.0/RENRILIO.dll"
$m = [RENRILIO.MonadSupportv2]
$server = [Environment]::MachineName
$group = 'Recovery Storage Group'
$edb = "$dir/Recovery DB.edb"

$sg = $m::create_recovery_storage_group($group, $server, "$dir/logs", "$dir/system")
"Recovery storage group:   $sg"
"Recovery database made:   " + $m::create_database($sg, 'Recovery DB', 'Mailbox Database 01', $edb)
"Mount before restore:     " + $m::mount_recover_db($server, $group, 'Recovery DB')
'pages' | Set-Content $edb    # the agent restores the database file here
"Mount after restore:      " + ($m::mount_recover_db($server, $group, 'Recovery DB') ?? 'done')
"Databases of the group:   " + ($m::get_storage_group_database($group) -join ', ')
"Mounted:                  " + $m::Is_Mounted($server, $group, 'Recovery DB')
"Dismount:                 " + ($m::dismount_recover_db($server, $group, 'Recovery DB') ?? 'done')
"Mounted:                  " + $m::Is_Mounted($server, $group, 'Recovery DB')
"Recovery database gone:   " + $m::delete_database("$sg\Recovery DB")
"Recovery group gone:      " + $m::delete_recovery_storage_group($group, $server)
"Groups left on server:    " + $m::GetStorageGroupsForServer($server).Count

# Exchange 2010 and later: every call opens Exchange's remote shell over WSMan, which isn't here.
try { [void][RENRILIO.RemotePowershellBase]::new('LAB\backup', 'secret') }
catch { "Remote shell:             " + $_.Exception.InnerException.Message + ' ' + $_.Exception.InnerException.InnerException.Message }
