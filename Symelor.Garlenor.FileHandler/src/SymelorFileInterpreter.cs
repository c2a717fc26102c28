/*
 * Maps between a DTO type T and a SymelorFile block tree through converter objects found by
 * reflection. Each closed type, one per T, keeps its own converter cache, built once on first use.
 * ToObject passes each top-level block to the converter registered under its tag identifier; tags
 * missing from the table go to the catch-all converter. ToBlock runs every converter in sorted
 * order, and each one adds its part to the new file.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Symelor.Garlenor.DTO.Validation;
using Symelor.Garlenor.FileHandler.Conversion;
using Symelor.Shared.Diagnostics;

namespace Symelor.Garlenor.FileHandler
{
    internal static class SymelorFileInterpreter<T> where T : new()
    {
        /// <summary>
        /// Both fields are volatile so that other threads see the cache only once it is complete.
        /// The lock-free check reads the dictionary, which is assigned after the list.
        /// </summary>
        private static volatile Dictionary<string, IConverter<T>> _ConvertersByTagIdentifier;
        private static volatile List<IConverter<T>> _Converters;
        private static readonly object _SyncRoot = new object();

        /// <summary>
        /// On first use, every concrete, non-generic class in this assembly with a parameterless
        /// constructor is instantiated, and those implementing IConverter&lt;T&gt; are kept. Two
        /// converters with the same TagIdentifier make Dictionary.Add throw. The lazy setup runs
        /// once under a lock.
        /// </summary>
        private static Dictionary<string, IConverter<T>> ConvertersByTagIdentifier
        {
            get
            {
                if (_ConvertersByTagIdentifier == null)
                {
                    lock (_SyncRoot)
                    {
                        if (_ConvertersByTagIdentifier == null)
                        {
                            var convertersByTagIdentifier = new Dictionary<string, IConverter<T>>();
                            var converters = new List<IConverter<T>>();
                            var assembly = Assembly.GetExecutingAssembly();

                            foreach (var type in assembly.GetTypes())
                            {
                                if (type.IsClass && !type.IsGenericType && !type.IsAbstract &&
                                    type.GetConstructor(Type.EmptyTypes) != null)
                                {
                                    var converter = Activator.CreateInstance(type) as IConverter<T>;
                                    if (converter != null)
                                    {
                                        convertersByTagIdentifier.Add(converter.TagIdentifier, converter);
                                        converters.Add(converter);
                                    }
                                }
                            }

                            // The sorted order is the order in which ToBlock calls the converters.
                            converters.Sort(new ConverterComparer<T>());
                            _Converters = converters;
                            // The dictionary is assigned last. A thread that finds it non-null
                            // outside the lock therefore also finds _Converters set.
                            _ConvertersByTagIdentifier = convertersByTagIdentifier;
                        }
                    }
                }

                return _ConvertersByTagIdentifier;
            }
        }

        private static List<IConverter<T>> Converters
        {
            get
            {
                if (_Converters == null)
                {
                    // Reading the dictionary property runs the one-time setup, which fills both
                    // fields.
                    var x = ConvertersByTagIdentifier; // ensure _Converters is initialized
                }

                return _Converters;
            }
        }

        public static T ToObject(SymelorFile block, ref ValidationResult validationResult)
        {
            if (Logger.IsOn)
                Logger.Log(MethodInfo.GetCurrentMethod());

            // Callers may pass a null result; a new one is created here.
            ValidationResult.EnsureNotNull(ref validationResult);
            var target = new T();
            foreach (var subBlock in block.SubBlocks)
            {
                // Checks the block's own tag value against the table. If it is unknown, the "*"
                // converter is used. If no converter is registered for the chosen identifier, the
                // block is skipped without an error.
                ConvertersByTagIdentifier.TryGetValue(subBlock.TagInfo.GetTag(subBlock.TagValue) == null
                        ? Tag.CatchAllIdentifier
                        : subBlock.TagIdentifier,
                    out var converter);
                if (converter != null)
                {
                    converter.ToObject(subBlock, target, ref validationResult);
                }
            }

            return target;
        }

        public static SymelorFile ToBlock(T obj)
        {
            if (Logger.IsOn)
                Logger.Log(MethodInfo.GetCurrentMethod());

            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }

            // The tag table is chosen by T, the same way TryDeserialize picks the table for
            // reading.
            var block = new SymelorFile(TagInfo.GetTagInfo<T>());
            foreach (var converter in Converters)
            {
                converter.ToBlock(obj, block);
            }

            return block;
        }
    }
}
