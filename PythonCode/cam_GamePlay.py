"""Camera feed for ImageReceiver_GamePlay (RawImage in GamePlay, camImage in SongSelect)."""
from camera_server import serve

serve(12345)
