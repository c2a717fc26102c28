/*
 * Formats one user medium's output settings as fixed-width text. Append writes the master index
 * and dot-padded Uid, then one column per output number 0 to 48 with the time profile index, then
 * an "Office" row whose columns line up underneath.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Symelor.Garlenor.Common.Misc;
using Symelor.Garlenor.DTO.Utility;

namespace Symelor.Garlenor.DTO.Actuator
{
    [Serializable]
    [PD1460Compatible]
    public class ActuatorUserMediaMultiOutput : ActuatorUserMediaBase, IStringBuilderAppendable
    {
        private List<ActuatorUserMediaOutput> _Outputs;

        [PD1460Compatible]
        public List<ActuatorUserMediaOutput> Outputs
        {
            get
            {
                return _Outputs;
            }
            set
            {
                _Outputs = value;
            }
        }

        public override string ToString()
        {
            string masterString = MasterMediaIndex == null
                ? "-"
                : $"{MasterMediaIndex}";
            return $"Master Index: {masterString}; Uid: {Uid.DisplayValue}";
        }

        public StringBuilder Append(StringBuilder text)
        {
            // Null prints as " - ", three characters like the D3 form (7 becomes "007"), so the
            // columns after it stay aligned.
            string idx = MasterMediaIndex == null ? " - " : $"{MasterMediaIndex:D3}";
            string uid = Uid.DisplayValue;
            string uidSpaces = string.Empty;
            string uidTypeString = UidType.ToString();

            const int uidLength = 22;
            // Left-pads the Uid with dots to 22 characters, e.g. a 16-character Uid gets 6 dots; a
            // longer Uid gets none.
            for (int nIdx = 0; nIdx < uidLength - uid.Length; nIdx++)
            {
                uidSpaces += ".";
            }

            text.Append($"{InfoBuilder.InfoTextIndent1}M={idx} {uidSpaces}{uid} {uidTypeString} Time:");

            StringBuilder sbOffice = new StringBuilder();
            for (int i = 0; i < 49; i++)
            {
                // Outputs are matched by OutputNumber, not list position; with duplicates only the
                // first counts, and numbers outside 0 to 48 are never printed.
                ActuatorUserMediaOutput output = Outputs.FirstOrDefault(o => o.OutputNumber == i);
                if (output != null && output.IsActive)
                {
                    // A single-digit index gets an extra space so the column is three characters
                    // wide.
                    if (output.TimeProfileIndex < 10)
                    {
                        text.Append($"  {output.TimeProfileIndex}");
                    }
                    else
                    {
                        text.Append($" {output.TimeProfileIndex}");
                    }
                    // Keeps the office row in step with the time row: "A" when individual office
                    // mode is on, "-" otherwise.
                    sbOffice.Append($"  {(output.IsOfficeIndividualActive ? "A" : "-")}");
                }
                else
                {
                    text.Append($"  -");
                    sbOffice.Append($"  -");
                }
            }

            text.Append(Environment.NewLine);
            text.Append($"                                           Office:");
            text.Append(sbOffice);
            text.Append(Environment.NewLine);
            return text;
        }
    }
}
