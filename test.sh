#!/usr/bin/env bash
# The test command: installs what is missing (as root), builds the solution, starts the real
# servers (servers.sh), runs every test with xunit's console runner under Mono and Xvfb, and stops
# the servers. Exits non-zero when anything fails.
set -u
cd "$(dirname "$0")"
need=""
for p in mono-devel xvfb xauth spamd spamassassin clamav-daemon; do
  dpkg -s "$p" >/dev/null 2>&1 || need="$need $p"
done
if [ -n "$need" ]; then
  apt-get update -q && DEBIAN_FRONTEND=noninteractive apt-get install -y -q $need || exit 1
  # servers.sh starts its own spamd and clamd on their ports: the packages' services stay off.
  for s in spamd spamassassin clamav-daemon clamav-freshclam; do service "$s" stop >/dev/null 2>&1; done
fi
dotnet build Jam.sln -c Release -nologo -v q || exit 1

work=$(mktemp -d /tmp/jam-test.XXXXXX)
source ./servers.sh "$work" || { stop_servers; exit 1; }
trap stop_servers EXIT

packages=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
runner="$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
# -noappdomain: unloading the tests' AppDomain can deadlock with Mono's timer thread at the end.
# -noreset: Xvfb resets when its last client leaves, and drops a client that connects meanwhile
# (WinForms on Mono connects, leaves and connects again as it starts).
xvfb-run -a -s "-noreset" mono "$runner" tests/Jam.Tests/bin/Release/net48/Jam.Tests.dll -noshadow -noappdomain -parallel none | tee "$work/tests.log"
status=${PIPESTATUS[0]}
# The plain closing line: "N passed, N failed".
sed -n 's/.*Total: \([0-9]*\), Errors: \([0-9]*\), Failed: \([0-9]*\), Skipped: \([0-9]*\).*/\1 \2 \3 \4/p' "$work/tests.log" | tail -1 |
  { read -r t e f s && echo "$((t - e - f - s)) passed, $((e + f)) failed, $s skipped"; }
exit "$status"
