using System;
using System.Windows.Markup;

namespace Symelor.Shared.Wpf.ValueConverter
{
  /// <summary>
  /// Markup extension that supplies every value of the given enum type, for example as the item
  /// source of a list.
  /// </summary>
  public class EnumValuesExtension : MarkupExtension
  {
    #region Members

    Type _enumType;

    #endregion // Members

    #region Methods

    public EnumValuesExtension(Type enumType)
    {
      _enumType = enumType;
    }

    /// <summary>
    /// Loads the enumeration values from <see cref="_enumType"/>.
    /// </summary>
    /// <param name="serviceProvider">not used.</param>
    /// <returns>the enumeration values.</returns>
    public override object ProvideValue(IServiceProvider serviceProvider)
    {
      // Throws when the type is null or not an enum.
      return Enum.GetValues(_enumType);
    }

    #endregion // Methods
  }
}
