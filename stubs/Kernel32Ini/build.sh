#!/usr/bin/env bash
# Builds the kernel32 INI-file stand-in as bin/libkernel32ini.so and writes bin/MInstall.exe.config, a
# Mono dllmap that sends MInstall's "kernel32" to it by its full path. MInstall.csproj copies that config
# beside MInstall.exe in every output (014_MInstall/bin/Debug, tests/bin/Debug).
set -euo pipefail
cd "$(dirname "$0")"
mkdir -p bin
gcc -shared -fPIC -O2 -Wall -o bin/libkernel32ini.so kernel32ini.c
cat > bin/MInstall.exe.config <<CONFIG
<configuration>
  <dllmap dll="kernel32" target="$PWD/bin/libkernel32ini.so" />
  <dllmap dll="Kernel32.dll" target="$PWD/bin/libkernel32ini.so" />
</configuration>
CONFIG
