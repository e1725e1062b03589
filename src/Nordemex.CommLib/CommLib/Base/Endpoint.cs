/*
 * Holds where and how a client connects: an address string in host:port form and a transport kind.
 * Every constructor that does not take a type uses TCP.
 */
using System;

namespace Nordemex.CommLib.Base
{
    public class Endpoint
    {
        public enum TransportType
        {
            TCP,
        }

        private String address;	// ip_number:port
        private TransportType type;

        public String Address
	{
            get { return address; }
            set { address = value; }
        }

        public TransportType Type
        {
            get { return type; }
            set { type = value; }
        }

        public Endpoint()
	{
            // An empty address makes TcpRequester.DoRequest return -1, because it refuses
            // addresses shorter than three characters.
            address = "";
            type = TransportType.TCP;
        }

        public Endpoint( String address )
	{
            this.address = address;
            this.type = TransportType.TCP;
        }

        public Endpoint( String address, TransportType type )
	{
            this.address = address;
            this.type = type;
	}
    }
}
