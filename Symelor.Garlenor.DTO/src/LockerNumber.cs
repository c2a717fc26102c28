using System;
using Symelor.Shared.Common.Extensions;

namespace Symelor.Garlenor.DTO
{
  /// <summary>
  /// A locker number must support at least 4 bytes. More bytes are allowed for future.
  /// The locker number as decimal actually uses only 4 bytes but can be extended internaly.
  /// </summary>
  [Serializable]
  public class LockerNumber : UID
  {
    /// <summary>Length of a locker number</summary>
    /// <remarks>It is max 255, no more needed, DataLength = 8Bit...</remarks>
    public static readonly byte NumberLength = 4;

    /// <summary>Minimum length of locker number</summary>
    private const int MinLength = 0;

    /// <summary>The maximum value</summary>
    private static UInt32 MaxValue = 0xFFFFFFFF;

    /// <summary>Gets the locker number value as decimal string representation.</summary>
    /// <value>The locker number as decimal string representation.</value>
    public string ValueAsDecimalString
    {
      // A null Value yields an empty string rather than throwing, so ToString also never throws
      // for a null Value.
      get
      {
        // Empty locker number?
        string lockerNumberString = string.Empty;

        // If there is at least one value byte
        if (Value != null)
        {
          // Get number as string
          lockerNumberString = (Value.ToDecimalBigEndian()).ToString();
        }
        return lockerNumberString;
      }
    }

    /// <summary>
    /// Gets the length of the UID from the first non-zero byte.
    /// </summary>
    /// <value>The length.</value>
    public override int Length
    {
      get
      {
        // Despite its name this counts significant bytes from the first non-zero byte to the end,
        // not the leading zeros.
        int leadingZeros = 0;
        for (int i = 0; i < Value.Length; i++)
        {
          // A byte is counted once any non-zero byte has been seen, so only leading zeros are
          // skipped; the third test never holds inside the loop. Example: {0,0,0,0,1,2} counts 2,
          // so 4 is returned.
          if (Value[i] != 0 || (leadingZeros > 0) || Value.Length - i <= 0)
          {
            // Count all bytes from the first non-zero byte on.
            leadingZeros++;
          }
        }
        // Ensure minimum of 4
        if (leadingZeros < 4)
        {
          // The reported length never drops below NumberLength, so short or all-zero values still
          // report 4 bytes.
          return 4;
        }

        // The rest of the bytes are the locker number
        return leadingZeros;
      }
    }

    /// <summary>Initializes a new instance of the <see cref="LockerNumber"/> class.</summary>
    public LockerNumber()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="LockerNumber"/> class.
    /// </summary>
    /// <param name="value">The value.</param>
    public LockerNumber(string value)
      : this(Convert.ToDecimal(value))
    {
      // Validate runs after the decimal chain has built Value, so a string above UInt32 max such
      // as "4294967296" is rejected only here, after conversion.
      this.Validate(this.Value);
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="LockerNumber"/> class.
    /// </summary>
    /// <param name="value">The value.</param>
    /// <param name="trim">if set to <c>true</c> ...</param>
    public LockerNumber(string value, bool trim)
        : base(value, trim)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="LockerNumber"/> class.
    /// </summary>
    /// <param name="value">The value.</param>
    /// <param name="trim">if set to <c>true</c> ...</param>
    /// <param name="doValidation">if set to <c>true</c> the value is validated.</param>
    public LockerNumber(byte[] value, bool trim, bool doValidation)
      : base(value, trim)
    {
      // Validation is optional so that an object can be created before its value is complete.
      if (doValidation)
      {
        // With doValidation false, an empty or oversized value is accepted and Length or ToString
        // may later see it.
        this.Validate(this.Value);
      }
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="LockerNumber"/> class.
    /// </summary>
    /// <param name="value">The value.</param>
    /// <param name="trim">if set to <c>true</c> ...</param>
    public LockerNumber(byte[] value, bool trim)
    : base(value, trim)
    {
      // Rejects a null or empty array and any big-endian value above 0xFFFFFFFF, whatever the
      // array length; leading zero bytes are allowed.
      this.Validate(this.Value);
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="LockerNumber" /> class.
    /// </summary>
    /// <param name="value">The value.</param>
    public LockerNumber(decimal value)
    : base(value.ToByteArrayBigEndian(), true)
    {
    }

    /// <summary>
    /// Returns a <see cref="System.String" /> that represents this instance.
    /// </summary>
    /// <returns>
    /// A <see cref="System.String" /> that represents this instance.
    /// </returns>
    public override string ToString()
    {
      return this.ValueAsDecimalString;
    }

    /// <summary>Validates the specified value.</summary>
    /// <param name="value">The value.</param>
    /// <exception cref="ArgumentOutOfRangeException"></exception>
    private void Validate(string value)
    {
      if (string.IsNullOrEmpty(value))
      {
        throw new ArgumentOutOfRangeException("value", "The LockerNumber must not be null!");
      }

      // The comparison is done in decimal, so strings longer than UInt32 can hold are compared
      // without overflow.
      if (Convert.ToDecimal(value) > MaxValue)
      {
        throw new ArgumentOutOfRangeException("value", "The LockerNumber must be less or equal than UInt32.MaxValue!");
      }
    }

    /// <summary>
    /// Validates the specified value.
    /// </summary>
    /// <param name="value">The value.</param>
    private void Validate(Byte[] value)
    {
      if (value == null || value.Length == 0)
      {
        throw new ArgumentOutOfRangeException("value", "The LockerNumber must not be null, empty or 0!");
      }

      // Example: {0x01,0x00,0x00,0x00,0x00} is 4294967296 and fails, while
      // {0x00,0xFF,0xFF,0xFF,0xFF} passes.
      if (value.ToDecimalBigEndian() > MaxValue)
      {
        throw new ArgumentOutOfRangeException("value", "The LockerNumber must be less or equal than UInt32.MaxValue = (4 Bytes)!");
      }
    }

  }
}
