#!/bin/bash
# Makes a working copy of Debian's xsp4 in the folder given (default: tools/xsp/out): Mono 6 removed the old
# Mono.Security TLS types that xsp4 refers to, so the shipped one crashes at start.
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
out="${1:-$here/out}"
mkdir -p "$out"
[ -f "$out/xsp4.exe" ] && exit 0
cecil=$(ls /usr/lib/mono/gac/Mono.Cecil/0.11.*/Mono.Cecil.dll | head -1)
mcs -target:library -out:"$out/MonoSecurityTls.dll" "$here/MonoSecurityTls.cs"
mcs -out:"$out/PatchXsp.exe" -r:"$cecil" "$here/PatchXsp.cs"
cp "$cecil" "$out/"
cp /usr/lib/mono/4.5/Mono.WebServer2.dll "$out/"
mono "$out/PatchXsp.exe" /usr/lib/mono/4.5/xsp4.exe "$out/MonoSecurityTls.dll" "$out/xsp4.exe"
