/*
 * Declares an interface whose implementers expose a single byte MessageId.
 */
namespace RtmMessages
{
    public interface Message
    {
        byte MessageId { get; }
    }
}
