/*
 * Event argument that wraps one decoded profile packet, fixed when it is constructed.
 */
namespace Lorsavo.OXApi.UdpStreaming
{
    public class ProfileEventArgs
    {
        public ProfileEventArgs(ProfilePacket profilePacket)
        {
            ProfilePacket = profilePacket;
        }

        public ProfilePacket ProfilePacket { get; }
    }
}
