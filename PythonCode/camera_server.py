"""Serves the webcam's frames to the game over local TCP. Each frame goes out JPEG-encoded, as a 4-byte
length in this machine's byte order (as BitConverter.ToInt32 reads it), then that many bytes. Every receiver
that connects gets the newest frame at the camera's pace; one that has gone or stopped reading holds up nobody
else. The camera is OpenCV's capture source 0, unless the setting CAMERA names another."""
import os

os.environ.setdefault("OPENCV_LOG_LEVEL", "ERROR")

import socket
import struct
import sys
import threading

import cv2


def serve(port):
    source = os.environ.get("CAMERA", "0")
    camera = cv2.VideoCapture(int(source) if source.isdigit() else source)
    if not camera.isOpened():
        sys.exit(f"camera {source} can't be opened")

    server = socket.socket(socket.AF_INET, socket.SOCK_STREAM)
    server.setsockopt(socket.SOL_SOCKET, socket.SO_REUSEADDR, 1)
    server.bind(("127.0.0.1", port))
    server.listen()
    print(f"listening on 127.0.0.1:{port}", flush=True)

    newest = {"frame": None, "count": 0}
    changed = threading.Condition()

    def send_to(connection, client_port):
        sent = 0
        with connection:
            while True:
                with changed:
                    changed.wait_for(lambda: newest["count"] != sent)
                    frame, sent = newest["frame"], newest["count"]
                try:
                    connection.sendall(struct.pack("=i", len(frame)) + frame)
                except OSError:
                    print(f"receiver {client_port} gone", flush=True)
                    return

    def accept():
        while True:
            connection, (host, client_port) = server.accept()
            print(f"receiver connected from {host}:{client_port}", flush=True)
            threading.Thread(target=send_to, args=(connection, client_port), daemon=True).start()

    threading.Thread(target=accept, daemon=True).start()
    while True:
        ok, image = camera.read()
        if not ok:
            sys.exit(f"camera {source} stopped")
        ok, jpeg = cv2.imencode(".jpg", image)
        with changed:
            newest["frame"], newest["count"] = jpeg.tobytes(), newest["count"] + 1
            changed.notify_all()
