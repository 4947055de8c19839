#!/bin/bash
# Installs MariaDB when missing and starts it, creates the app's database and user, builds, and
# starts the OpenAI stand-in from stubs/ on 127.0.0.1:5005. Then `./run.sh test` runs every test,
# and `./run.sh` serves AldaVel at http://localhost:5000 against the stand-in. Run as root on Debian.
set -e
cd "$(dirname "$0")"
dpkg -s mariadb-server >/dev/null 2>&1 || { apt-get update && apt-get install -y mariadb-server; }
service mariadb start
mariadb -e "CREATE DATABASE IF NOT EXISTS aldavel; CREATE USER IF NOT EXISTS 'aldavel'@'localhost' IDENTIFIED BY 'aldavel'; GRANT ALL ON aldavel.* TO 'aldavel'@'localhost';"
dotnet build
stub() { dotnet stubs/bin/Debug/net10.0/OpenAiStub.dll --urls "http://127.0.0.1:$1" --Logging:LogLevel:Default=Warning & stubs="$stubs $!"; }
trap 'kill $stubs' EXIT
stub 5005
export OPENAI_BASE_DOMAIN=http://127.0.0.1:5005/
if [ "$1" = test ]; then
    # A second stand-in that wants a key the app does not send, for the service's error branch.
    OPENAI_STUB_KEY=key-the-app-does-not-send stub 5006
    until (: </dev/tcp/127.0.0.1/5006) 2>/dev/null; do sleep 1; done
    OPENAI_KEYED_BASE_DOMAIN=http://127.0.0.1:5006/ dotnet test --no-build
else
    ASPNETCORE_ENVIRONMENT=Development dotnet run --no-build --project AldaVel
fi
