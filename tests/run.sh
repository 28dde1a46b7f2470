#!/usr/bin/env bash
# Builds the solution and runs its tests against a local MariaDB: installs Debian's mariadb-server
# when missing, starts it on 127.0.0.1:3306, and makes the database and logins that the shipped
# gmis.config and the tests use. Run as root (it installs and starts a server).
set -euo pipefail
cd "$(dirname "$0")/.."
if [ ! -x /usr/sbin/mariadbd ]; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y mariadb-server
fi
mariadb-admin ping >/dev/null 2>&1 || service mariadb start
mariadb <<'SQL'
CREATE DATABASE IF NOT EXISTS gmis;
CREATE USER IF NOT EXISTS 'gmis'@'%' IDENTIFIED BY 'gmis_pwd';
GRANT ALL ON *.* TO 'gmis'@'%';
CREATE USER IF NOT EXISTS 'gmis_sa'@'%' IDENTIFIED BY 'gmis_sa_pwd';
GRANT ALL ON gmis.* TO 'gmis_sa'@'%';
SQL
dotnet test Backend.slnx
