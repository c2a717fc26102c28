namespace Symelor.Garlenor.LegicAdvant2000
{
    /// <summary>
    /// Marks the answers of the GetTxpInfo command (TxpInfo, FsInfo, SegmentInfo).
    /// </summary>
    public interface ITxpInfo
    {
    }
}
