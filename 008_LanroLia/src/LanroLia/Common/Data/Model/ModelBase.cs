using System.Runtime.Serialization;

namespace LanroLia.Common.Data.Model
{
    /// <summary>
    /// Root of the REST models. Its data contract makes every derived model opt-in for Newtonsoft,
    /// so only DataMember members are written, under their DataMember names.
    /// </summary>
    [DataContract]
    public abstract class ModelBase
    {
    }
}
