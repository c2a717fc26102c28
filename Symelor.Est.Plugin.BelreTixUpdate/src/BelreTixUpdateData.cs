/*
 * Carries the chosen firmware file path between the wizard and its steps.
 */
namespace Symelor.Est.Plugin.BelreTixUpdate
{
    public class BelreTixUpdateData
    {
        public string FullFileName { get; set; }
    }
}
