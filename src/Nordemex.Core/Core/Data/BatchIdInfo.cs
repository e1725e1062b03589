/*
 * Carries one batch identifier with its start and end times, and DataMember exposes all three
 * properties to data contract serialization.
 */
using System.Runtime.Serialization;

namespace Nordemex.Core.Data
{
    [DataContract()]
    public class BatchIdInfo
    {
        [DataMember()]
        public string Id
        {
            get;
            set;
        }

        [DataMember()]
        public System.DateTime TimeStart
        {
            get;
            set;
        }

        [DataMember()]
        public System.DateTime TimeEnd
        {
            get;
            set;
        }
    }
}
