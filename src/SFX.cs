/// <summary>
/// Sound effects that AudioManager.PlaySFX plays through its SFXpath table.
/// </summary>
public enum SFX
{
    ButtonClick,
    GameStart,
    GameOver,
    ItemPickup,
    EnemyHit,
    PlayerJump,
    Metronome
}
