/*
 * Two request states with fixed integer values 2 and 3, so the default value 0 matches neither.
 */
namespace wsmanutilities
{
    public enum RequestState
    {
        EnableUser = 2,
        DisableUser = 3
    }
}
