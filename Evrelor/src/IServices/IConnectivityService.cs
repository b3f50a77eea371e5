namespace Evrelor.IServices
{
    /// <summary>
    /// Platform service (DependencyService): the kind of network the device is on.
    /// </summary>
    public interface IConnectivityService
    {
        bool IsConnectedWifi();

        bool IsConnectedFast();
    }
}
