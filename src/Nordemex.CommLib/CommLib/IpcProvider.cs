/*
 * Maps an Endpoint transport value to the object that carries requests: TCP yields a new
 * TcpRequester, and any other value yields null.
 */
using System;

namespace Nordemex.CommLib
{
    class IpcProvider
    {

        public IpcProvider()
        {
        }

        public IpcRequester GetRequester(Int32 nType)
        {
            IpcRequester ipcRq = null;

            switch (nType)
            {
                case (Int32)Base.Endpoint.TransportType.TCP:
                    {
                        ipcRq = new TcpRequester();
                        break;
                    }
            }

            return ipcRq;
        }
    }
}
