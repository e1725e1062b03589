/*
 * Copies an SReportFile's name, generation time as text and format into a serializable report
 * record.
 */
using System;
using System.Runtime.Serialization;
using WebCore;

namespace MobilePortal.Data
{
	[DataContract()]
	public class ReportFile
	{
		[DataContract()]
		public enum FileFormat {
			[EnumMember()]	Pdf,
			[EnumMember()]	Excel,
			[EnumMember()]	Unset
		};
		
		[DataMember()]
		public String name;
		[DataMember()]
		public String genTime;
		[DataMember()]
		public FileFormat format;

		public ReportFile(SReportFile file)
		{
			format = FileFormat.Unset;
			name = file.fileName;
			genTime = file.fileTime.ToString();
			// Cast by numeric value, replacing the Unset default assigned first.
			format = (FileFormat)file.Format;
		}
	}
}
