#!/usr/bin/env bash
# Builds the FTD2XX.dll stand-in (see ftd2xx.c) as libftd2xx.so into bin/, or into the folder
# given as the first argument. Test projects that import ftd2xx.props copy it, together with the
# dll map that points FTD2XX.dll at it, next to their assemblies.
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
out="${1:-$here/bin}"
mkdir -p "$out"
gcc -shared -fPIC -O2 -Wall -o "$out/libftd2xx.so" "$here/ftd2xx.c" -lpthread
