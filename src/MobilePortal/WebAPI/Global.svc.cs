/*
 * Holds one process-wide error text that the report operations overwrite on failure, and returns
 * it to clients through a WCF operation.
 */
using System.ServiceModel;
using System.ServiceModel.Activation;
using WebCore;
using Nordemex.RemoteCommand;
using Nordemex.CommLib;


namespace MobilePortal.WebAPI
{
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    [ServiceContract(Namespace = "", SessionMode = SessionMode.Allowed)]
    public class Globals
    {
        /// <summary>
        /// The field is static, so every session and request shares it, and the latest writer wins.
        /// </summary>
        public static string LastErrorMessage = "no error";

        [OperationContract]
        public string GetLastError()
        {
            return LastErrorMessage;
        }
    }
}
