/*
 * Report output formats, each a separate bit, so Pdf and Excel together make 0x5.
 */
using Nordemex.Report;
using Nordemex.Core.Generation;
using Nordemex.Core.Data;

namespace Nordemex.Report
{
    public enum FormatType : int
    {
        Unknown = 0x0,
        Pdf = 0x1,
        Excel = 0x4,
        Web = 0x8,
        Txt = 0x40,
        Mhtml = 0x80,
        GenerateDirect = 0x100
    }
}
