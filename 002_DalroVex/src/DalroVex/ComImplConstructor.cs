namespace DalroVex
{
    /// <summary>
    /// A DeviceStem represents the information about a com, if we're not connected.  The constructor for an IDevice will take a DeviceStem.
    /// </summary>
    /// <param name="stem"></param>
    /// <returns></returns>
    public delegate IDevice ComImplConstructor(IDeviceStem stem);
}
