/*
 * Reports the state of a generation request together with the web elements and their data values.
 * Two ints, the request state and then the return code, are written through Serializer, and the
 * element list follows through the writer.
 */
using Nordemex.Core;
using Nordemex.Core.Data;
using Nordemex.Core.Generation;

using System.IO;
using System.Text;

namespace Nordemex.RemoteCommand
{
    /// <summary>
    /// Antwortobjekt für Statusanfrage der einzelnen Generierungsanfragen
    /// </summary>
    public class ResultCmdGetRepObjValRqState : ResultCmd
    {
        public RequestState RqState;  // Status der Anfrage
        public WebElementList WebElements = new WebElementList(); // Liste der Webelemente mit ihren Datenwerten

        /// <summary>
        /// Rückgabewert
        /// Err Rc;
        /// </summary>
        public Err Rc;

        public ResultCmdGetRepObjValRqState()
        {
            // A new object starts as Complete with an undefined return code until both are set.
            RqState = RequestState.Complete;
            Rc = Err.Undefined; // 19 als default, da 0 mit NORDEMEX_OK belegt ist.
        }

        public override int GetStreamSize()
        {
            // 8 is the two ints for RqState and Rc.
            return 8 + WebElements.GetStreamSize();
        }

        public override void ToStream(MemoryStream stream)
        {
            if (stream != null)
            {
                BinaryWriter writer = new BinaryWriter(stream, new UTF8Encoding());

                Serializer.ToStream(stream, (int)RqState);
                Serializer.ToStream(stream, (int)Rc);

                WebElements.ToStream(writer);
            }
        }

        public override void FromStream(MemoryStream stream)
        {
            if (stream != null)
            {
                BinaryReader reader = new BinaryReader(stream, new UTF8Encoding());

                // One temporary int receives both values in turn; each is cast to its enum before
                // the next read overwrites it.
                int help = 0;
                Serializer.FromStream(stream, ref help);
                RqState = (RequestState)help;

                Serializer.FromStream(stream, ref help);
                Rc = (Err)help;

                WebElements.FromStream(reader);
            }            
        }
    }
}
