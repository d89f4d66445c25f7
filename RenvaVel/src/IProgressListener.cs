namespace RenvaVel
{
    /// <summary>Marks the window that shows the progress of the application's long jobs.</summary>
    public interface IProgressListener
    {
    }
}
