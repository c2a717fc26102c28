/*
 * General actuator settings in the JSON form, with modes and signalling held as strings alongside
 * boolean switches.
 */
using System;

namespace Symelor.Garlenor.FileHandler.Converter.Json.Domain.ActuatorFile
{
    internal class JsonGeneralSettings
    {
        public string accessMode { get; set; }
        public string identificationMode { get; set; }

        public TimeSpan? boltOpenDuration { get; set; }

        /// <summary>
        /// Unlike the nullable boltOpenDuration, this is non-nullable and stays TimeSpan.Zero when
        /// unset.
        /// </summary>
        public TimeSpan boltRecreationTime { get; set; }

        public string signalisation { get; set; }

        public bool isAnyCidEnabled { get; set; }

        public bool isDataConsistencyEnabled { get; set; }

        public bool isModificationEnabled { get; set; }

        public string traceBackInfo { get; set; }


        public bool doNotOverwriteBlacklist { get; set; }

        public bool? isPinEnabled { get; set; }
    }
}
