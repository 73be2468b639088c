#!/usr/bin/env bash
# Builds everything into bin/ and runs the tests under Xvfb; prints the runner's totals as
# "N passed, N failed" and fails when a test fails or none ran.
set -u
cd "$(dirname "$0")/.."
dotnet build tests/QuasaVan.Tests/QuasaVan.Tests.csproj -nologo -v q || exit 1
runner=$(find "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3" -name xunit.console.exe -path '*net48*' | head -n 1)
export MONO_IOMAP=all
xvfb-run -a -s "-screen 0 1280x1024x24" mono "$runner" bin/QuasaVan.Tests.dll -xml bin/results.xml -parallel none -noshadow
totals=$(grep -o '<assembly [^>]*' bin/results.xml | head -n 1)
passed=$(sed -n 's/.* passed="\([0-9]*\)".*/\1/p' <<<"$totals")
failed=$(sed -n 's/.* failed="\([0-9]*\)".*/\1/p' <<<"$totals")
echo "${passed:-0} passed, ${failed:-0} failed"
[ "${failed:-1}" = 0 ] && [ "${passed:-0}" -gt 0 ]
