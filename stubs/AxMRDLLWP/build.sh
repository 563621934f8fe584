#!/usr/bin/env bash
# Builds the AxMRDLLWP stand-in as bin/libAxMRDLLWP.so and writes bin/RaldeNex.dll.config, a Mono dllmap
# that sends RaldeNex's "AxMRDLLWP.dll" to it by its full path. RaldeNex.csproj copies that config beside
# RaldeNex.dll in every output (host/bin/Debug, tests/bin/Debug); the path holds where xunit shadow-copies.
set -euo pipefail
cd "$(dirname "$0")"
mkdir -p bin
gcc -shared -fPIC -O2 -Wall -Wno-format-truncation -o bin/libAxMRDLLWP.so AxMRDLLWP.c -lpthread
cat > bin/RaldeNex.dll.config <<CONFIG
<configuration>
  <dllmap dll="AxMRDLLWP.dll" target="$PWD/bin/libAxMRDLLWP.so" />
</configuration>
CONFIG
