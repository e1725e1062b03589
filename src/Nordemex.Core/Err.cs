/*
 * Numeric result codes grouped by hundreds: general codes from 0, calculation codes from 201,
 * database codes from 301, web codes from 401 and batch codes from 501.
 */
namespace Nordemex
{
    /// <summary>
    /// Error codes
    /// </summary>
    public enum Err : int
    {
        /// <summary>
        /// Every value is explicit, so a code cast to or from int keeps its meaning even if members
        /// are reordered.
        /// </summary>
        Ok = 0,
        AccessDenied = 1,
        PluginReinitRequired = 2,
        MemoryAllocationErr = 3,
        BadType = 4,
        BadParam = 5,
        NotFound = 6,
        CreateErr = 7,
        InitErr = 8,
        DuplicateErr = 9,
        System = 10,
        NotSupported = 11,
        OutOfRange = 12,
        Ready = 14,
        TimeOut = 15,
        Sequence = 16,
        File = 17,
        LicenseErr = 18,
        Undefined = 19,

        NoDataToCalculate = 201,
        NotEnoughDataToCalculate = 202,
        InvalidCalcResult = 203,

        DbNotFound = 301,
        DbQueryFailed = 302,
        DbNoData = 303,
        DbConnectionFailed = 304,
        DbCreateFailed = 305,
        DbException = 306,
        MainProjDbNotFound = 307,
        AllProjDbNotFound = 308,

        WebLicense = 401,
        WebNotInstalled = 402,

        DBatchGeneral = 501,
        DBatchNotRunning = 502,
        DBatchInvalidBatchId = 503,
        DBatchInvalidData = 504,
        DBatchBatchStartFailed = 505,
    }
}
