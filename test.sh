#!/usr/bin/env bash
# Builds every project of the solution and runs all tests under Mono (+ Xvfb for the Windows Forms controls).
set -euo pipefail
cd "$(dirname "$0")"
dotnet build InfraRead.slnx -c Release -nologo -v q
runner="$HOME/.nuget/packages/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe"
xml=$(mktemp)
status=0
xvfb-run -a mono "$runner" tests/bin/Release/net48/InfraRead.Tests.dll -xml "$xml" || status=$?
python3 - "$xml" <<'PY' || status=1
import sys, xml.etree.ElementTree as ET
r = ET.parse(sys.argv[1]).getroot()
p = sum(int(a.get("passed", 0)) for a in r.iter("assembly"))
f = sum(int(a.get("failed", 0)) + int(a.get("errors", 0)) for a in r.iter("assembly"))
print(f"{p} passed, {f} failed")
sys.exit(1 if f or not p else 0)
PY
exit $status
