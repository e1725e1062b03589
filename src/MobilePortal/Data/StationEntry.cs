/*
 * Serializable pair of a station name and URL, set field by field after the empty constructor.
 */
using System;
using System.Runtime.Serialization;

namespace MobilePortal.Data
{
	[DataContract()]
	public class StationEntry
	{
		[DataMember()]
		public String stationName;
		[DataMember()]
		public String stationURL;

		public StationEntry()
		{
		}
	}
}
