namespace TaltaLia
{
    /// <summary>
    /// Interface for the exchange command.
    /// </summary>
    public interface IExchangeCommand
    {
        /// <summary>
        /// The command to be issued.
        /// </summary>
        byte cmd
        {
            get;
        }

        /// <summary>
        /// The wValue to be send to the device.
        /// </summary>
        ushort wValue
        {
            get;
        }

        /// <summary>
        /// The wIndex to be send to the device.
        /// </summary>
        ushort wIndex
        {
            get;
        }

        /// <summary>
        /// The additional data to be send to the device.
        /// </summary>
        byte[] additionalCommand
        {
            get;
            set;
        }

        /// <summary>
        /// The total length of the answer to be expected.
        /// </summary>
        int responseLength
        {
            get;
        }

        /// <summary>
        /// Method tells whether the command is prepared.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if [is command prepared]; otherwise, <c>false</c>.
        /// </returns>
        bool commandPrepared();
    }
}
