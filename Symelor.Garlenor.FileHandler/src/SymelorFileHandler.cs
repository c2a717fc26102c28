/*
 * Converts between DTO objects and the binary file format. Serializing validates the DTO, builds a
 * block tree with SymelorFileInterpreter<T>.ToBlock and flattens it with
 * SymelorFileParser.ToBinary. Deserializing parses bytes into blocks with a tag table, maps them
 * with SymelorFileInterpreter<T>.ToObject, and then adjusts actuator, traceback and Legic results.
 * Conversions to and from other types go through a Mapping instance that each thread keeps for
 * itself.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Symelor.Garlenor.DTO;
using Symelor.Garlenor.DTO.Actuator;
using Symelor.Garlenor.DTO.MediaApplications.Configurations;
using Symelor.Garlenor.DTO.MediaApplications.Configurations.LegicSegments;
using Symelor.Garlenor.DTO.Validation;
using Symelor.Garlenor.FileHandler.Conversion;
using Symelor.Garlenor.FileHandler.Validation;
using Symelor.Shared.Diagnostics;
using FileType = Symelor.Garlenor.DTO.Actuator.FileType;

namespace Symelor.Garlenor.FileHandler
{
    public class SymelorFileHandler
    {
        [ThreadStatic]
        private static Mapping _Mapping;

        /// <summary>
        /// A field initializer on a ThreadStatic field would run only for the first thread. The
        /// Mapping is therefore created lazily here, once per thread.
        /// </summary>
        private static Mapping ThreadStaticMapping => _Mapping ?? (_Mapping = new Mapping());

        public static byte[] Serialize(ISymelorFileSerializable dto)
        {
            if (Logger.IsOn)
                Logger.Log(MethodInfo.GetCurrentMethod());

            ActuatorValidator.Validate(dto);
            var dtoType = dto.GetType();
            var interpreter = typeof(SymelorFileInterpreter<>).MakeGenericType(dtoType);
            // The delegate is used only to get the name "ToBlock" without a string literal; that
            // name is then invoked on the closed generic type. Because the call goes through
            // reflection, exceptions thrown inside it arrive wrapped in TargetInvocationException.
            var method = new Func<object, SymelorFile>(SymelorFileInterpreter<object>.ToBlock).Method.Name;
            // A closed generic SymelorFileInterpreter is built for the runtime type, because the
            // static type here is only the interface.
            var file = (SymelorFile)interpreter.InvokeMember(method, BindingFlags.InvokeMethod, null, null, new object[] { dto });
            return SymelorFileParser.ToBinary(file);
        }

        public static byte[] Serialize<T>(T dto) where T : new()
        {
            if (Logger.IsOn)
                Logger.Log(MethodInfo.GetCurrentMethod());

            ActuatorValidator.Validate(dto);
            var file = SymelorFileInterpreter<T>.ToBlock(dto);
            return SymelorFileParser.ToBinary(file);
        }

        public static byte[] Serialize<T>(T dto, ref ValidationResult validationResult) where T : new()
        {
            if (Logger.IsOn)
                Logger.Log(MethodInfo.GetCurrentMethod());

            ActuatorValidator.Validate(dto, ref validationResult);
            // When validation reports errors, no binary is built and null is returned; the details
            // are in validationResult.
            if (validationResult.HasErrors)
            {
                return null;
            }

            var file = SymelorFileInterpreter<T>.ToBlock(dto);
            return SymelorFileParser.ToBinary(file);
        }

        public static void Serialize<T>(T dto, string path) where T : new()
        {
            if (Logger.IsOn)
                Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.INF, path);

            // Serializes fully before the FileStream is opened, so a failure here leaves any
            // existing file untouched. FileMode.Create truncates an existing file only after that
            // point.
            var dtoAsByteArray = Serialize(dto);

            using (var fs = new FileStream(path, FileMode.Create, FileAccess.Write))
            {
                fs.Write(dtoAsByteArray, 0, dtoAsByteArray.Length);
                fs.Close();
            }
        }

        public static ValidationResult TryDeserialize<T>(byte[] byteArray, out T dto) where T : new()
        {
            if (Logger.IsOn)
                Logger.Log(MethodInfo.GetCurrentMethod());

            // The tag table is the one Serialize uses for T.
            var file = SymelorFileParser.ToBlock(TagInfo.GetTagInfo<T>(), byteArray);

            ValidationResult result = null;
            // ToObject creates the result if it is null. Errors are returned to the caller, not
            // thrown.
            dto = SymelorFileInterpreter<T>.ToObject(file, ref result);
            if (dto is ActuatorFile actuatorFile && actuatorFile.TimeProfiles != null)
            {
                // Add missing time profiles for compatibility with GarlenorConfig Backup files
                var existingProfiles = actuatorFile.TimeProfiles.Select(timeProfile => timeProfile.Index).ToList();
                foreach (var medium in actuatorFile.UserMedias)
                {
                    if (medium.TimeProfileIndex != 0 && !existingProfiles.Contains(medium.TimeProfileIndex))
                    {
                        var missingProfile = new ActuatorTimeProfile
                        {
                            Index = medium.TimeProfileIndex,
                            Version = SystemVersion.GARLENOR_v1_11_3,
                            TimeWindows = new System.Collections.Generic.List<ActuatorTimeWindow>()
                        };
                        actuatorFile.TimeProfiles.Add(missingProfile);
                        existingProfiles.Add(medium.TimeProfileIndex);
                    }
                }
            }

            // The header's FileType is forced to Traceback, whatever value was read from the file.
            if (dto is ActuatorTraceback actuatorTraceback)
                actuatorTraceback.Header.FileType = FileType.Traceback;

            return result;
        }

        public static TargetBaseType TryConvertFromDto<Dto, TargetBaseType>(Dto dto,
                                                                            CompatibilityAttribute compatibility,
                                                                            ref ValidationResult validationResult)
                                  where Dto : new() where TargetBaseType : class
        {
            // Validation comes first. On errors the method returns default, which is null for the
            // class-constrained target, and Convert is not called.
            ActuatorValidator.Validate(dto, ref validationResult);
            if (validationResult.HasErrors)
            {
                return default;
            }

            return ThreadStaticMapping.Convert<TargetBaseType>(dto, false, false, compatibility, ref validationResult);
        }

        public static Dto TryConvertToDto<Source, Dto>(Source source,
                                                       CompatibilityAttribute compatibility,
                                                       ref ValidationResult validationResult)
                          where Dto : class, new()
        {
            // No validation is run in this direction; only Convert can report problems.
            return ThreadStaticMapping.Convert<Dto>(source, false, false, compatibility, ref validationResult);
        }

        public static ActuatorFile DeserializeActuatorFile(byte[] byteArray)
        {
            if (Logger.IsOn)
                Logger.Log(MethodInfo.GetCurrentMethod());

            // Uses the fixed actuator tag table rather than looking one up by type as
            // TryDeserialize does.
            var file = SymelorFileParser.ToBlock(TagInfo.InstanceActuator, byteArray);

            ValidationResult result = null;
            var cfgFile = SymelorFileInterpreter<ActuatorFile>.ToObject(file, ref result);

            // Don't overwrite existing blacklists anymore if the host has sent a configuration without a blacklist
            if (cfgFile.AccessMode == AccessMode.Controlled && cfgFile.Blacklist == null)
                cfgFile.DoNotOverwriteBlacklist = true;

            // Unlike TryDeserialize, errors here are thrown as a ValidationException.
            if (result.HasErrors)
            {
                throw new ValidationException(result);
            }

            return cfgFile;
        }

        public static ActuatorFile DeserializeActuatorFile(string path)
        {
            if (Logger.IsOn)
                Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.INF, path);

            using (var fs = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
#pragma warning disable SA1116 // Split parameters should start on line after declaration
                using (var br = new BinaryReader(fs))
                {
                    // The whole file is read into memory and passed to the byte-array overload, so
                    // both overloads share the same parsing, flagging and error handling.
                    var byteArray = new byte[fs.Length];
                    fs.Read(byteArray, 0, (int)fs.Length);
                    return DeserializeActuatorFile(byteArray);
                }
#pragma warning restore SA1116 // Split parameters should start on line after declaration
            }
        }

        public static MifareCardConfiguration DeserializeMifareCardConfiguration(byte[] byteArray)
        {
            if (Logger.IsOn)
                Logger.Log(MethodInfo.GetCurrentMethod());

            // The same sequence as for the actuator file, but with the Mifare tag table and no
            // post-processing.
            var file = SymelorFileParser.ToBlock(TagInfo.InstanceMifareCardConfiguration, byteArray);
            ValidationResult result = null;
            var cfgFile = SymelorFileInterpreter<MifareCardConfiguration>.ToObject(file, ref result);
            if (result.HasErrors)
            {
                throw new ValidationException(result);
            }

            return cfgFile;
        }

        public static LegicCardConfiguration DeserializeLegicCardConfiguration(byte[] byteArray)
        {
            if (Logger.IsOn)
                Logger.Log(MethodInfo.GetCurrentMethod());

            var file = SymelorFileParser.ToBlock(TagInfo.InstanceLegicCardConfiguration, byteArray);

            //Anwendereigene Segmente in den Badgeeigenen Referenzierten Segmenten ersetzen
            ValidationResult result = null;
            var cfgFile = SymelorFileInterpreter<LegicCardConfiguration>.ToObject(file, ref result);
            if (cfgFile != null && cfgFile.BadgeConfigurations != null && cfgFile.BadgeConfigurations.Count > 0)
            {
                foreach (var badgeConfig in cfgFile.BadgeConfigurations)
                {
                    if (badgeConfig.Segments != null && badgeConfig.Segments.Count > 0)
                    {
                        // The list is copied before Clear so that it can be rebuilt in place. Each
                        // badge segment is replaced by the top-level segment object with the same
                        // Id, so the badges share those instances with cfgFile.Segments.
                        var cfgSegments = new System.Collections.Generic.List<BaseSegmentType>(badgeConfig.Segments);
                        badgeConfig.Segments.Clear();
                        foreach (var badgeSegment in cfgSegments)
                        {
                            var cfgSegment = cfgFile.Segments.FirstOrDefault(segment => segment.Id == badgeSegment.Id);
                            if (cfgSegment != null)
                            {
                                // Segments with no matching Id are dropped; the others keep their order.
                                badgeConfig.Segments.Add(cfgSegment);
                            }
                        }
                    }
                }
            }

            // Errors are checked only after the segment rewrite.
            if (result.HasErrors)
            {
                throw new ValidationException(result);
            }

            return cfgFile;
        }
    }
}
