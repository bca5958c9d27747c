// Replacement of the WinRM scripting library's connection options object (Windows only).
namespace WSManAutomation
{
    public class WSManConnectionOptions : IWSManConnectionOptions
    {
        public string UserName { get; set; }

        public string Password { get; set; }
    }
}
