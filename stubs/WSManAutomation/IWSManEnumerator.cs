// Replacement of the WinRM scripting library's enumerator interface (Windows only).
namespace WSManAutomation
{
    public interface IWSManEnumerator
    {
        string ReadItem();

        bool AtEndOfStream { get; }
    }
}
