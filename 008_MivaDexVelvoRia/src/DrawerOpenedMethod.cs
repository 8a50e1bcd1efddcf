namespace MivaDex.VelvoRia
{
    /// <summary>
    /// How a drawer was opened: the status bit (EmulationStatusParser) is 0 for a command, 1 by hand.
    /// </summary>
    public enum DrawerOpenedMethod
    {
        ByCommand = 0,
        ByHand = 1
    }
}
