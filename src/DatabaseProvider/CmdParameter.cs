/*
 * Carries one named parameter value as a data contract, so it can be serialized between services.
 */
using System.Data.SqlTypes;
using System.Data.SqlClient;
using System.Data.Common;
using System.Runtime.Serialization;

namespace DatabaseProvider
{
    [DataContract]
    public class CmdParameter
    {
        [DataMember]
        public string ParameterName;
        [DataMember]
        public object Value;
    }
}
