#!/bin/bash
# Builds the solution and starts the customer panel with its stand-ins: the mail server (python3's smtpd debugging
# server on 127.0.0.1:2525, it prints every message), the search index service (stubs/IndexService on
# net.tcp://127.0.0.1:8733/LuceneIndex, over the site's seed.json) and the site under xsp4 on http://127.0.0.1:<port>/.
# Usage: tools/start.sh [xl|altum] [port]   (default: xl 8080). Ctrl+C stops them all.
set -euo pipefail
root="$(cd "$(dirname "$0")/.." && pwd)"
flavour="${1:-xl}"
port="${2:-8080}"
site="$root/CustomerPanel"
case "$flavour" in
    xl) applicationId=0 ;;
    altum) applicationId=1 ;;
    *) echo "usage: $0 [xl|altum] [port]" >&2; exit 2 ;;
esac

dotnet build "$root/CustomerPanel.sln" -nologo -v q
"$root/tools/xsp/build.sh"
# Web.config reads its appSettings overrides from Flavour.config: the flavour and the address that mailed links name.
printf '<appSettings>\n  <add key="ApplicationId" value="%s" />\n  <add key="ApplicationUrl" value="http://127.0.0.1:%s/" />\n</appSettings>\n' "$applicationId" "$port" > "$site/Flavour.config"

pids=()
trap 'kill "${pids[@]}" 2>/dev/null || true' EXIT
python3 -m smtpd -n -c DebuggingServer 127.0.0.1:2525 &
pids+=($!)
mono "$root/stubs/IndexService/bin/IndexService.exe" 8733 "$site/bin/seed.json" &
pids+=($!)
cd "$site"
MONO_IOMAP=all MONO_PATH="$root/tools/xsp/out" mono "$root/tools/xsp/out/xsp4.exe" --root "$site" --port "$port" --address 127.0.0.1 --nonstop &
pids+=($!)
wait
