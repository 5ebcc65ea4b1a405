#!/usr/bin/env bash
# Installs what building, running and testing the game need on Debian (run as root).
set -euo pipefail
export DEBIAN_FRONTEND=noninteractive
apt-get update -qq
# SDL2 and OpenAL by their system names (MonoGame's own copies are linux-x64 only), a display
# for headless runs, and the content tools' needs: FreeImage, the DejaVu fonts and ffmpeg.
apt-get install -y -qq libsdl2-2.0-0 libopenal-dev xvfb libgl1-mesa-dri \
    libfreeimage-dev fonts-dejavu-core ffmpeg >/dev/null
# The audio importers call ffprobe and ffmpeg under these names.
ln -sf "$(command -v ffprobe)" /usr/local/bin/mgcb-ffprobe
ln -sf "$(command -v ffmpeg)" /usr/local/bin/mgcb-ffmpeg
