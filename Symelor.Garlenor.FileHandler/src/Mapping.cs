using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Symelor.Garlenor.DTO;
using Symelor.Garlenor.DTO.Actuator;
using Symelor.Garlenor.DTO.Validation;
using Symelor.Garlenor.FileHandler.Validation;
using Symelor.Shared.Diagnostics;

namespace Symelor.Garlenor.FileHandler
{
    /// <summary>
    /// Converts objects between the DTO classes and the classes of the older programmer file
    /// format by reflection, so this assembly needs no reference to the latter. The concrete target
    /// class below T is the one whose [ActuatorFileMapping] attribute accepts the source (its file
    /// type); a concrete T is used as it is. Properties are copied by name: values of assignable
    /// types as they are, enums by member name (or by number), nested classes and lists member by
    /// member, and a missing property is looked up in or filled into a "Header" object, because the
    /// older format keeps the header fields on the file itself. A property carrying compatibility
    /// attributes is only copied when one of them is the requested compatibility.
    /// </summary>
    internal class Mapping
    {
        private const string HeaderPropertyName = "Header";
        private const int MaxDepth = 8;

        private const string LoginMasterPropertyName = "LoginMaster";

        /// <summary>
        /// Fields that the older format names otherwise, looked up under either name. The master's
        /// type is read from the older format under its other name; it is written with the login
        /// master (see Convert).
        /// </summary>
        private static readonly Dictionary<string, string> OtherNames = new Dictionary<string, string>
        {
            { "Name", "FullFileName" }, { "FullFileName", "Name" }, { "KeyPlanName", "Keyplan" }, { "Keyplan", "KeyPlanName" }, { "Modified", "Changed" }, { "Changed", "Modified" },
            { "TimeProfiles", "TimeProfileList" }, { "TimeProfileList", "TimeProfiles" }, { "TimeWindows", "TimeWindowList" }, { "TimeWindowList", "TimeWindows" },
            { "Weekdays", "Day" }, { "Day", "Weekdays" }, { "ProgrammingMasterType", "LoginMasterType" }
        };

        private readonly Dictionary<Type, Type[]> _MappedTypesByBaseType = new Dictionary<Type, Type[]>();

        /// <param name="source">The object to convert.</param>
        /// <param name="shallow">True: nested objects are only copied where the types are assignable.</param>
        /// <param name="throwOnError">True: a property that cannot be converted throws; otherwise it is
        /// left at its default and a warning is added to the result.</param>
        /// <param name="compatibility">The compatibility whose properties are copied.</param>
        /// <param name="validationResult">Receives the issues; created if null.</param>
        public T Convert<T>(object source, bool shallow, bool throwOnError, CompatibilityAttribute compatibility, ref ValidationResult validationResult) where T : class
        {
            if (Logger.IsOn)
                Logger.Log(MethodBase.GetCurrentMethod());

            ValidationResult.EnsureNotNull(ref validationResult);
            if (source == null)
            {
                return null;
            }

            var targetType = GetTargetType(typeof(T), source);
            if (targetType == null)
            {
                ActuatorValidator.AddIssue(ref validationResult, ValidationSeverity.Error, source, HeaderPropertyName, null,
                    $"No {typeof(T).Name} class is mapped to a {source.GetType().Name}.");
                return null;
            }

            var target = Activator.CreateInstance(targetType, true);
            MapProperties(source, target, shallow, throwOnError, compatibility, ref validationResult, 0);

            // A class of the older format names its file type only in its mapping attribute.
            var mapping = GetMappingAttribute(source.GetType());
            if (mapping != null && mapping.FileTypes.Length == 1 && target is ActuatorFileBase actuatorFileBase && actuatorFileBase.Header != null)
            {
                actuatorFileBase.Header.FileType = mapping.FileTypes[0];
            }

            // The older format keeps the programming master as one media, made from the master's
            // type, its UID and the file type; both UIDs are taken through their text (most
            // significant byte first), as the older format's UID stores its bytes the other way round.
            var loginMaster = GetProperty(targetType, LoginMasterPropertyName);
            if (source is ActuatorFileBase sourceFile && sourceFile.Header?.ProgrammingMasterUid != null && loginMaster != null)
            {
                var constructor = loginMaster.PropertyType.GetConstructors().First(c => c.GetParameters().FirstOrDefault()?.ParameterType == typeof(ProgrammingMasterType));
                var uid = Activator.CreateInstance(constructor.GetParameters()[1].ParameterType, sourceFile.Header.ProgrammingMasterUid.ValueAsString);
                loginMaster.SetValue(target, constructor.Invoke(new[] { sourceFile.Header.ProgrammingMasterType, uid, GetProperty(targetType, "FileType").GetValue(target, null) }), null);
            }
            else if (target is ActuatorFileBase targetFile && targetFile.Header != null && GetProperty(source.GetType(), LoginMasterPropertyName)?.GetValue(source, null) is object media)
            {
                targetFile.Header.ProgrammingMasterUid = new UID(GetProperty(media.GetType(), "UID").GetValue(media, null).ToString());
            }

            return (T)target;
        }

        private Type GetTargetType(Type baseType, object source)
        {
            Type[] mappedTypes;
            lock (_MappedTypesByBaseType)
            {
                if (!_MappedTypesByBaseType.TryGetValue(baseType, out mappedTypes))
                {
                    mappedTypes = AppDomain.CurrentDomain.GetAssemblies()
                                           .SelectMany(GetLoadableTypes)
                                           .Where(type => baseType.IsAssignableFrom(type) && type.IsClass && !type.IsAbstract && GetMappingAttribute(type) != null)
                                           .ToArray();
                    _MappedTypesByBaseType.Add(baseType, mappedTypes);
                }
            }

            var mappedType = mappedTypes.FirstOrDefault(type => GetMappingAttribute(type).IsCompatible(source));
            if (mappedType != null)
            {
                return mappedType;
            }

            return baseType.IsAbstract || baseType.IsInterface ? null : baseType;
        }

        private static IEnumerable<Type> GetLoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                return ex.Types.Where(type => type != null);
            }
        }

        private static ActuatorFileMappingAttribute GetMappingAttribute(Type type)
        {
            return (ActuatorFileMappingAttribute)type.GetCustomAttributes(typeof(ActuatorFileMappingAttribute), false).FirstOrDefault();
        }

        private void MapProperties(object source, object target, bool shallow, bool throwOnError, CompatibilityAttribute compatibility, ref ValidationResult validationResult, int depth)
        {
            var sourceHeader = GetProperty(source.GetType(), HeaderPropertyName)?.GetValue(source, null);

            // Objects and lists first: a value may be kept inside one of them (a time profile's version
            // of the older format is its window list's).
            foreach (var targetProperty in target.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance).OrderBy(p => p.PropertyType.IsValueType || p.PropertyType == typeof(string)))
            {
                if (!targetProperty.CanWrite || targetProperty.GetSetMethod() == null || targetProperty.GetIndexParameters().Length > 0 ||
                    !IsCompatible(targetProperty, compatibility))
                {
                    continue;
                }

                try
                {
                    object value;
                    var sourceProperty = GetProperty(source.GetType(), targetProperty.Name);
                    if (sourceProperty != null && IsCompatible(sourceProperty, compatibility))
                    {
                        value = sourceProperty.GetValue(source, null);
                    }
                    else if (sourceHeader != null && (sourceProperty = GetProperty(sourceHeader.GetType(), targetProperty.Name)) != null)
                    {
                        value = sourceProperty.GetValue(sourceHeader, null);
                    }
                    else if (targetProperty.Name == HeaderPropertyName && depth == 0)
                    {
                        // The header fields of the older format stand on the file itself.
                        value = Activator.CreateInstance(targetProperty.PropertyType, true);
                        MapProperties(source, value, shallow, throwOnError, compatibility, ref validationResult, depth + 1);
                    }
                    else
                    {
                        continue;
                    }

                    if (TryConvertValue(value, targetProperty.PropertyType, shallow, throwOnError, compatibility, ref validationResult, depth, out var converted))
                    {
                        targetProperty.SetValue(target, converted, null);
                    }
                }
                catch (Exception ex)
                {
                    if (throwOnError)
                    {
                        throw;
                    }

                    if (Logger.IsOn)
                        Logger.LogCatch(MethodBase.GetCurrentMethod(), ex);

                    ActuatorValidator.AddIssue(ref validationResult, ValidationSeverity.Warning, target, targetProperty.Name, null,
                        $"The value could not be converted: {ex.Message}");
                }
            }
        }

        private bool TryConvertValue(object value, Type targetType, bool shallow, bool throwOnError, CompatibilityAttribute compatibility, ref ValidationResult validationResult, int depth, out object converted)
        {
            converted = null;
            var underlyingType = Nullable.GetUnderlyingType(targetType) ?? targetType;
            if (value == null)
            {
                return !targetType.IsValueType || underlyingType != targetType;
            }

            var valueType = value.GetType();
            if (targetType.IsAssignableFrom(valueType))
            {
                converted = value;
                return true;
            }

            if (underlyingType.IsEnum)
            {
                var name = value.ToString();
                if (Enum.GetNames(underlyingType).Contains(name))
                {
                    converted = Enum.Parse(underlyingType, name);
                    return true;
                }

                if (value is Enum || value is IConvertible)
                {
                    var number = System.Convert.ChangeType(value is Enum ? System.Convert.ToInt64(value) : value, Enum.GetUnderlyingType(underlyingType));
                    // A set of flags (e.g. week days) is a number no single member names.
                    if (Enum.IsDefined(underlyingType, number) || underlyingType.IsDefined(typeof(FlagsAttribute), false))
                    {
                        converted = Enum.ToObject(underlyingType, number);
                        return true;
                    }
                }

                return false;
            }

            var conversionOperator = FindConversionOperator(valueType, valueType, underlyingType) ?? FindConversionOperator(underlyingType, valueType, underlyingType);
            if (conversionOperator != null)
            {
                converted = conversionOperator.Invoke(null, new[] { value });
                return true;
            }

            // A class made from the value alone, e.g. an actuator name of the older format from a string.
            var valueConstructor = underlyingType.GetConstructor(new[] { valueType });
            if (valueConstructor != null)
            {
                converted = valueConstructor.Invoke(new[] { value });
                return true;
            }

            if (underlyingType.IsPrimitive || underlyingType == typeof(decimal) || underlyingType == typeof(string))
            {
                if (value is IConvertible || (underlyingType == typeof(string) && valueType.GetMethod("ToString", Type.EmptyTypes).DeclaringType != typeof(object)))
                {
                    converted = value is IConvertible ? System.Convert.ChangeType(value is Enum ? System.Convert.ToInt64(value) : value, underlyingType) : value.ToString();
                    return true;
                }

                return false;
            }

            if (shallow || depth >= MaxDepth)
            {
                return false;
            }

            if (value is IEnumerable enumerable && !(value is string))
            {
                // A collection class of the older format (e.g. of time profiles) is filled through its Add method.
                var add = underlyingType.IsArray || underlyingType.IsGenericType ? null : underlyingType.GetMethods().FirstOrDefault(m => m.Name == "Add" && m.GetParameters().Length == 1);
                var elementType = underlyingType.IsArray
                    ? underlyingType.GetElementType()
                    : underlyingType.IsGenericType ? underlyingType.GetGenericArguments()[0] : add?.GetParameters()[0].ParameterType;
                if (elementType == null)
                {
                    return false;
                }

                var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(elementType));
                foreach (var item in enumerable)
                {
                    if (TryConvertValue(item, elementType, shallow, throwOnError, compatibility, ref validationResult, depth + 1, out var convertedItem))
                    {
                        list.Add(convertedItem);
                    }
                }

                if (add != null)
                {
                    converted = Activator.CreateInstance(underlyingType, true);
                    foreach (var item in list)
                    {
                        add.Invoke(converted, new[] { item });
                    }

                    return true;
                }

                if (underlyingType.IsArray)
                {
                    var array = Array.CreateInstance(elementType, list.Count);
                    list.CopyTo(array, 0);
                    converted = array;
                    return true;
                }

                if (underlyingType.IsAssignableFrom(list.GetType()))
                {
                    converted = list;
                    return true;
                }

                return false;
            }

            if (underlyingType.IsClass && !underlyingType.IsAbstract &&
                underlyingType.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, Type.EmptyTypes, null) != null)
            {
                converted = Activator.CreateInstance(underlyingType, true);
                MapProperties(value, converted, shallow, throwOnError, compatibility, ref validationResult, depth + 1);
                return true;
            }

            return false;
        }

        /// <summary>
        /// An implicit or explicit conversion operator declared on declaringType from fromType to toType.
        /// </summary>
        private static MethodInfo FindConversionOperator(Type declaringType, Type fromType, Type toType)
        {
            return declaringType.GetMethods(BindingFlags.Public | BindingFlags.Static)
                                .FirstOrDefault(method => (method.Name == "op_Implicit" || method.Name == "op_Explicit") &&
                                                          method.ReturnType == toType &&
                                                          method.GetParameters().Length == 1 &&
                                                          method.GetParameters()[0].ParameterType == fromType);
        }

        private static PropertyInfo GetProperty(Type type, string name)
        {
            var property = type.GetProperties(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(p => p.Name == name && p.GetIndexParameters().Length == 0);
            if (property == null && OtherNames.TryGetValue(name, out var otherName))
            {
                property = type.GetProperties(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(p => p.Name == otherName && p.GetIndexParameters().Length == 0);
            }

            return property != null && property.CanRead && property.GetGetMethod() != null ? property : null;
        }

        /// <summary>
        /// A property without compatibility attributes is copied for every compatibility.
        /// </summary>
        private static bool IsCompatible(PropertyInfo property, CompatibilityAttribute compatibility)
        {
            var attributes = property.GetCustomAttributes(typeof(CompatibilityAttribute), true);
            return attributes.Length == 0 || compatibility == null || attributes.Any(attribute => attribute.GetType() == compatibility.GetType());
        }
    }
}
