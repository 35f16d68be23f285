#!/bin/sh
# Recreates the MariaDB database `dbo` from stubs/database/*.sql (the Principal module's stand-in tables), then
# database/*.sql, and the user `financeiro` (password `financeiro`) that the connection setting names.
# Run as a MariaDB administrator, e.g. `sudo sh database/load.sh`; MYSQL may name another client command.
set -e
cd "$(dirname "$0")/.."
MYSQL=${MYSQL:-mysql --default-character-set=utf8mb4}
$MYSQL -e "DROP DATABASE IF EXISTS dbo; CREATE DATABASE dbo CHARACTER SET utf8mb4 COLLATE utf8mb4_general_ci;
CREATE USER IF NOT EXISTS 'financeiro'@'localhost' IDENTIFIED BY 'financeiro';
GRANT ALL PRIVILEGES ON dbo.* TO 'financeiro'@'localhost';"
for f in stubs/database/*.sql database/*.sql; do
    $MYSQL dbo < "$f"
done
