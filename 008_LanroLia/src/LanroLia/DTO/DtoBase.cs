namespace LanroLia.DTO
{
    /// <summary>
    /// Base of the stored entities: Uid holds the key, which each entity shows under its own key
    /// property.
    /// </summary>
    public abstract class DtoBase<T>
    {
        public T Uid { get; set; }
    }
}
