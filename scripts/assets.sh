#!/usr/bin/env bash
# Installs the front-end packages the views load from npm and copies them under wwwroot/assets/plugins/.
set -euo pipefail
cd "$(dirname "$0")/.."
dest=002_ALVINEX/src/wwwroot/assets/plugins
pkgs="jquery@3.7.1 bootstrap@5.3.3 datatables.net@1.13.11 datatables.net-bs5@1.13.11 datatables.net-responsive@2.5.1
  datatables.net-responsive-bs5@2.5.1 datatables.net-fixedheader@3.4.1 datatables.net-fixedheader-bs5@3.4.1 @highlightjs/cdn-assets@11.10.0"
[ "$(cat "$dest/.installed" 2>/dev/null)" = "$pkgs" ] && exit 0
work=$(mktemp -d)
(cd "$work" && npm init -y >/dev/null && npm install --no-audit --no-fund $pkgs >/dev/null)
mkdir -p "$dest"
cp -r "$work"/node_modules/* "$dest"/
echo "$pkgs" > "$dest/.installed"
rm -rf "$work"
