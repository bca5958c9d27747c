// Replacement of the WinRM scripting library's session interface (Windows only).
namespace WSManAutomation
{
    public interface IWSManSession
    {
        string Get(string resourceUri, int flags);

        string Put(string resourceUri, string resource, int flags);

        string Invoke(string actionUri, string resourceUri, string parameters, int flags);

        object Enumerate(string resourceUri, string filter, string dialect, int flags);
    }
}
