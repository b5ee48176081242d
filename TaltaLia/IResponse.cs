namespace TaltaLia
{
    /// <summary>
    /// Interface defines the response of the device.
    /// </summary>
    public interface IResponse
    {
        /// <summary>
        /// Gets the command of the response to distinguish what command was issued.
        /// </summary>
        IExchangeCommand command
        {
            // Only a getter is declared, so code holding an IResponse cannot change which issued
            // command the response is tied to.
            get;
        }

        /// <summary>
        /// Gets the command send by the device.
        /// </summary>
        byte cmd
        {
            get;
        }

        /// <summary>
        /// Gets the wValue of the response.
        /// </summary>
        ushort wValue
        {
            get;
        }

        /// <summary>
        /// Gets the wIndex of the response..
        /// </summary>
        ushort wIndex
        {
            get;
        }

        /// <summary>
        /// Gets the length of the WLength response.
        /// </summary>
        ushort wLength
        {
            // Only a getter is declared, so this length can be read but not reset through the
            // interface.
            get;
        }

        /// <summary>
        /// Method parses the response to encapsulate the outcome in readable string.
        /// </summary>
        /// <returns>The result of the device.</returns>
        string ParseResponse();
    }
}
