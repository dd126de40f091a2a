#!/bin/bash
# Builds the site and runs its tests: xunit under Mono through dotnet test.
set -e
cd "$(dirname "$0")"
./install.sh
dotnet test tests
