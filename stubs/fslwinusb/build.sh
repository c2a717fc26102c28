#!/usr/bin/env bash
# Builds the FslWinusb_v2.dll stand-in (fslwinusb.c) as libFslWinusb_v2.so for Mono, into bin/ or into the
# folder given as the first argument. Test projects that import fslwinusb.props build it next to their assemblies.
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
out="${1:-$here/bin}"
mkdir -p "$out"
gcc -shared -fPIC -O2 -Wall -o "$out/libFslWinusb_v2.so" "$here/fslwinusb.c"
