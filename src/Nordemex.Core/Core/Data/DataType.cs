namespace Nordemex.Core.Data
{
    /// <summary>
    /// RtItem starts at 0, so RtAlarm, HdaItem and HdaAlarm are 1, 2 and 3.
    /// </summary>
    public enum DataSourceType { Invalid = -1, RtItem = 0, RtAlarm, HdaItem, HdaAlarm };

    public enum DataHistoryType { Invalid = -1, Local = 0, External }
}
