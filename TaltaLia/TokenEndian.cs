namespace TaltaLia
{
    /// <summary>
    /// Enumeration which describes which endian setting is used by the vendor commands.
    /// </summary>
    public enum TokenEndian
    {
        /// <summary>
        /// Big Endian is used.
        /// </summary>
        BigEndian,
        /// <summary>
        /// Low Endian is used.
        /// </summary>
        LowEndian,
    }
}
