using System.Runtime.Serialization;

namespace LanroLia.Common.Data.Model
{
    /// <summary>
    /// A model without an identifier.
    /// </summary>
    [DataContract]
    public abstract class ShortModelObject : ModelBase
    {
    }
}
