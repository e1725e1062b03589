/*
 * Units for a fixed period. Second is numbered last, at 7.
 */
namespace Nordemex.RemoteCommand
{
    public enum FixedPeriodUnit
    {
        minute = 0,
        hour = 1,
        day = 2,
        week = 3,
        month = 4,
        quarter = 5,
        year = 6,
        second = 7
    }
}
