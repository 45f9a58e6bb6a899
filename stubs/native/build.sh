#!/usr/bin/env bash
# Builds the native plugin stand-ins (C, no dependencies) into the folder given, the folder of
# Start.exe (the player finds them next to its assemblies). tests/Player.Tests runs it on build.
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
out="$1"
mkdir -p "$out"
build() { gcc -shared -fPIC -O2 -o "$out/lib$2.so" "$here/$1"; }
build GCMovieRenderingPlugin/GCMovieRenderingPlugin.c GCMovieRenderingPlugin
build VideoTexturePlugin/VideoTexturePlugin.c VideoTexturePlugin
build privero_Datapath/privero_Datapath.c privero_Datapath
build privero_Datapath/privero_Datapath.c RenderingPlugin
build winmm/winmm.c winmm
