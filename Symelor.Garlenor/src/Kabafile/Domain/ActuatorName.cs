using System;

namespace Symelor.Garlenor.Kabafile.Domain
{
    /// <summary>
    /// Describes the name of an actuator.
    /// </summary>
    public class ActuatorName
    {
        // ---------------------------------------------------------------------
        // P R I V A T E   D A T A  
        // ---------------------------------------------------------------------

        /// <summary>
        /// The name of the actuator.
        /// </summary>
        private string _Name;

        // ---------------------------------------------------------------------
        // C O N S T R U C T O R S 
        // ---------------------------------------------------------------------

        /// <summary>
        /// The actuator name.
        /// </summary>
        /// <param name="proposedName">The name of thea actuator.</param>
        /// <remarks>
        /// The actuator name can contain the following chracters 
        /// A-Z, a-z , 0-9, space (32), comma (44), dot (46), slash (47) and hyphen (45).
        /// Note that the actuator name string is truncated to 
        /// maximal name length if needed.
        /// </remarks>
        public ActuatorName(string proposedName)
        {
            // The name always passes through ValidateString, so it holds only allowed upper-case
            // characters and at most 31 of them.
            _Name = ValidateString(proposedName);
        }

        // ---------------------------------------------------------------------
        // P U B L I C   M E T H O D S 
        // ---------------------------------------------------------------------

        public string Name
        {
            get
            {
                return _Name;
            }
        }

        public override string ToString()
        {
            return _Name;
        }

        public static string ValidateString(string proposedString)
        {
            // Only upper-case letters are listed because the input is upper-cased first;
            // lower-case input is therefore kept, not dropped.
            char[] CharList = new char[]{'A','B','C','D','E','F','G','H','I','J','K','L','M',
                                            'N','O','P','Q','R','S','T','U','V','W','X','Y','Z',
                                            '1','2','3','4','5','6','7','8','9','0',
                                            ' ',',','.','-','/'};

            string sRueck = "";
            // A null argument throws NullReferenceException here. ToUpper uses the current
            // culture.
            proposedString = proposedString.ToUpper();

            foreach (char letter in proposedString.ToCharArray())
            {
                // Input ends at the first NUL character; anything after it is ignored.
                if (letter == '\0')
                {
                    break;
                }

                // Characters not in the list are dropped, not replaced. Example: "Door_1a" becomes
                // "DOOR1A".
                for (int i = 0; i < CharList.Length; i++)
                {
                    if (CharList[i] == letter)
                    {
                        sRueck += letter.ToString();
                    }
                }
            }

            // Truncation happens after filtering, so up to 31 allowed characters survive even when
            // the raw input was longer.
            if (sRueck.Length > 31)
            {
                sRueck = sRueck.Substring(0, 31);
            }

            return sRueck;
        }

    } // --- End of class ActuatorName ---
} // --- End of namespace ---
