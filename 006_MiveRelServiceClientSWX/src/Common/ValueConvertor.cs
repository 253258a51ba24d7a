namespace MiveRel.Service.Client.Common
{
    public static class ValueConvertor
    {
        /// <summary>
        /// A 64-bit value from its high and low 32-bit halves.
        /// </summary>
        public static long ConvertFrom32BitTo64(uint high, uint low)
        {
            return (long)(((ulong)high << 32) | low);
        }
    }
}
