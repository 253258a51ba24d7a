using System.Runtime.Serialization;

namespace LanroLia.Common.Data.Model
{
    /// <summary>
    /// A model with an identifier, exchanged as "id".
    /// </summary>
    [DataContract]
    public abstract class ModelObject : ModelBase
    {
        /// <summary>
        /// Leaves Id null; a reader sets it from "id" afterwards.
        /// </summary>
        protected ModelObject()
        {
        }

        protected ModelObject(string id)
        {
            Id = id;
        }

        [DataMember(Name = "id")]
        public string Id { get; protected set; }
    }
}
