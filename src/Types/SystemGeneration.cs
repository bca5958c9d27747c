namespace DLC.ConfigUtility.Types
{
    /// <summary>
    /// Ordered: CompareLifecycleControllerVersion treats a later value as a newer system.
    /// </summary>
    public enum SystemGeneration
    {
        Monolithic,
        Modular
    }
}
