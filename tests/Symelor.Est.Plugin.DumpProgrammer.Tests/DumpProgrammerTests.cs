using Symelor.Est.Plugin.DumpProgrammer;
using Symelor.Est.Plugin.DumpProgrammer.Steps;
using Symelor.Garlenor.PumoriController.ResultCodes;
using Symelor.Shared.Globalization.Translation;
using Symelor.Shared.Wpf.Wizard;
using Xunit;

namespace Symelor.Est.Plugin.DumpProgrammer.Tests
{
    /// <summary>
    /// The WPF-free parts of the plug-in: the zip file name and the finished step. The other steps
    /// and the window call WPF, which Mono lacks; the dump itself is tested with 015.
    /// </summary>
    public class DumpProgrammerTests
    {
        private class FinishedWizard : WizardNavigatorBase<DumpProgrammerData>
        {
            protected override void OnAddSteps()
            {
                AddStep(new StepFinished());
            }
        }

        [Theory]
        [InlineData(@"C:\Dumps", "dump", @"C:\Dumps\dump.zip")]
        [InlineData(@"C:\Dumps\", "Dump.ZIP", @"C:\Dumps\Dump.ZIP")]
        public void OverwriteQuestionNamesTheZipFileTheDumpWrites(string directoryName, string fileName, string expected)
        {
            // The first step asks about CreateFullFileName; the dump writes FullFileName of the name
            // as the first step stores it, which always ends in ".zip".
            var data = new DumpProgrammerData { DirectoryName = directoryName, FileName = expected.Substring(expected.LastIndexOf('\\') + 1) };

            Assert.Equal(expected, DumpProgrammerData.CreateFullFileName(directoryName, fileName));
            Assert.Equal(expected, data.FullFileName);
        }

        [Theory]
        [InlineData(CommandResult.Successful, "WizardDumpPdFinishedDescriptionSuccessful")]
        [InlineData(CommandResult.Pd1460WriteFileError, "WizardDumpPdFinishedDescriptionErrorWritingFile")]
        [InlineData(CommandResult.CommunicationConnectionLost, "WizardDumpPdFinishedDescriptionErrorAny")]
        public void FinishedStepShowsTheTextOfTheJobResult(CommandResult result, string textKey)
        {
            var wizard = new FinishedWizard();
            wizard.DataContext.Result = result;
            wizard.Begin();

            Assert.Equal(TranslationManager.Translate(textKey), wizard.GetStep<StepFinished>().InfoText);
        }
    }
}
