/*
 * Holds the settings for opening a drawer: a channel and an on time that defaults to 200. Each
 * setter returns this same object, so calls can be chained.
 */
namespace MivaDex.VelvoRia.StarXpandCommand.Drawer
{
    public class OpenParameter
    {
        public Channel Channel { get; private set; }
        public int OnTime { get; private set; } = 200;

        public OpenParameter SetChannel(Channel channel)
        {
            Channel = channel;
            return this;
        }

        public OpenParameter SetOnTime(int onTime)
        {
            OnTime = onTime;
            return this;
        }
    }
}
