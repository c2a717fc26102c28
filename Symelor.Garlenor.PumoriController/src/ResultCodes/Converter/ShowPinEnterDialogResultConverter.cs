/*
 * Translates command results from PIN entry into PinProtectionResult values and wraps them in
 * ShowPinEnterDialogEventArgs. Unlike the other converters, Instance creates its single converter
 * inside a lock. The constructor maps four security codes, all with ExecutionResult.Error.
 * UnspecifiedError is the general-error value and PinEnterOk the success value.
 */
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO.Programmer.EventArguments;
using Symelor.Garlenor.DTO.Programmer.Results;
using Symelor.Garlenor.PumoriController.ResultCodes.Misc;

namespace Symelor.Garlenor.PumoriController.ResultCodes.Converter
{
    internal class ShowPinEnterDialogResultConverter : ResultConverter<PinProtectionResult, ShowPinEnterDialogEventArgs>
    {
        private static ShowPinEnterDialogResultConverter _Instance;
        /// <summary>
        /// Lock object used only to guard creation of _Instance.
        /// </summary>
        private static object _InstanceLock = new object();


        protected override PinProtectionResult SpecificGeneralErrorResult
        {
            get
            {
                return PinProtectionResult.UnspecifiedError;
            }
        }
        protected override PinProtectionResult SpecificSuccessfulResult
        {
            get
            {
                return PinProtectionResult.PinEnterOk;
            }
        }
        public static ShowPinEnterDialogResultConverter Instance
        {
            get
            {
                // Holding the lock around the null check makes concurrent first reads create just
                // one converter; the field is returned after the lock is released.
                lock (_InstanceLock)
                {
                    if (_Instance == null)
                    {
                        _Instance = new ShowPinEnterDialogResultConverter();
                    }
                }

                return _Instance;
            }
        }

        private ShowPinEnterDialogResultConverter()
        {
            // Every mapped code, including SecurityNonePin, is registered with
            // ExecutionResult.Error.
            Add(CommandResult.SecurityNonePin, ExecutionResult.Error, PinProtectionResult.PinProtectionUnlockedWithoutPin);
            Add(CommandResult.SecurityPinEnterWrong, ExecutionResult.Error, PinProtectionResult.PinEnterWrong);
            Add(CommandResult.SecurityPinAlreadyEntered, ExecutionResult.Error, PinProtectionResult.PinEnterAlreadyEntered);
            // A missing memory card is reported as PinProtectionNotActivated.
            Add(CommandResult.SecurityMemoryCardNotAvailable, ExecutionResult.Error, PinProtectionResult.PinProtectionNotActivated);
        }

        /// <summary>
        /// Copies the pair's general and specific results into new event arguments.
        /// </summary>
        protected override ShowPinEnterDialogEventArgs GetEventArgsInternal(ResultPair<PinProtectionResult> resultPair)
        {
            ShowPinEnterDialogEventArgs e = new ShowPinEnterDialogEventArgs()
            {
                GeneralResult = resultPair.GeneralResult,
                SpecificResult = resultPair.SpecificResult
            };

            return e;
        }
    }
}
