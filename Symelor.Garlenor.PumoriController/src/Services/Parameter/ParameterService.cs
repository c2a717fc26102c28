/*
 * Holds the parameter service endpoint and the metadata for pump parameters. ParameterService is a
 * lazily created singleton that registers itself with the ServiceManager under SAPI 25 on first
 * access, and it defines the request and answer opcode constants. ParameterInfo pairs a parameter
 * ID and name with its interface type and the matching CLR type. A static table of known
 * parameters is built once in the static constructor and is looked up through GetParameter.
 */
using System;
using System.Collections.Generic;

namespace Symelor.Garlenor.PumoriController.Services.Parameter
{
    class ParameterService : Service
    {
        /// <summary>
        /// The service access point under which the singleton is registered and which Sapi reports.
        /// </summary>
        internal const byte SAPI = 25;

        /// <summary>
        /// Request opcodes.
        /// </summary>
        internal static class Command
        {
            internal const byte GetParameter = 0x00;
            internal const byte SetParameter = 0x02;
        }

        /// <summary>
        /// Answer opcodes: request value plus one.
        /// </summary>
        internal static class Answer
        {
            internal const byte ReadParameter = 0x01;
            internal const byte WriteParameter = 0x03;
        }

        private static ParameterService _Instance;

        internal static ParameterService Instance
        {
            get
            {
                // Creation and registration happen in the same branch, so the service is added to
                // the ServiceManager only on the first access.
                if (_Instance == null)
                {
                    _Instance = new ParameterService();
                    ServiceManager.Instance.AddService(_Instance, SAPI);
                }
                return _Instance;
            }
        }

        internal override byte Sapi => SAPI;

        /// <summary>
        /// The constructor is private by default, so Instance is the way to obtain the service.
        /// </summary>
        ParameterService()
        {

        }
    }

    internal class ParameterInfo
    {
        // Liste der bekannten Parameter
        private static Dictionary<ParameterId, ParameterInfo> PredefinedParameters
        {
            get;
            set;
        }

        /// <summary>
        /// Runs once before ParameterInfo is first used. Each entry is named after its enum member
        /// via ToString. Adding the same ID twice would make Dictionary.Add throw.
        /// </summary>
        static ParameterInfo()
        {
            PredefinedParameters = new Dictionary<ParameterId, ParameterInfo>();
            AddParameter(ParameterId.DisplayContrast, InterfaceType.UInt8);
            AddParameter(ParameterId.KeyClick, InterfaceType.UInt8);
            AddParameter(ParameterId.DisplayBacklight, InterfaceType.UInt8);
            AddParameter(ParameterId.CurrentLanguage, InterfaceType.UInt8);
            AddParameter(ParameterId.NumberOfLanguages, InterfaceType.UInt8);
            AddParameter(ParameterId.ProgrammerName, InterfaceType.String);
            AddParameter(ParameterId.Volume, InterfaceType.UInt8);
            AddParameter(ParameterId.Pin, InterfaceType.String);
            AddParameter(ParameterId.PowerOffTimeout, InterfaceType.UInt32);
            AddParameter(ParameterId.ResearchAndDevelopmentMode, InterfaceType.UInt8);
            AddParameter(ParameterId.DaylightSavingTimeMode, InterfaceType.UInt8);
            AddParameter(ParameterId.DaylightSavingTimeOffset, InterfaceType.Int16);
            AddParameter(ParameterId.TimeZoneOffset, InterfaceType.Int16);
            AddParameter(ParameterId.TimeZoneId, InterfaceType.UInt32);
            AddParameter(ParameterId.DaylightSavingTimeFixStart, InterfaceType.UInt32);
            AddParameter(ParameterId.DaylightSavingTimeFixEnd, InterfaceType.UInt32);
            AddParameter(ParameterId.DaylightSavingTimeRuleStartMonth, InterfaceType.UInt8);
            AddParameter(ParameterId.DaylightSavingTimeRuleStartWeek, InterfaceType.UInt8);
            AddParameter(ParameterId.DaylightSavingTimeRuleStartDay, InterfaceType.UInt8);
            AddParameter(ParameterId.DaylightSavingTimeRuleStartHour, InterfaceType.UInt8);
            AddParameter(ParameterId.DaylightSavingTimeRuleStartMinute, InterfaceType.UInt8);
            AddParameter(ParameterId.DaylightSavingTimeRuleStartSecond, InterfaceType.UInt8);
            AddParameter(ParameterId.DaylightSavingTimeRuleEndMonth, InterfaceType.UInt8);
            AddParameter(ParameterId.DaylightSavingTimeRuleEndWeek, InterfaceType.UInt8);
            AddParameter(ParameterId.DaylightSavingTimeRuleEndDay, InterfaceType.UInt8);
            AddParameter(ParameterId.DaylightSavingTimeRuleEndHour, InterfaceType.UInt8);
            AddParameter(ParameterId.DaylightSavingTimeRuleEndMinute, InterfaceType.UInt8);
            AddParameter(ParameterId.DaylightSavingTimeRuleEndSecond, InterfaceType.UInt8);
        }

        // Typ (CLR)
        internal Type Type
        {
            get;
            private set;
        }

        // Typ (aus Schnittstellenbeschreibung)
        internal InterfaceType InterfaceType
        {
            get;
            private set;
        }

        // Id
        internal ParameterId Id
        {
            get;
            private set;
        }

        // Name
        internal string Name
        {
            get;
            private set;
        }

        // Werte
        internal ParameterInfo(InterfaceType interfaceType, ParameterId id, string name)
        {
            // Maps the interface type to the CLR type used for values, so UInt8 becomes byte and
            // Int8 becomes SByte. Any other value, such as an unlisted byte cast from a pump
            // reply, throws ArgumentException before any property is set.
            switch (interfaceType)
            {
                case InterfaceType.UInt8:
                    this.Type = typeof(byte);
                    break;
                case InterfaceType.UInt16:
                    this.Type = typeof(UInt16);
                    break;
                case InterfaceType.UInt32:
                    this.Type = typeof(UInt32);
                    break;
                case InterfaceType.Int8:
                    this.Type = typeof(SByte);
                    break;
                case InterfaceType.Int16:
                    this.Type = typeof(Int16);
                    break;
                case InterfaceType.Int32:
                    this.Type = typeof(Int32);
                    break;
                case InterfaceType.String:
                    this.Type = typeof(String);
                    break;
                default:
                    throw new ArgumentException("This type is yet not defined.", "interfaceType");
            }

            this.Id = id;
            this.Name = name;
            this.InterfaceType = interfaceType;
        }

        // Hinzufügen eines Parameters in die Liste der vordefinierten Parameter
        private static void AddParameter(ParameterId parameterId, InterfaceType type)
        {
            // Builds each entry through the same constructor, so every predefined type has to be
            // one that the switch handles.
            PredefinedParameters.Add(parameterId, new ParameterInfo(type, parameterId, parameterId.ToString()));
        }


        // Zugriff auf vordefinierte Parameter
        internal static ParameterInfo GetParameter(ParameterId parameterId)
        {
            // Returns the shared predefined instance, or null for IDs not in the table, such as
            // ones learned only from the pump.
            if (PredefinedParameters.ContainsKey(parameterId))
                return PredefinedParameters[parameterId];

            return null;
        }
    }
}
