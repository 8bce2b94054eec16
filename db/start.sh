#!/usr/bin/env bash
# Starts a throwaway MariaDB on 127.0.0.1 in sql_mode=MSSQL and loads db/schema.sql, procedures.sql, seed.sql.
# Usage: db/start.sh [data-folder] [port]   (defaults: /tmp/selvotec-db 3307). Any old data in the folder is dropped.
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
dir="${1:-/tmp/selvotec-db}"
port="${2:-3307}"

if [ -f "$dir/mariadb.pid" ]; then
    kill "$(cat "$dir/mariadb.pid")" 2>/dev/null || true
    for _ in $(seq 50); do [ -e "$dir/mariadb.sock" ] || break; sleep 0.2; done
fi
rm -rf "$dir"
mkdir -p "$dir"
mariadb-install-db --no-defaults --datadir="$dir/data" --user="$(id -un)" --auth-root-authentication-method=socket > "$dir/install.log" 2>&1
mariadbd --no-defaults --datadir="$dir/data" --socket="$dir/mariadb.sock" --pid-file="$dir/mariadb.pid" \
    --port="$port" --bind-address=127.0.0.1 --sql-mode=MSSQL --user="$(id -un)" --skip-log-bin \
    --log-error="$dir/mariadb.log" &
for _ in $(seq 100); do
    mariadb --no-defaults -S "$dir/mariadb.sock" -uroot -e "SELECT 1" > /dev/null 2>&1 && break
    sleep 0.2
done

sql() { mariadb --no-defaults -S "$dir/mariadb.sock" -uroot "$@"; }
sql <<'SQL'
CREATE DATABASE dbo;
CREATE DATABASE selvotec;
CREATE DATABASE Fvci;
CREATE USER 'selvotec'@'127.0.0.1' IDENTIFIED BY 'selvotec';
CREATE USER 'selvotec'@'localhost' IDENTIFIED BY 'selvotec';
GRANT ALL PRIVILEGES ON dbo.* TO 'selvotec'@'127.0.0.1', 'selvotec'@'localhost';
GRANT ALL PRIVILEGES ON selvotec.* TO 'selvotec'@'127.0.0.1', 'selvotec'@'localhost';
GRANT ALL PRIVILEGES ON Fvci.* TO 'selvotec'@'127.0.0.1', 'selvotec'@'localhost';
SQL
for f in schema procedures seed; do sql dbo < "$here/$f.sql"; done
echo "MariaDB ready on 127.0.0.1:$port (data in $dir)"
