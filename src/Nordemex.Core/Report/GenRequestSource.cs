namespace Nordemex.Report
{
    /// <summary>
    /// Source of generating request
    /// </summary>
    public enum GenRequestSource { Unset = 0, RMC = 1, WEB = 2, Mobile = 3 };
}
