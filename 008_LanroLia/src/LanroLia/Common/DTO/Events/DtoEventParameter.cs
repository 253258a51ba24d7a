namespace LanroLia.Common.DTO.Events
{
    /// <summary>
    /// One named parameter of an event.
    /// </summary>
    public class DtoEventParameter
    {
        public string Name { get; set; }

        public string Value { get; set; }
    }
}
