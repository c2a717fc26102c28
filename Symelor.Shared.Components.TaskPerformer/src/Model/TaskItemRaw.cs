/*
 * Plain settable data for one task entry: display and grouping keys, the executable with its
 * command-line arguments, an image file name, a default name, a tag and a visibility flag.
 */
namespace Symelor.Shared.Components.TaskPerformer.Model
{
    public class TaskItemRaw
    {
        public bool IsVisible { get; set; }
        public string GroupKey { get; set; }
        public string GroupKeyTranslationKey { get; set; }
        public string TranslationKey { get; set; }
        public string Key { get; set; }
        public string FullExecutableName { get; set; }
        public string CommandLineArguments { get; set; }
        public string ImageFileName { get; set; }
        public string DefaultName { get; set; }
        public string Tag { get; set; }
    }
}
