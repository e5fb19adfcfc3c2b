/// <summary>
/// Static field carries the chosen song index from song selection into later scenes.
/// </summary>
public class SelectedSongData
{
    public static int SelectedSongIndex;
}
