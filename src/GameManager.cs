/// <summary>
/// Derives from DRAVATROSingleManager over itself and holds a settable GameLoader.ERaceMode
/// RaceMode.
/// </summary>
public class GameManager : DRAVATROSingleManager<GameManager>
{
    public GameLoader.ERaceMode RaceMode { get; set; }
}
