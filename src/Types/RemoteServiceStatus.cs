namespace DLC.ConfigUtility.Types
{
    /// <summary>
    /// The Status values of the controller's GetRemoteServicesAPIStatus method.
    /// </summary>
    public enum RemoteServiceStatus
    {
        Ready = 0,
        NotReady = 1
    }
}
