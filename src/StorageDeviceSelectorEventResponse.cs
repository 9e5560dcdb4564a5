namespace BRIRIVO
{
    /// <summary>
    /// Options for how to handle a failed storage device selection or re-selection attempt
    /// </summary>
    public enum StorageDeviceSelectorEventResponse
    {
        /// <summary>
        /// Leave the storage device as it was
        /// </summary>
        None,

        /// <summary>
        /// Prompt the user to select a new device
        /// </summary>
        Prompt,

        /// <summary>
        /// Asks the user to re-select the same device. Useful when a device has been removed
        /// and the user has the opportunity to reconnect it.
        /// </summary>
        Force
    };
}
