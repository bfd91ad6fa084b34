#!/usr/bin/env bash
# Builds the solution and runs the tests under Xvfb and Mono; prints "N passed, N failed".
cd "$(dirname "$0")"
export NUGET_CERT_REVOCATION_MODE=offline MONO_IOMAP=all
log=$(mktemp)
{ dotnet build InSite.sln && xvfb-run -a -s "-screen 0 1024x768x24" dotnet test InSite.sln --no-build --blame-hang-timeout 5m "$@"; } 2>&1 | tee "$log"
rc=${PIPESTATUS[0]}
awk -v rc="$rc" '/^(Passed|Failed)! +- Failed:/ { gsub(/,/, ""); f += $4; p += $6; s += $8 }
     END { if (rc != 0 && f == 0) f = 1; printf "%d passed, %d failed, %d skipped\n", p, f, s }' "$log"
rm -f "$log"; exit "$rc"
