// Replacement of the WinRM scripting library's connection options (Windows only).
namespace WSManAutomation
{
    public interface IWSManConnectionOptions
    {
        string UserName { get; set; }

        string Password { get; set; }
    }
}
