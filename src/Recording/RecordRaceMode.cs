/*
 * Declares a two-value enum, SinglePlayer and Multiplayer, in namespace Recording.
 */
namespace Recording
{
    public enum RecordRaceMode { SinglePlayer, Multiplayer }
}
