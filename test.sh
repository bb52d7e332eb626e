#!/usr/bin/env bash
# Builds the solution and runs the tests under mono (in Xvfb, for the WinForms tests).
# Prints the runner's summary and one closing line "N passed, N failed". The tests keep their user
# files (the options file) in a fresh folder of their own.
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build CodeCompare.slnx -c Release -nologo -v q
runner="$HOME/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
result=tests/bin/Release/net48/results.xml
rc=0
XDG_DATA_HOME="$(mktemp -d)" xvfb-run -a mono "$runner" tests/bin/Release/net48/CodeCompare.Tests.dll -noappdomain -xml "$result" || rc=$?
python3 - "$result" <<'PY'
import sys, xml.etree.ElementTree as ET
asm = ET.parse(sys.argv[1]).getroot().find("assembly")
print("%s passed, %s failed" % (asm.get("passed"), int(asm.get("failed")) + int(asm.get("errors") or 0)))
PY
exit $rc
