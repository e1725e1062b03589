using System.IO;

namespace Nordemex.Core.Data
{
    /// <summary>
    /// Interface for serializable classes
    /// You can convert your class to octetstream with GetStreamSize and ToStream 
    /// and make an instance from existing octetstream with FromStream
    /// </summary>
    public interface IStreamable
    {
        /// <summary>
        /// Number of bytes ToStream will write; implementations must keep it in step with ToStream.
        /// </summary>
        int GetStreamSize();

        //Function called to save the object to stream
        bool ToStream(BinaryWriter writer);

        //Function called to set the object from the stream
        bool FromStream(BinaryReader reader);
    }
}
