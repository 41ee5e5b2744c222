/*
 * Declares a WCF contract that loads and saves per-company regex settings as one Param object.
 */
using System.ServiceModel;
using Focus.Common.DataStructs;
namespace Focus.Common.BL
{
    [ServiceContract]
    public interface IRegex
    {
        [OperationContract]
        Param LoadRegexValues(int iComp);
         [OperationContract]
        bool SaveRegexValues(Param ret,int iComp);
    }
}
