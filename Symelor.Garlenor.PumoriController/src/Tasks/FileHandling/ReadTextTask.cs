/*
 * Reads one text by id through a single ReadTextCommand and copies the returned strings into
 * TextList, leaving the decision whether execution continues to the base Task.
 */
using System.Collections.Generic;

using Symelor.Garlenor.PumoriController.ResultCodes;
using Symelor.Garlenor.PumoriController.Services.Parameter.Commands;

namespace Symelor.Garlenor.PumoriController.Tasks.FileHandling
{
    public class ReadTextTask : Task
    {
        public List<string> TextList { get; private set; }

        private int NumberOfCommands { get; set; }

        private byte[] ReceivedTextBytes { get; set; }

        /// <summary>
        /// textArray is not used; only the single text read command is queued.
        /// </summary>
        public ReadTextTask(ushort textId, string[] textArray)
        {
            // TextList starts empty, so callers never see null even when the read fails.
            TextList = new List<string>();
            ReceivedTextBytes = new byte[0];
            AddCommand(new ReadTextCommand(textId));
        }

        protected override bool CommandExecuted(object executedCommand, CommandResult result)
        {
            var readTextCommand = executedCommand as ReadTextCommand;
            // Only a successful read adds text; a failure leaves TextList empty.
            if (result == CommandResult.Successful && readTextCommand != null)
            {
                TextList.AddRange(readTextCommand.TextList);
            }
            // The base result decides whether execution continues after this command.
            return base.CommandExecuted(executedCommand, result);
        }
    }
}
