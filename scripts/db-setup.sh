#!/usr/bin/env bash
# Local PostgreSQL for the app: installs and starts the server, creates role alvinex and database $DB_NAME
# (default alvinex), and loads 001_TALTETRA/Database/*.sql when the database is new or with --reset. Run as root.
set -euo pipefail
cd "$(dirname "$0")/.."
DB_NAME=${DB_NAME:-alvinex}
as_pg() { runuser -u postgres -- "$@"; }
if ! command -v psql >/dev/null || ! ls /usr/lib/postgresql/*/bin/postgres >/dev/null 2>&1; then
  apt-get update && DEBIAN_FRONTEND=noninteractive apt-get install -y postgresql
fi
ver=$(pg_lsclusters -h | awk 'NR==1 {print $1}')
pg_ctlcluster "$ver" main status >/dev/null 2>&1 || pg_ctlcluster "$ver" main start || service postgresql start
for i in $(seq 30); do pg_isready -q -h 127.0.0.1 && break; sleep 1; done
as_pg psql -qtAc "SELECT 1 FROM pg_roles WHERE rolname = 'alvinex'" | grep -q 1 ||
  as_pg psql -qc "CREATE ROLE alvinex LOGIN CREATEDB PASSWORD 'alvinex'"
if [ "${1:-}" = "--reset" ] || ! as_pg psql -qtAc "SELECT 1 FROM pg_database WHERE datname = '$DB_NAME'" | grep -q 1; then
  as_pg dropdb --if-exists --force "$DB_NAME"
  as_pg createdb -O alvinex "$DB_NAME"
  for f in 001_TALTETRA/Database/*.sql; do
    PGPASSWORD=alvinex psql -h 127.0.0.1 -U alvinex -d "$DB_NAME" -v ON_ERROR_STOP=1 -q -f "$f" ||
      { echo "db-setup: $f failed" >&2; as_pg dropdb --force "$DB_NAME"; exit 1; }
  done
fi
