// Stand-in for Iocomp.Types.ScaleType of Iocomp's plot component, which can't be had. The program
// only passes Log10 to OfflineParameter.XScaleType; the plots draw with ZedGraph.
namespace Iocomp.Types
{
    /// <summary>
    /// Scale of a plot axis.
    /// </summary>
    public enum ScaleType { Linear, Log10 }
}
