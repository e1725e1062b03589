using Nordemex.Report;

namespace WebCore
{
    /// <summary>
    /// Bits of ReportInfoStruct.m_ReportFormat that tell which outputs a report makes.
    /// </summary>
    public static class ReportFormat
    {
        public const FormatType USE_FILE_PDF = FormatType.Pdf;
        public const FormatType USE_FILE_XLS = FormatType.Excel;
        public const FormatType USE_FILE_WEB = FormatType.Web;
    }
}
