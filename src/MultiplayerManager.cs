/// <summary>
/// Derives from DRAVATROSingleManager over itself and holds a settable integer LevelIndex.
/// </summary>
public class MultiplayerManager : DRAVATROSingleManager<MultiplayerManager>
{
    public int LevelIndex { get; set; }
}
