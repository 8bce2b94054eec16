#!/usr/bin/env bash
# Starts a throwaway MariaDB loaded from db/ (127.0.0.1:3307), the SMTP sink (127.0.0.1:2525, mails saved in mail/)
# and the API on http://127.0.0.1:5080. Ctrl-C stops the API and the sink; the database is dropped on the next start.
set -euo pipefail
root="$(cd "$(dirname "$0")" && pwd)"
bash "$root/db/start.sh" /tmp/selvotec-db 3307
dotnet build "$root/stubs/SmtpSink" -v quiet -nologo > /dev/null
dotnet "$root/stubs/SmtpSink/bin/Debug/net10.0/SmtpSink.dll" 2525 "$root/mail" &
sink=$!
trap 'kill $sink 2>/dev/null || true' EXIT
cd "$root/src"
dotnet run --urls http://127.0.0.1:5080
