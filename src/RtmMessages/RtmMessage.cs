/*
 * Defines the structs sent as real-time messages: room setup, player position and rotation,
 * checkpoint and finish times, and a start signal. Each returns a constant one-byte id through
 * MessageId, so the kind of a message is known from that byte alone.
 */
namespace RtmMessages
{
    using System.Runtime.InteropServices;

    public struct RoomSetup : Message
    {
        public const byte MESSAGEID = 1;

        public byte MessageId
        {
            get { return MESSAGEID; }
        }

        public byte Side;

        public byte IsReady;

        /// <summary>
        /// Marshaled as an inline buffer of 25 characters that includes the terminating null, so at
        /// most 24 characters of the selection are kept.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 25)]
        public string CarSelection;
    };

    public struct PlayerState : Message
    {
        public const byte MESSAGEID = 2;

        public byte MessageId
        {
            get { return MESSAGEID; }
        }

        public float PositionX;

        public float PositionY;

        public float PositionZ;

        public float RotationX;

        public float RotationY;

        public float RotationZ;

        public byte WheelAngle;
    };

    public struct FinishInfo : Message
    {
        public const byte MESSAGEID = 4;
        public byte MessageId
        {
            get { return MESSAGEID; }
        }
        public float Time;
    };

    public struct CheckPointTimeInfo : Message
    {
        public const byte MESSAGEID = 5;
        public byte MessageId
        {
            get { return MESSAGEID; }
        }
        public float Time;
        public int CheckPointNum;
    };

    /// <summary>
    /// Has no fields; the id alone signals the start.
    /// </summary>
    public struct StartInfo : Message
    {
        public const byte MESSAGEID = 6;
        public byte MessageId
        {
            get { return MESSAGEID; }
        }
    };
}
