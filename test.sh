#!/bin/bash
# Builds everything, starts the services the tests need (PostgreSQL, the SQL Server stand-in,
# the ERP site behind nginx) and runs the tests (README: "bash test.sh").
set -euo pipefail
cd "$(dirname "$0")"
dotnet build Mars.slnx
bash scripts/start-site.sh
xvfb-run -a -s "-screen 0 1280x1024x24" dotnet test Mars.slnx --no-build
