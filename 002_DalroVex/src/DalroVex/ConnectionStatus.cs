namespace DalroVex
{
    public enum ConnectionStatus
    {
        Unknown, StartingUp, Online, ShuttingDown, Offline
    }
}
