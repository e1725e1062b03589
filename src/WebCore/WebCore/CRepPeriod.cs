/*
 * Plain value structs that describe report time periods: a fixed period (name, type and value), an
 * absolute from/to range split into integer date and time fields, relative from/to offsets in
 * days, hours, minutes and seconds, a batch-based selection with an optional batch id interval,
 * and a single point in time. Each struct has an Init that resets its fields to zero, false or
 * empty strings. Absolute can be filled from two DateTime values and prints either end, and
 * OriginalTimePeriod prints itself, all in the same day/month/year hour:minute:second layout.
 */
using System;

namespace WebCore
{
//
//	Fixed contains members of fixed time period.
//
public struct Fixed
{
public	string	strPeriod;
public	string	strType;
public	int		iValue;


/// <summary>
/// Strings are reset to empty rather than null, so callers can read their Length after Init.
/// </summary>
public void Init()
{
	strPeriod	= "";
	strType		= "";
	iValue		= 0;
}

};



//
//	Absolute contains members of absolute time period.
//
public struct Absolute
{
public	int		iFromDay;
public	int		iFromMonth;
public	int		iFromYear;
public	int		iFromHour;
public	int		iFromMinute;
public	int		iFromSecond;

public	int		iToDay;
public	int		iToMonth;
public	int		iToYear;
public	int		iToHour;
public	int		iToMinute;
public	int		iToSecond;

/// <summary>
/// SetFrom and SetTo never change this flag; only Init clears it.
/// </summary>
public	bool	useUTCTime;


public void Init()
{
	iFromDay	= 0;
	iFromMonth	= 0;
	iFromYear	= 0;
	iFromHour	= 0;
	iFromMinute	= 0;
	iFromSecond	= 0;

	iToDay		= 0;
	iToMonth	= 0;
	iToYear		= 0;
	iToHour		= 0;
	iToMinute	= 0;
	iToSecond	= 0;

	useUTCTime	= false;
}


/// <summary>
/// Only whole seconds are copied; milliseconds and the DateTime's Kind are dropped.
/// </summary>
public void SetFrom(DateTime from)
{
	iFromYear	= from.Year;
	iFromMonth	= from.Month;
	iFromDay	= from.Day;

	iFromHour	= from.Hour;
	iFromMinute	= from.Minute;
	iFromSecond = from.Second;
}


public void SetTo(DateTime to)
{
	iToYear		= to.Year;
	iToMonth	= to.Month;
	iToDay		= to.Day;
		 
	iToHour		= to.Hour;
	iToMinute	= to.Minute;
	iToSecond	= to.Second;
}


/// <summary>
/// 0 selects the start and 1 the end; any other value falls back to the start, so ToString(7)
/// returns the same text as ToStringFrom().
/// </summary>
public string ToString(int what)
{
	switch(what) {
		case 0:
			return ToStringFrom();
		case 1:
			return ToStringTo();
		default:
			return ToStringFrom();
	}
}
    

/// <summary>
/// Day, month, hour, minute and second are padded to two digits with "{0:00}", but the year is
/// appended unpadded; after Init this gives "00/00/0 00:00:00".
/// </summary>
public string ToStringFrom()
{
System.Text.StringBuilder sb = new System.Text.StringBuilder();

sb.AppendFormat("{0:00}", iFromDay);
	sb.Append("/");
sb.AppendFormat("{0:00}", iFromMonth);
	sb.Append("/");
	sb.Append(iFromYear);
	sb.Append(" ");
sb.AppendFormat("{0:00}", iFromHour);
	sb.Append(":");
sb.AppendFormat("{0:00}", iFromMinute);
	sb.Append(":");
sb.AppendFormat("{0:00}", iFromSecond);
		
	return sb.ToString();
}
   

/// <summary>
/// Same layout as ToStringFrom, built from the end fields.
/// </summary>
public string ToStringTo()
{
System.Text.StringBuilder sb = new System.Text.StringBuilder();

sb.AppendFormat("{0:00}", iToDay);
	sb.Append("/");
sb.AppendFormat("{0:00}", iToMonth);
	sb.Append("/");
	sb.Append(iToYear);
	sb.Append(" ");
sb.AppendFormat("{0:00}", iToHour);
	sb.Append(":");
sb.AppendFormat("{0:00}", iToMinute);
	sb.Append(":");
sb.AppendFormat("{0:00}", iToSecond);

	return sb.ToString();
}

};



//
//	Relative contains members of relative time period.
//
public struct Relative
{
public	int		iFromDays;
public	int		iFromHours;
public	int		iFromMinutes;
public	int		iFromSeconds;

public	int		iToDays;
public	int		iToHours;
public	int		iToMinutes;
public	int		iToSeconds;


public void Init()
{
	iFromDays		= 0;
	iFromHours		= 0;
	iFromMinutes	= 0;
	iFromSeconds	= 0;
		
	iToDays			= 0;
	iToHours		= 0;
	iToMinutes		= 0;
	iToSeconds		= 0;
}

};



//
//	BatchBased contains members of batch-based time period.
//
public struct BatchBased
{
   	public string strBatchName;
   	public string strMode;
   	public int iCount;
   	public string strAbsoluteName;
	public bool		bSpecificBatchId;

	public SpecificBatchId specificBatchId;
		

/// <summary>
/// Only the batch name, mode, count and flag are reset; strAbsoluteName and specificBatchId keep
/// whatever they held.
/// </summary>
public void Init()
{
	strBatchName = "";
	strMode = "";
	iCount = 0;
	bSpecificBatchId = false;
}

};



//
//	SpecificBatchId contains members of specific BatchId period.
//
public struct SpecificBatchId
{
	public string strBatchIdIntervalFrom;
	public string strBatchIdIntervalTo;


public void Init()
{
	strBatchIdIntervalTo = "";
	strBatchIdIntervalFrom = "";
}

};



//
//	OriginalTimePeriod contains members of original time period.
//
public struct OriginalTimePeriod
{
	public int iDay;
	public int iMonth;
	public int iYear;
	public int iHour;
	public int iMinute;
	public int iSecond;


public void Init()
{
	iDay = 0;
	iMonth = 0;
	iYear = 0;
	iHour = 0;
	iMinute = 0;
	iSecond = 0;
}


/// <summary>
/// Uses the same layout as Absolute's ToStringFrom, so day 5, month 3, year 7, 9:04:02 prints as
/// "05/03/7 09:04:02".
/// </summary>
public override string ToString()
{
System.Text.StringBuilder sb = new System.Text.StringBuilder();

sb.AppendFormat("{0:00}", iDay);
	sb.Append("/");
sb.AppendFormat("{0:00}", iMonth);
	sb.Append("/");
	sb.Append(iYear);
	sb.Append(" ");
sb.AppendFormat("{0:00}", iHour);
	sb.Append(":");
sb.AppendFormat("{0:00}", iMinute);
	sb.Append(":");
sb.AppendFormat("{0:00}", iSecond);

	return sb.ToString();
}

};

}
