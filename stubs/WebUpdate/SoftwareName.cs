// Stand-in for the maker's update service (Help > Check for Updates), which can't be had here.
namespace Branelor.WebUpdate
{
    public static class SoftwareName
    {
        public enum enSoftwareName { Cardio2D }
    }
}
