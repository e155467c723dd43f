namespace Quadalor_Common.Interfaces.Visualizations
{
    /// <summary>
    /// A screen with a progress bar from 0 to 100.
    /// </summary>
    public interface IProgressVisualization
    {
        double ProgressValue { get; set; }
    }
}
