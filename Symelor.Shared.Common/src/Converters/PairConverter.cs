/*
 * Keeps a two-way lookup between paired values in two dictionaries, one per direction, which
 * AddValuePair fills together.
 */
namespace Symelor.Shared.Common.Converters
{
    using System.Collections.Generic;

    public class PairConverter<TValue1, TValue2>
    {
        private Dictionary<TValue1, TValue2> Value1ToValue2List { get; set; }

        private Dictionary<TValue2, TValue1> Value2ToValue1List { get; set; }

        public PairConverter()
        {
            Value1ToValue2List = new Dictionary<TValue1, TValue2>();
            Value2ToValue1List = new Dictionary<TValue2, TValue1>();
        }

        public void AddValuePair(TValue1 value1, TValue2 value2)
        {
            // Each side keeps its first mapping and ignores later duplicates rather than throwing:
            // after (1, "a") and (2, "a"), ToValue1("a") is 1 while ToValue2(2) is "a".
            if (!Value2ToValue1List.ContainsKey(value2))
            {
                Value2ToValue1List.Add(value2, value1);
            }
            if (!Value1ToValue2List.ContainsKey(value1))
            {
                Value1ToValue2List.Add(value1, value2);
            }
        }

        public TValue1 ToValue1(TValue2 value2)
        {
            // An unknown key throws KeyNotFoundException from the dictionary indexer, in either
            // direction.
            return Value2ToValue1List[value2];
        }

        public TValue2 ToValue2(TValue1 value1)
        {
            return Value1ToValue2List[value1];
        }
    }
}
