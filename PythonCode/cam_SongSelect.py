"""Camera feed for ImageReceiver_SongSelect (the song select thumbnail)."""
from camera_server import serve

serve(12346)
