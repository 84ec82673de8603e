#!/bin/bash
# Builds everything and runs the tests (README: "bash test.sh").
set -euo pipefail
cd "$(dirname "$0")"
dotnet build Mars.sln
dotnet test Mars.sln --no-build
