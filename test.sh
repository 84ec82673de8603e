#!/bin/bash
# Builds everything, starts the services the tests need (PostgreSQL, the SQL Server stand-in,
# the ERP site behind nginx) and runs the tests (README: "bash test.sh").
set -euo pipefail
cd "$(dirname "$0")"
dotnet build Mars.sln
bash scripts/start-site.sh
dotnet test Mars.sln --no-build
