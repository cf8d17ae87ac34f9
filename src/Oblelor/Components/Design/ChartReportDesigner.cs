namespace Oblelor.Components.Design
{
    /// <summary>
    /// The Visual Studio design-time designer that ChartReport's [Designer] attribute names. It is
    /// not in the repository and is never used at run time; this empty class only lets the
    /// attribute stand.
    /// </summary>
    public class ChartReportDesigner
    {
    }
}
