using System;
using Symelor.Shared.Common.Timing;

namespace Symelor.Garlenor.DTO.Actuator
{
    /// <summary>
    /// C#-Object for the 'Battery Configuration' structure of the Actuator 
    /// </summary>
    [Serializable]
    [PD1460Compatible]
    public class ActuatorBatteryConfiguration
    {
        /// <summary>
        /// Type of the last battery trigger of the actuator
        /// </summary>
        private BatteryChangeTrigger _LastBatteryTriggerType;

        /// <summary>
        /// Entry time of the last battery trigger of the actuator. Is null when an old device did not measure and send the entry time.
        /// </summary>
        private TimeStamp? _LastBatteryTriggerTime;

        /// <summary>
        /// Bit flags for the battery configuration of the Actuator
        /// </summary>
        private BatteryConfigurationFlags _BatteryConfigurationFlags;

        /// <summary>
        /// Period of time in seconds between individual measurements
        /// </summary>
        private byte _TimeCompensationDuration;

        /// <summary>
        /// Time compensation factor for the given temperature range (e.g. 100 = 100%)
        /// </summary>
        private byte _TimeCompensationFactor;

        /// <summary>
        /// Lower temperature limit
        /// </summary>
        private sbyte _TemperatureCompensationLimit;

        /// <summary>
        /// Number of measured temperatures for calculating the average
        /// </summary>
        private byte _NumberOfSamples;

        /// <summary>
        /// Period of time in hours for averaging the battery voltage
        /// </summary>
        private byte _SamplingInterval;


        /// <summary>
        /// Accessor for the LastBatteryTriggerType. This value can only be read but not set by the application.
        /// </summary>
        /// <value>Type of the last battery trigger of the actuator</value>
        public BatteryChangeTrigger LastBatteryTriggerType
        {
            // Read-only; only the internal constructor sets it.
            get { return _LastBatteryTriggerType; }
        }

        /// <summary>
        /// Accessor for the LastBatteryTriggerTime. This value can only be read but not set by the application. The value can be null
        /// when the device firmware doesn't measure and send the entry time.
        /// </summary>
        /// <value>Entry time of the last battery trigger of the actuator</value>
        public TimeStamp? LastBatteryTriggerTime
        {
            // Null means the device did not report a time, not that no trigger occurred.
            get { return _LastBatteryTriggerTime; }
        }

        /// <summary>
        /// Accessor for the BatteryConfigurationFlags
        /// </summary>
        /// <value>Bit flags for the battery configuration of the Actuator</value>
        public BatteryConfigurationFlags BatteryConfigurationFlags
        {
            get { return _BatteryConfigurationFlags; }
            set { _BatteryConfigurationFlags = value; }
        }

        /// <summary>
        /// Accessor for the TimeCompensationDuration
        /// </summary>
        /// <value>Period of time in seconds between individual measurements</value>
        public byte TimeCompensationDuration
        {
            get { return _TimeCompensationDuration; }
            set
            {
                // Zero is rejected, giving a range of 1..255 seconds.
                if (value < 1)
                {
                    throw new ArgumentOutOfRangeException("value", "Only values between 1..255 are allowed.");
                }

                _TimeCompensationDuration = value;
            }
        }

        /// <summary>
        /// Accessor for the TimeCompensationFactor
        /// </summary>
        /// <value>Time compensation factor for the given temperature range (e.g. 100 = 100%)</value>
        public byte TimeCompensationFactor
        {
            get { return _TimeCompensationFactor; }
            set
            {
                // Values 0..100 are accepted; above 100 throws and the stored value is unchanged.
                if (value > 100)
                {
                    throw new ArgumentOutOfRangeException("value", "Only values between 0..100 are allowed.");
                }

                _TimeCompensationFactor = value;
            }
        }

        /// <summary>
        /// Accessor for the TemperatureCompensationLimit
        /// </summary>
        /// <value>Lower temperature limit</value>
        public sbyte TemperatureCompensationLimit
        {
            get { return _TemperatureCompensationLimit; }
            set { _TemperatureCompensationLimit = value; }
        }

        /// <summary>
        /// Accessor for the NumberOfSamples
        /// </summary>
        /// <value>Number of measured temperatures for calculating the average</value>
        public byte NumberOfSamples
        {
            get { return _NumberOfSamples; }
            set
            {
                // At most 32 samples; zero is accepted.
                if (value > 32)
                {
                    throw new ArgumentOutOfRangeException("value", "Only values between 0..32 are allowed.");
                }

                _NumberOfSamples = value;
            }
        }

        /// <summary>
        /// Accessor for the SamplingInterval
        /// </summary>
        /// <value>Period of time in hours for averaging the battery voltage</value>
        public byte SamplingInterval
        {
            get { return _SamplingInterval; }
            // No range check, unlike the neighbouring setters.
            set { _SamplingInterval = value; }
        }


        /// <summary>
        /// Public default contructor initializes with default values
        /// </summary>
        public ActuatorBatteryConfiguration()
        {
            // no battery chnage since last read
            _LastBatteryTriggerType = BatteryChangeTrigger.Never;
            // Default state means no trigger time has been recorded.
            _LastBatteryTriggerTime = null;

            _BatteryConfigurationFlags = BatteryConfigurationFlags.TimeCompensationEnabled |
                                        BatteryConfigurationFlags.TemperatureCompensationEnabled |
                                        BatteryConfigurationFlags.TraceBackWriteEnabled;

            // Defaults are assigned to the fields directly; each lies within its setter's allowed
            // range.
            _TimeCompensationDuration = 90;
            _TimeCompensationFactor = 94;
            _TemperatureCompensationLimit = 5;
            _NumberOfSamples = 24;
            _SamplingInterval = 18;
        }

        /// <summary>
        /// Private internal contructor; initializes the instance of this class with the given values
        /// </summary>
        /// <param name="lastBatteryTriggerType">Type of the last battery trigger of the actuator</param>
        /// <param name="lastBatteryTriggerTime">Time of the last battery change of the actuator</param>
        /// <param name="batteryConfigurationFlags">Bit flags for the battery configurationof the Actuator</param>
        /// <param name="timeCompensationDuration">Period of time in seconds between individual measurements</param>
        /// <param name="timeCompensationFactor">Time compensation factor for the given temperature range (e.g. 100 = 100%)</param>
        /// <param name="temperatureCompensationLimit">Lower temperature limit</param>
        /// <param name="numberOfSamples">Number of measured temperatures for calculating the average</param>
        /// <param name="samplingInterval">Period of time in hours for averaging the battery voltage</param>
        internal ActuatorBatteryConfiguration(BatteryChangeTrigger lastBatteryTriggerType, TimeStamp? lastBatteryTriggerTime, BatteryConfigurationFlags batteryConfigurationFlags,
            byte timeCompensationDuration, byte timeCompensationFactor, sbyte temperatureCompensationLimit, byte numberOfSamples, byte samplingInterval)
        {
            // Assigns the fields directly, bypassing the setter range checks, so values read from
            // a device are kept even when out of range (for example a TimeCompensationDuration of
            // 0).
            _LastBatteryTriggerType = lastBatteryTriggerType;
            _LastBatteryTriggerTime = lastBatteryTriggerTime;
            _BatteryConfigurationFlags = batteryConfigurationFlags;

            _TimeCompensationDuration = timeCompensationDuration;
            _TimeCompensationFactor = timeCompensationFactor;
            _TemperatureCompensationLimit = temperatureCompensationLimit;
            _NumberOfSamples = numberOfSamples;
            _SamplingInterval = samplingInterval;
        }
    }
}
