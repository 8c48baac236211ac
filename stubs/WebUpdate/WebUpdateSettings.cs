// Stand-in for the maker's update service (Help > Check for Updates), which can't be had here.
namespace Branelor.WebUpdate
{
    public class WebUpdateSettings
    {
        public enum enDialogStyle { Developer, User }

        public enDialogStyle DialogStyle { get; set; }

        public SoftwareName.enSoftwareName Software { get; }

        public WebUpdateSettings(SoftwareName.enSoftwareName software)
        {
            Software = software;
        }
    }
}
