#!/usr/bin/env bash
# Builds the solution and runs the xunit tests under Mono; installs Mono where it is missing.
# Ends with the runner's summary as one line: "N passed, N failed".
set -eu
cd "$(dirname "$0")"
if ! command -v mono >/dev/null 2>&1; then
  apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mono-complete >/dev/null
fi
dotnet build Focus.sln -v q -nologo -clp:ErrorsOnly
runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe"
set +e
log=$(mktemp)
# One test class at a time: Mono loads configuration sections without a lock, so two classes
# reading one (the serializers, WCF) at once can fail each other.
MONO_IOMAP=all mono "$runner" tests/bin/Debug/net48/Focus.Tests.dll -noshadow -parallel none | tee "$log"
rc=${PIPESTATUS[0]}
set -e
awk '/Total: /{for(i=1;i<=NF;i++){gsub(",","",$(i+1)); if($i=="Total:")t=$(i+1); if($i=="Failed:")f=$(i+1); if($i=="Errors:")e=$(i+1); if($i=="Skipped:")s=$(i+1)}}
     END{printf "%d passed, %d failed\n", t-f-s, f+e}' "$log"
exit $rc
