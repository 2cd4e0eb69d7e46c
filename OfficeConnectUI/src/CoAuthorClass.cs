/*
 * Pairs a connector object with an integer time stamp; the constructor sets both, and both stay
 * writable through public properties.
 */
namespace OfficeConnectUI
{
    public class CoAuthorClass
    {
        public WelleRen.Connector Connector { get; set; }
        public int TimeStamp { get; set; }

        public CoAuthorClass(WelleRen.Connector pobjConnector, int pintTimeStamp)
        {
            this.Connector = pobjConnector;
            this.TimeStamp = pintTimeStamp;
        }
    }
}
