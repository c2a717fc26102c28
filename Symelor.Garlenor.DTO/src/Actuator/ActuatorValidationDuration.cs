using System;
using System.Text;
using Symelor.Garlenor.Common.Misc;
using Symelor.Garlenor.DTO.Utility;

namespace Symelor.Garlenor.DTO.Actuator
{
  /// <summary>
  /// Defines the time duration that the entry was validated (duration = unlocking time).
  /// </summary>  
  [Serializable]
  [PD1364Compatible]
  [PD1460Compatible]
  public class ActuatorValidationDuration : IStringBuilderAppendable
  {
    /// <summary>
    /// 1-64 time range
    /// </summary>
    [PD1364Compatible]
    [PD1460Compatible]
    public ushort Index { get; set; }

    /// <summary>
    /// Duration of validation
    /// </summary>
    [PD1364Compatible]
    [PD1460Compatible]
    public TimeSpan Duration { get; set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="ActuatorValidationDuration"/> class.
    /// </summary>
    public ActuatorValidationDuration() { }

    /// <summary>
    /// Initializes a new instance of the <see cref="ActuatorValidationDuration"/> class.
    /// </summary>
    /// <param name="index">Index of timer</param>
    /// <param name="duration">Unlocking time duration</param>
    public ActuatorValidationDuration(ushort index, TimeSpan duration)
    {
      Index = index;
      Duration = duration;
    }

    /// <summary>
    /// Appends the entry to the passed string builder
    /// </summary>
    /// <param name="text">StringBuilder to append information to</param>
    /// <returns>The StringBuilder which is passed as argument</returns>
    public StringBuilder Append(StringBuilder text)
    {
      // Duration is printed with TimeSpan's default format, for example 00:00:05 for five seconds.
      InfoBuilder.AddInfoLine(text, "{0}Index: {1}, {2}", InfoBuilder.InfoTextIndent1, Index, Duration);
      return text;
    }
  }

}
