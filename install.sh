#!/usr/bin/env bash
# Installs what the game needs beside the .NET SDK: Debian's Python 3 with OpenCV for the camera scripts in
# PythonCode/, GStreamer's test source (the webcam's stand-in), and a link to that Python where the launchers
# look for Windows' per-user Python 3.12. Run as root.
set -e
packages="python3-opencv gstreamer1.0-plugins-base"
if ! dpkg -s $packages >/dev/null 2>&1; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $packages >/dev/null
fi
ln -sf /usr/bin/python3 "$HOME/AppData\\Local\\Programs\\Python\\Python312\\python.exe"
