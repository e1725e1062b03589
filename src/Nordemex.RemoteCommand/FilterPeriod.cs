/*
 * Says whether a filter's date and time parts are relative or absolute.
 */
namespace Nordemex.RemoteCommand
{
    public enum FilterPeriod
    {
        RelativeTime = 0,
        RelativeDate_AbsoluteTime = 1,
        AbsoluteTime = 2,
        AbsoluteDate_RelativeTime = 3
    }
}
