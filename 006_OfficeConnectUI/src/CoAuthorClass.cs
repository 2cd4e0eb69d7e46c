namespace OfficeConnectUI
{
    public class CoAuthorClass
    {
        public WelleRen.Connector Connector { get; set; }
        public int TimeStamp { get; set; }

        public CoAuthorClass(WelleRen.Connector pobjConnector, int pstrTimeStamp)
        {
            this.Connector = pobjConnector;
            this.TimeStamp = pstrTimeStamp;
        }
    }
}
