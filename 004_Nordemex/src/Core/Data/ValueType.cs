using System;
using System.Runtime.Serialization;

namespace Nordemex.Core.Data
{
    [DataContract()]
    public enum Quality
    {
        Good = 0,
        Bad = 1,
        Uncertain = 2,
        Corrected = 3
    }

    [DataContract()]
    public enum ValueType
    {
        /// <summary>
        /// String follows Any, so String, Number, Boolean and Array are 2 to 5.
        /// </summary>
        Empty = 0,
        Any = 1,
        String,
        Number,
        Boolean,
        Array
    }
}
