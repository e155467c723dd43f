namespace Quadalor_Common.Interfaces.Base
{
    /// <summary>
    /// What a pane needs of the host's document: making the changes in a range final.
    /// </summary>
    public interface IHostAssembly
    {
        void AcceptRevision(object range);
    }
}
