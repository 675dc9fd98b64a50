#!/usr/bin/env bash
# Prepares the user-configuration tool's hosts: starts the directory (../ldap/start.sh) and
# writes the Exchange 2016 setup version (v15, minor 1) to Mono's registry, where Exchange keeps it.
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
bash "$here/../ldap/start.sh"
csharp -e 'foreach (var v in new[] { "MsiProductMajor=15", "MsiProductMinor=1" }) Microsoft.Win32.Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\ExchangeServer\v15\Setup", v.Split((char)61)[0], int.Parse(v.Split((char)61)[1]));'
