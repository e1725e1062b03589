using Nordemex.Report;
using Nordemex.Core.Data;


namespace Nordemex.Core.Generation
{
    /// <summary>
    /// Describes state of every generating request
    /// </summary>
    public enum RequestState {Invalid=0, WaitProcessing, InProgress, Complete};
}
