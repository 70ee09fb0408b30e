namespace TelbeRen.Controls
{
    /// <summary>
    /// The work that VFProgressButton.DoWork runs on a thread-pool thread.
    /// </summary>
    public delegate void AsyncWorkerDelegate();
}
