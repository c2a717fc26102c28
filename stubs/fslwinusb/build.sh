#!/usr/bin/env bash
# Builds the FslWinusb_v2.dll stand-in (fslwinusb.c) into bin/libFslWinusb_v2.so for Mono.
set -euo pipefail
cd "$(dirname "$0")"
mkdir -p bin
gcc -shared -fPIC -O2 -Wall -o bin/libFslWinusb_v2.so fslwinusb.c
