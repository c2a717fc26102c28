namespace Symelor.Garlenor.SmartCom.Drivers
{
    /// <summary>
    /// This delegate type is used to inform subscribers about bytes that are incoming through
    /// the serial channel.
    /// </summary>
    /// <param name="data">The received byte.</param>
    internal delegate void BinaryDataReceivedDelegate(byte data);

    /// <summary>
    /// This delegate type is used to inform subscribers about non-HighLevel-frame text that are incoming through
    /// the serial channel.
    /// </summary>
    /// <param name="text">The received text.</param>
    internal delegate void ReceivedTextDelegate(string text);

    /// <summary>
    /// This delegate type is used to inform subscribers about a complete incoming
    /// HighLevel frame that is incoming through the serial channel.
    /// </summary>
    /// <param name="frame"></param>
    internal delegate void ReceiveFrameDelegate(HighLevelFrame frame);

	/// <summary>
	/// The flag reports whether the physical channel opened.
	/// </summary>
	internal delegate void OpenPhysicalResultDelegate(bool connected);

    /// <summary>
    /// Takes no arguments, so subscribers learn only that the carrier was lost.
    /// </summary>
    internal delegate void CarrierNotAvailableHandler();
}
