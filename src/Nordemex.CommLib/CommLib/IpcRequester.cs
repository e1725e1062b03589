/*
 * Carries one request over TCP and returns the reply bytes. DoRequest resolves the host:port
 * address, connects, and writes a 4-byte length header followed by the request body. It then reads
 * a 4-byte length header and exactly that many reply bytes into streamAnswer. It returns 0 on
 * success, -3 when host lookup throws, -2 when connecting throws, and -1 for a short address,
 * other exceptions, an early close or an oversized reply.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;

using Nordemex.CommLib.Base;

namespace Nordemex.CommLib
{
    /// <summary>
    /// Base for transport-specific senders; DoRequest fills streamAnswer with the reply body and
    /// returns 0 or a negative code.
    /// </summary>
    abstract class IpcRequester
    {
        public abstract Int32 DoRequest(Endpoint ep, MemoryStream stream, MemoryStream streamAnswer);
    }

    class TcpRequester : IpcRequester
    {
        public enum ConnectErrCode
        {
            host_res_er = -3,
            connection_err = -2,
            Ok = 0,
        }

        public LogFile log;

        public override Int32 DoRequest(Endpoint ep, MemoryStream streamSend, MemoryStream streamAnswer)
        {
            TcpClient tcpClient = null;
            NetworkStream ns = null;
            Int32 nRc = 0;
            try
            {
                // Извлекаем из строки с ip-адресом адрес и порт
                //
                String strSpl = ":";
                char[] chSpl = strSpl.ToCharArray();

                String[] strIp = null;
                // Addresses shorter than three characters, including the empty default, are
                // refused before any socket is made.
                if (ep.Address.Length < 3)
                {
                    return -1;
                }
                strIp = ep.Address.Split(chSpl);

                // Splitting "host:7000" gives {"host","7000"}, so the port is 7000. An address
                // with no colon makes strIp[1] throw, and the catch turns that into -1 because nRc
                // is still 0 at that point.
                Int32 nPortNum = Convert.ToInt32(strIp[1]);
                String strPttIp = strIp[0];
                //-------------------------------
                nRc = (Int32)ConnectErrCode.host_res_er;
                IPAddress ipAddress;
                IPAddress.TryParse(strPttIp, out ipAddress);
                // A name that is not an IP literal is looked up by DNS. nRc was set to -3 just
                // before, so an exception from the lookup is reported as a host resolution error.
                if (ipAddress == null)
                {
                    IPAddress[] ipComps = Dns.GetHostAddresses(strPttIp);
                    foreach (IPAddress ip in ipComps)
                    {
                        // When several IPv4 addresses come back, the last one wins. If none is
                        // IPv4, strPttIp stays the host name and TcpClient resolves it itself.
                        if (ip.AddressFamily.ToString() == AddressFamily.InterNetwork.ToString())
                        {
                            strPttIp = ip.ToString();
                        }
                    }

                    nRc = (Int32)ConnectErrCode.connection_err;
                    // Pattern by name !!!
                    //
                    tcpClient = new TcpClient(strPttIp, nPortNum);
                }
                else
                {
                    nRc = (Int32)ConnectErrCode.connection_err;
                    // Pattern by IP-address !!!
                    //
                    tcpClient = new TcpClient(strPttIp, nPortNum);
                }

                // From here on, any exception leaves nRc at 0, and the catch maps it to -1.
                nRc = (int)ConnectErrCode.Ok;

                ns = tcpClient.GetStream();
                Proto.MSG_HDR header = new Proto.MSG_HDR();
                byte[] buffer = streamSend.ToArray();

                //--------------- Отправка заголовка ----------------------
                header.m_iSize = buffer.Length;

                // The header is the body length as a 4-byte little-endian Int32 written by
                // PutHdrToBuffer; the same array is reused to receive the reply header.
                byte[] hdr = new byte[4];
                PutHdrToBuffer(hdr, header);
                ns.Write(hdr, 0, hdr.Length);
                // Отправка остального сообщения
                ns.Write(buffer, 0, buffer.Length);

                //--------------- Получение ответного заголовка ---------------------
                // Like the body below, the header may arrive in parts; 0 means the peer closed early.
                for (Int32 nHdr = 0, nPart; nHdr < hdr.Length; nHdr += nPart)
                {
                    nPart = ns.Read(hdr, nHdr, hdr.Length - nHdr);
                    if (nPart <= 0)
                    {
                        return -1;
                    }
                }
                PutBufferToHdr(ref header, hdr);

                // A reply larger than MAX_MSG_SIZE (3145728 bytes) is refused before the body
                // buffer is allocated.
                if (header.m_iSize > Proto.MAX_MSG_SIZE)
                {
                    return -1;
                }
                //-------------- Получение ответного сообщения ---------------------                   
                buffer = new byte[header.m_iSize];
                Int32 nReaded = 0, nReadedForPart = 0;
                nReaded = 0;
                // Read can return fewer bytes than asked, so this loops until the body is
                // complete. A return of 0 means the server closed early and yields -1.
                while (nReaded < buffer.Length)
                {
                    nReadedForPart = ns.Read(buffer, nReaded, buffer.Length - nReaded);
                    if (nReadedForPart <= 0)
                    {
                        return -1;
                    }
                    nReaded += nReadedForPart;
                }
                //-------------------------------------------------------------------
                streamAnswer.Write(buffer, 0, buffer.Length);

            }
            catch (Exception e)
            {
                e.Message.ToCharArray();
                // Only a nonnegative code is replaced by -1, so a -3 or -2 set before the failing
                // step survives the catch.
                if (nRc > -1)
                {                    
                    nRc = -1;
                }
            }
            finally
            {
                if (tcpClient != null)
                {
                    Socket soc = tcpClient.Client;
                    if (soc != null)
                    {
                        // Linger on with a zero timeout makes Close reset the connection at once
                        // instead of waiting to send remaining data.
                        soc.LingerState = new LingerOption(true, 0);
                        soc.Close();
                    }
                    tcpClient.Close();
                }
            }
            return nRc;
        }

        /// <summary>
        /// Writes m_iSize into the first four bytes of buffer in little-endian order; the buffer
        /// must hold at least four bytes.
        /// </summary>
        private static Int32 PutHdrToBuffer(Byte[] buffer, Proto.MSG_HDR header)
        {
            System.Text.ASCIIEncoding encoding = new System.Text.ASCIIEncoding();
            MemoryStream ms = new MemoryStream(buffer);
            BinaryWriter bw = new BinaryWriter(ms, encoding);
            bw.Write(header.m_iSize);

            return 0;
        }

        /// <summary>
        /// Reads the first four bytes of buffer as a little-endian Int32 into m_iSize, the reverse
        /// of PutHdrToBuffer.
        /// </summary>
        private static Int32 PutBufferToHdr(ref Proto.MSG_HDR header, Byte[] buffer)
        {
            System.Text.ASCIIEncoding encoding = new System.Text.ASCIIEncoding();
            MemoryStream ms = new MemoryStream(buffer);
            BinaryReader br = new BinaryReader(ms, encoding);
            header.m_iSize = br.ReadInt32();

            return 0;
        }

    }
}
