/*
 * Uploads the text strings of several languages and then sets the active-language parameters. The
 * constructor queues one write command per string index, each carrying that string from every
 * language in list order, followed by a read of the active language. When that read completes,
 * CommandExecuted queues the commands that select a language and set the language count, so they
 * come after the read.
 */
using Symelor.Garlenor.PumoriController.EventArguments;
using Symelor.Garlenor.PumoriController.Services.Parameter;
using Symelor.Garlenor.PumoriController.Services.Parameter.Commands;
using Symelor.Garlenor.PumoriController.Services.TextResources.Commands;
using Symelor.Garlenor.PumoriController.Updating;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Symelor.Garlenor.PumoriController.Tasks.FileHandling
{
	public class WriteTextTask : Task
	{
		private List<ProgrammerLanguage> Languages { get; set; }
		private ProgrammerLanguage CurrentLanguage { get; set; }
		public WriteTextTask(List<ProgrammerLanguage> languages, ProgrammerLanguage currentLanguage) : base()
		{
			if (languages.Count > 0)
			{
				Languages = languages;
				CurrentLanguage = currentLanguage;

				// The first language sets the string count, and every other language is read at
				// those same positions.
				ushort stringCount = (ushort)languages[0].LanguageStringsAsAsciiInternal.Count;

				for (ushort i = 0; i < stringCount; i++)
				{
                    var languageStrings = new List<byte>[Languages.Count];
					int languageIndex = 0;

					foreach (var language in languages)
					{
						languageStrings[languageIndex] = language.LanguageStringsAsAsciiInternal[i];
						languageIndex++;
					}

					AddCommand(new WriteTextCommand(i, languageStrings.ToList()));
				}

				AddCommand(new GetParameterCommand(ParameterId.ActiveLanguage));
				
				CalculateTotalSteps();
			}
		}

		protected override bool CommandExecuted(CommandExecutedEventArgs args)
		{
			if (args.ExecutedCommand is GetParameterCommand getParameterCommand)
			{
				int languageIndex = -1;

				if (CurrentLanguage != null)
				{
					for (int i = 0; i < Languages.Count; i++)
					{
						if (Languages[i].LanguageName == CurrentLanguage.LanguageName)
						{
							languageIndex = i;
							break;
						}
					}
				}

				// A matching name selects its list position. Otherwise, with 3 languages and a
				// read value of 5, for example, the active language falls back to 0; a read value
				// that is in range is left as it is.
				if (languageIndex >= 0 && languageIndex < Languages.Count)
				{
					AddCommand(new SetParameterCommand(ParameterId.ActiveLanguage, (byte)languageIndex));
				}
				else if ((byte)getParameterCommand.ParameterValue >= Languages.Count)
				{
					AddCommand(new SetParameterCommand(ParameterId.ActiveLanguage, (byte)0));
				}

				AddCommand(new SetParameterCommand(ParameterId.AmountOfActiveLanguages, (byte)Languages.Count));
			}

			return true;
		}
	}
}
