/*
 * Translates command results of reading ZigBee info into LoadZigBeeInfoResult values and
 * ZigBeeInfoLoadedEventArgs. The constructor adds no table entries, so the only specific values
 * named here are the general error and success values of the two overridden properties.
 * GetEventArgsInternal copies a result pair into event arguments.
 */
using Symelor.Garlenor.DTO.Programmer.EventArguments;
using Symelor.Garlenor.DTO.Programmer.Results;
using Symelor.Garlenor.PumoriController.ResultCodes.Misc;

namespace Symelor.Garlenor.PumoriController.ResultCodes.Converter
{
    /// <summary>
    /// Konvertiert folgende Unterklassen von <see cref="CommandResult"/> nach <see cref="LoadZigBeeInfoResult"/>
    /// <list type="bullet">
    ///     <item><see cref="ZigBeeInfoResult"/></item>
    /// </list>
    /// </summary>
    internal class LoadZigBeeInfoResultConverter : ResultConverter<LoadZigBeeInfoResult, ZigBeeInfoLoadedEventArgs>
    {
        private static LoadZigBeeInfoResultConverter _Instance;

        protected override LoadZigBeeInfoResult SpecificGeneralErrorResult => LoadZigBeeInfoResult.GeneralError;

        protected override LoadZigBeeInfoResult SpecificSuccessfulResult => LoadZigBeeInfoResult.Successful;



        public static LoadZigBeeInfoResultConverter Instance
        {
            get
            {
                // Created on first access and reused afterwards.
                if (_Instance == null)
                {
                    _Instance = new LoadZigBeeInfoResultConverter();
                }

                return _Instance;
            }
        }


        private LoadZigBeeInfoResultConverter()
        {
            // Keine unterschiedlichen Ergebnisse
        }


        /// <summary>
        /// Copies both results of the pair into new event arguments.
        /// </summary>
        protected override ZigBeeInfoLoadedEventArgs GetEventArgsInternal(ResultPair<LoadZigBeeInfoResult> resultPair)
        {
            return new ZigBeeInfoLoadedEventArgs
            {
                GeneralResult = resultPair.GeneralResult,
                SpecificResult = resultPair.SpecificResult
            };
        }
    }
}
