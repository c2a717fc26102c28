/*
 * Sets an executed event's general result and mirrors it by reflection into the subclass's
 * SpecificResult enum, so commands only need to set a specific value themselves in the
 * SpecificError case.
 */
using System;
using System.Reflection;
using Symelor.Garlenor.DTO.Enumerations;

namespace Symelor.Garlenor.DTO.Programmer.EventArguments
{
    public class ExecutedEventArgsHelper
    {
        public static void SetGeneralResult(ExecutedEventArgs executedEventArgs, ExecutionResult executionResult)
        {
            executedEventArgs.GeneralResult = executionResult;
            string specificErrorText;

            // Success maps to the enum member named Successful, SpecificError leaves
            // SpecificResult to the command, and every other value maps to GeneralError.
            if (executionResult == ExecutionResult.Success)
            {
                specificErrorText = "Successful";
            }
            else if (executionResult == ExecutionResult.SpecificError)
            {
                // specificResult has to be set by commands themselves.
                return;
            }
            else
            {
                // Any other result is converted to "GeneralError".
                specificErrorText = "GeneralError";
            }

            Type executedEventArgsType = executedEventArgs.GetType();

            // The base class has no SpecificResult, so only GeneralResult is set.
            if (executedEventArgsType == typeof(ExecutedEventArgs))
            {
                return;
            }

            PropertyInfo specificResultProperty = executedEventArgsType.GetProperty("SpecificResult");

            if (specificResultProperty == null)
            {
                throw new ArgumentException("Executed event args does not have a SpecificResult property", "executedEventArgs");
            }

            Type propertyType = specificResultProperty.PropertyType;

            try
            {
                // Parses by member name, so each SpecificResult enum needs both Successful and
                // GeneralError; for example, FileExportedEventArgs with Success gets
                // ExportFileResult.Successful. GeneralResult is already assigned if this throws.
                var specificErrorObject = Enum.Parse(propertyType, specificErrorText);
                specificResultProperty.SetValue(executedEventArgs, specificErrorObject, null);
            }
            catch(Exception)
            {
                throw new ArgumentException("Can not set the specific result property " + specificResultProperty.PropertyType + " to " + specificErrorText);
            }
        }
    }
}
