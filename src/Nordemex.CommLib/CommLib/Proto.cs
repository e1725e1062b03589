/*
 * Constants shared by both sides of the wire protocol: protocol versions, request types, answer
 * states and the size limit for one reply body. It also holds the length header struct framed by
 * TcpRequester.
 */
using System;

namespace Nordemex.CommLib
{
    class Proto
    {

        /// <summary>
        /// 3145728 is 3 × 1024 × 1024; TcpRequester refuses a reply header that announces more.
        /// </summary>
        public const Int32 MAX_MSG_SIZE = 3145728;	// 3Мбайта, максимальный размер сообщения

        public const Int32 PROTO_VERSION_1 = 100;
        public const Int32 PROTO_VERSION_450 = 450;
        public const Int32 PROTO_VERSION_CURRENT = PROTO_VERSION_450;

        public struct MSG_HDR
        {

            public Int32    m_iSize;    	// размер тела сообщения

        }

        public struct REQUEST
        {

            public const Int32	TYPE_DO_REQUEST = 500;
            public const Int32	TYPE_GET_ANSWER = 510;

        }

        public struct ANSWER
        {

            public const Int32 STATE_COMPLETE = 200;	// команда выполнена
            public const Int32 STATE_INPROGRESS = 210;	// команда выполняется
        }

    }
}
