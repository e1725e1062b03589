/*
 * Data contract enums for value quality and value kind, where EnumMember exposes each member to
 * data contract serialization.
 */
using System;
using System.Runtime.Serialization;

namespace Nordemex.Core.Data
{
    [DataContract()]
    public enum Quality
    {
        [EnumMember()] Good = 0,
        [EnumMember()] Bad = 1,
        [EnumMember()] Uncertain = 2,
        [EnumMember()] Corrected = 3
    }

    [DataContract()]
    public enum ValueType
    {
        [EnumMember()] Empty = 0,
        [EnumMember()] Any = 1,
        /// <summary>
        /// Numbering continues implicitly from Any, so String is 2 and Array is 5.
        /// </summary>
        [EnumMember()] String,
        [EnumMember()] Number,
        [EnumMember()] Boolean,
        [EnumMember()] Array
    }
}
