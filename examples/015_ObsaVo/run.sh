#!/bin/sh
# Builds the add-in (015) and runs Example.cs beside it in a scratch folder, with a private Mono
# registry. The add-in app (003) is started from that folder when it is built and copied there.
set -e
cd "$(dirname "$0")/../.."
dotnet build -v q -nologo 015_ObsaVo/ObsaVo.csproj >/dev/null
dir=$(mktemp -d)
cp 015_ObsaVo/bin/Debug/net48/*.dll "$dir/"
[ -f 003_NWSSMSAddinApp/bin/Debug/net48/NWSSMSAddinApp.exe ] && cp 003_NWSSMSAddinApp/bin/Debug/net48/* "$dir/" 2>/dev/null || true
mcs -nologo -nowarn:618 -r:"$dir/ObsaVo.dll" -r:"$dir/envdte.dll" -r:"$dir/envdte80.dll" -r:"$dir/Microsoft.VisualStudio.Interop.dll" \
  -out:"$dir/Example.exe" examples/015_ObsaVo/Example.cs
MONO_REGISTRY_PATH="$dir/registry" mono "$dir/Example.exe"
