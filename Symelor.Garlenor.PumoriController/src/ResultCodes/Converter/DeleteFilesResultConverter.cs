/*
 * Supplies the DeleteFilesResult values and the FilesDeletedEventArgs factory for the delete-files
 * command on top of ResultConverter.
 */
using Symelor.Garlenor.DTO.Programmer.EventArguments;
using Symelor.Garlenor.DTO.Programmer.Results;
using Symelor.Garlenor.PumoriController.ResultCodes.Misc;

namespace Symelor.Garlenor.PumoriController.ResultCodes.Converter
{
    internal class DeleteFilesResultConverter : ResultConverter<DeleteFilesResult, FilesDeletedEventArgs>
    {
        protected override DeleteFilesResult SpecificGeneralErrorResult
        {
            get { return DeleteFilesResult.GeneralError; }
        }

        protected override DeleteFilesResult SpecificSuccessfulResult
        {
            get { return DeleteFilesResult.Successful; }
        }

        private static DeleteFilesResultConverter _Instance;

        public static DeleteFilesResultConverter Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new DeleteFilesResultConverter();
                }
                return _Instance;
            }
        }

        /// <summary>
        /// Registers no entries. Every code other than Successful therefore becomes either a pair
        /// from GeneralErrorResultConverter or OtherError with DeleteFilesResult.GeneralError. As a
        /// result, the specific result is only ever Successful or GeneralError.
        /// </summary>
        private DeleteFilesResultConverter()
        {
        }

        protected override FilesDeletedEventArgs GetEventArgsInternal(ResultPair<DeleteFilesResult> resultPair)
        {
            var eventArgs = new FilesDeletedEventArgs();
            eventArgs.GeneralResult = resultPair.GeneralResult;
            eventArgs.SpecificResult = resultPair.SpecificResult;
            return eventArgs;
        }
    }
}
