using System;

namespace Symelor.Garlenor.DTO.Actuator
{
  /// <summary>
  /// Represents battery status information.
  /// </summary>
  [Serializable]
  [PD1460Compatible]
  public class ActuatorBatteryInfo
  {
    /// <summary>
    /// The voltage when battery is low/empty.
    /// </summary>
    public ushort LowLevel {
      // Each of the three voltage setters recalculates BatteryLevel, so the percentage always
      // reflects the latest values.
      get
      {
        return _LowLevel;
      }
      set
      {
        _LowLevel = value;
        UpdateBatteryLevel();
      }
    }
    private ushort _LowLevel;

    /// <summary>
    /// The voltage when battery is full
    /// </summary>
    public ushort FullLevel
    {
      get
      {
        return _FullLevel;
      }
      set
      {
        _FullLevel = value;
        UpdateBatteryLevel();
      }
    }
    private ushort _FullLevel;

    /// <summary>
    /// The actual voltage.
    /// </summary>
    public ushort ActualLevel
    {
      get
      {
        return _ActualLevel;
      }
      set
      {
        _ActualLevel = value;
        UpdateBatteryLevel();
      }
    }
    private ushort _ActualLevel;

    /// <summary>
    /// The battery level percentage, null if unknown or invalid.
    /// </summary>
    public int? BatteryLevel { get; private set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="ActuatorBatteryInfo"/> class.
    /// </summary>
    public ActuatorBatteryInfo()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ActuatorBatteryInfo"/> class.
    /// </summary>
    /// <param name="actual">The actual battery level in [V].</param>
    /// <param name="low">The low battery level in [V].</param>
    /// <param name="full">The full battery level in [V].</param>
    public ActuatorBatteryInfo(ushort actual, ushort low, ushort full)
    {
      // While the properties are being set one by one, the level is briefly calculated from
      // partial values; the final call settles it from all three.
      LowLevel = low;
      FullLevel = full;
      ActualLevel = actual;
      UpdateBatteryLevel();
    }

    /// <summary>
    /// Updates the battery level based on the voltages provided.
    /// </summary>
    private void UpdateBatteryLevel()
    {
      // Both limits being zero means no calibration data, so the level is unknown.
      if (LowLevel == 0 && FullLevel == 0)
      {
        BatteryLevel = null;
        return;
      }

      try
      {
        // A low limit at or above the full limit gives no usable range, and the level stays null
        // instead of causing a division by zero or a negative span.
        if (LowLevel >= FullLevel)
        {
          BatteryLevel = null;
        }
        else
        {
          // The span between low and full is taken as 95 % of the scale, which moves the zero
          // point below LowLevel. For example, low 2000 and full 3000 give a range of about 1052.6
          // and a minimum of about 1947.4, so an actual value of 2500 yields about 52 %.
          var p95Range = (FullLevel - LowLevel) / 0.95;
          var min = FullLevel - p95Range;
          var batteryValue = 100.0 / p95Range * (ActualLevel - min);

          // The value is clamped to 0..100 before conversion, so voltages below the minimum or
          // above full never go out of range; Convert.ToInt32 rounds to the nearest even number on
          // a tie.
          BatteryLevel = Convert.ToInt32(Math.Max(0, Math.Min(batteryValue, 100)));
        }
      }
      catch
      {
        // No action needed since we want the battery level to be null on invalid calculations
        BatteryLevel = null;
      }
    }
  }
}
