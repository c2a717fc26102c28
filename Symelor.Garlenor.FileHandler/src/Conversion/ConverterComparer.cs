/*
 * Orders converters ascending by SequenceIndex; null sorts ahead of any converter and a reference
 * compared with itself gives 0.
 */
using System.Collections.Generic;

namespace Symelor.Garlenor.FileHandler.Conversion
{
  internal class ConverterComparer<T> : IComparer<IConverter<T>>
  {
    #region IComparer<IConverter<T>> Members

    public int Compare(IConverter<T> x, IConverter<T> y)
    {
      if (x == y)
        return 0;

      if (x == null)
        return -1;

      if (y == null)
        return 1;

      return x.SequenceIndex.CompareTo(y.SequenceIndex);
    }

    #endregion
  }
}
