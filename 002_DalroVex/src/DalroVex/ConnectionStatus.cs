namespace DalroVex
{
    public enum ConnectionStatus
    {
        /// <summary>
        /// Aliases share values, so Connected == Online and Lost == Offline compare equal.
        /// </summary>
        Unknown, StartingUp, Online, ShuttingDown, Offline,
        // The names the app's device clients give the same states.
        Connecting = StartingUp, Connected = Online, CONNECTED = Online,
        Disconnected = Offline, DISCONNECTED = Offline, Lost = Offline, Unreachable = Offline
    }
}
