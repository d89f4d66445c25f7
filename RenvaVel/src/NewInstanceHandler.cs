namespace RenvaVel
{
    /// <summary>Called in the first instance with the arguments a later launch passed on.</summary>
    public delegate void NewInstanceHandler(string[] args);
}
