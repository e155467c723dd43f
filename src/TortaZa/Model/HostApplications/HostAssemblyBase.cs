using Microsoft.Office.Interop.Word;
using Quadalor_Common.Interfaces.Base;

namespace TortaZa.Model.HostApplications
{
    /// <summary>
    /// What every document of the host offers the pane.
    /// </summary>
    public abstract class HostAssemblyBase : IHostAssembly
    {
        public void AcceptRevision(object range)
        {
            (range as Range)?.Revisions.AcceptAll();
        }
    }
}
