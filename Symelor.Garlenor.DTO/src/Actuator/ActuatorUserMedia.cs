using System;
using System.Text;
using Symelor.Garlenor.Common.Misc;
using Symelor.Garlenor.DTO.Utility;

namespace Symelor.Garlenor.DTO.Actuator
{
  /// <summary>
  /// User media view on Actuator.
  /// </summary>  
  [Serializable]
  [PD1364Compatible]
  [PD1460Compatible]
  public class ActuatorUserMedia : ActuatorUserMediaBase, IStringBuilderAppendable
  {
    /// <summary>
    /// Index of the access time ranges of unit (0..64);
    /// One data set contains 2 byte tVoid + 64 * 6 Bit Profile
    /// </summary>
    [PD1364Compatible]
    [PD1460Compatible]
    public byte TimeProfileIndex { get; set; }

    /// <summary>
    /// Will be true, to control twin time between unit and user medium     
    /// </summary>
    [PD1364Compatible]
    public bool DoCheckTwinTime { get; set; }

    /// <summary>
    /// Identify if the user media was valid on a symelor product.
    /// </summary>    
    [PD1364Compatible]
    public bool IsSymelorMedia { get; set; }

    /// <summary>
    /// Indicate if Personal Office Time is activated.
    /// </summary>
    [PD1460Compatible]
    public bool IsOfficeIndividualActive { get; set; }

    /// <summary>
    /// Indicate if Enhanced Used media authorization is activated.
    /// </summary>
    [PD1460Compatible]
    public bool IsEnhancedAuthorizationActive { get; set; }

    /// <summary>
    /// Returns a string that represents the current object.     
    /// </summary>
    /// <returns>String that represents device with UID and index</returns>
    public override string ToString()
    {
      // A null master index and a time profile index of 0 both print as "-", so 0 is treated as
      // "no profile" in this output.
      string masterString = !MasterMediaIndex.HasValue ? "-" : String.Format("{0}", MasterMediaIndex);
      string timeProfileString = (TimeProfileIndex == 0) ? "-" : String.Format("{0}", TimeProfileIndex);
      return String.Format("Master Index: {0}; TimeProfile Index: {1}; Uid: {2}", masterString, timeProfileString, Uid.DisplayValue);
    }

    /// <summary>
    /// Appends the entry to the passed string builder
    /// </summary>
    /// <param name="text">StringBuilder to append information to</param>
    /// <returns>The StringBuilder which is passed as argument</returns>
    public StringBuilder Append(StringBuilder text)
    {
      // The master index is padded to three digits, for example 7 becomes "007", and a missing one
      // is " - " so the columns stay aligned.
      var masterString = !MasterMediaIndex.HasValue ? " - " : String.Format("{0:D3}", MasterMediaIndex);
      var displayValue = Uid.DisplayValue;

      string padString = string.Empty;

      string rangeString;

      // A six-character display value of foreign or unknown type is labelled by IsSymelorMedia;
      // the trailing space in "UidDallas " keeps it as wide as "UidElostar".
      if (((UidType == UidType.UidForeignMedia) || (UidType == UidType.UidMediaUnknown)) && displayValue.Length == 6)
      {
        rangeString = IsSymelorMedia ? "UidElostar" : "UidDallas ";
      }
      else
      {
        rangeString = UidType.ToString();
      }

      // Left-pads the UID to 22 characters, so a 6-character value gets 16 spaces; values of 22
      // characters or more get no padding.
      for (int i = 0; i < (22 - displayValue.Length); i++)
      {
        padString += " ";
      }

      // Builds a suffix such as " (OfficeIndividual, EnhancedAuthorization)"; with neither flag
      // set the suffix is empty.
      var extString = string.Empty;
      if (IsOfficeIndividualActive || IsEnhancedAuthorizationActive)
      {
        extString += " (";
        if(IsOfficeIndividualActive)
        {
          extString += "OfficeIndividual";
          if(IsEnhancedAuthorizationActive)
          {
            extString += ", ";
          }
        }

        if(IsEnhancedAuthorizationActive)
        {
          extString += "EnhancedAuthorization";
        }
        extString += ")";
      }

      InfoBuilder.AddInfoLine(text, "{0}M={1:} T={2} {3}{4} {5}{6}",
        InfoBuilder.InfoTextIndent1, masterString, TimeProfileIndex,
        padString, displayValue, rangeString, extString);

      return text;
    }
  }
}
