#!/usr/bin/env bash
# Starts the web app on http://127.0.0.1:5080 with its database and a local mail sink (port 2525).
set -euo pipefail
cd "$(dirname "$0")/.."
[ -f /usr/share/fonts/truetype/dejavu/DejaVuSans.ttf ] || { apt-get update && apt-get install -y fonts-dejavu-core; }
bash scripts/db-setup.sh
bash scripts/assets.sh
python3 -m smtpd -n -c DebuggingServer 127.0.0.1:2525 > mail-sink.log 2>&1 &
trap 'kill $! 2>/dev/null' EXIT
cd 002_ALVINEX/src && dotnet run --urls http://127.0.0.1:5080
