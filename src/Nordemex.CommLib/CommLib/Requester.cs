/*
 * Runs one command round trip: it builds a DoRequest message, sends it through the transport
 * chosen by the endpoint type, and parses the answer into cmdResult. If the answer is not
 * complete, FetchAnswer polls with GetAnswer messages every 500 ms until a complete answer or an
 * error. Any nonzero code from building, transport or the server's rc stops the chain and is
 * returned.
 */
using System;
using System.IO;
using System.Threading;

using Nordemex.RemoteCommand;
using Nordemex.CommLib.Base;

namespace Nordemex.CommLib
{
    class Requester
    {

        public Requester()
        {
        }

        public Int32 Request(Endpoint endpoint, Cmd cmd, ResultCmd cmdResult)
        {
            Int32 nRc = 0;
            //============================================
            MemoryStream streamRq = new MemoryStream();
            MemoryStream streamRa = new MemoryStream();
            ProtocolManager pm = new ProtocolManager();
            nRc = pm.BuildRequestDoRequest(cmd, streamRq);
            if (nRc == 0)
            {
                IpcProvider ipcProv = new IpcProvider();
                IpcRequester ipcRq = ipcProv.GetRequester((Int32)endpoint.Type);
                // A negative code here (-1, -2 or -3) means the transport failed, and cmdResult is
                // left unread.
                nRc = ipcRq.DoRequest(endpoint, streamRq, streamRa);
                if (nRc == 0)
                {
                    nRc = pm.GetResult(cmdResult, streamRa);
                    if (nRc == 0)
                    {
                        if (cmdResult.CompletionState != Proto.ANSWER.STATE_COMPLETE)
                        {
                            // A failure while polling is returned in place of this first answer's 0.
                            nRc = FetchAnswer(pm, ipcRq, endpoint, cmd, cmdResult);
                        }
                    }
                }
            }

            return nRc;
        }

        /// <summary>
        /// Builds the poll message once and resends it each round. If cmdResult is already
        /// complete, the loop is skipped and 0 is returned.
        /// </summary>
        public Int32 FetchAnswer(ProtocolManager pm, IpcRequester ipcRq, Endpoint endpoint, Cmd cmd,
            ResultCmd cmdResult)
        {
            Int32 nRc = 0;
            MemoryStream streamRq = new MemoryStream();
            MemoryStream streamRa = new MemoryStream();
            //Получить ответ ---------------------------------------------------
            nRc = pm.BuildRequestGetAnswer(cmd, streamRq);
            if (nRc == 0)
            {
                while (cmdResult.CompletionState != Proto.ANSWER.STATE_COMPLETE)
                {
                    nRc = ipcRq.DoRequest(endpoint, streamRq, streamRa);
                    if (nRc != 0)
                    {
                        break;
                    }
                    nRc = pm.GetResult(cmdResult, streamRa);
                    if (nRc != 0)
                    {
                        break;
                    }
                    // Rewinding the reply stream lets the next answer be written from the start.
                    // The request needs no rewind because DoRequest sends streamRq.ToArray(),
                    // which ignores position.
                    streamRq.Seek(0, SeekOrigin.Begin);
                    streamRa.Seek(0, SeekOrigin.Begin);
                    // The loop exits only on a complete state or a nonzero code, waiting 500 ms
                    // between polls.
                    System.Threading.Thread.Sleep(500);
                }
            }

            return nRc;
        }
    }
}
