using System.Data.SqlTypes;
using System.Data.SqlClient;
using System.Data.Common;
using System.Runtime.Serialization;

namespace DatabaseProvider
{
    /// <summary>
    /// Serializable over WCF. Only the name and value travel across the wire.
    /// </summary>
    [DataContractAttribute()]
    public class CmdParameter
    {
        [DataMemberAttribute()]
        public string ParameterName;
        [DataMemberAttribute()]
        public object Value;
    }
}
