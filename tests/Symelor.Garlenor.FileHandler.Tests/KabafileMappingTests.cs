/*
 * Takes one ActuatorFile through SymelorFileHandler to a Kabafile FileActuatorElolegicConfig with
 * PD1364 compatibility. It writes that to a temp .kef file and loads it into a new object through
 * Kabafile's internal SaveAs and Load, reached by reflection. It then converts the loaded object
 * back and compares the header and user media values. The temp file is deleted in a finally block,
 * even when SaveAs or Load throws.
 */
using System;
using System.IO;
using System.Reflection;
using Symelor.Garlenor.DTO;
using Symelor.Garlenor.DTO.Actuator;
using Symelor.Garlenor.DTO.Validation;
using Symelor.Garlenor.Kabafile;
using Xunit;
using FileType = Symelor.Garlenor.DTO.Actuator.FileType;

namespace Symelor.Garlenor.FileHandler.Tests
{
    /// <summary>
    /// An actuator file taken to and from a PD1364 programmer file as SmartCom's TaskConverter does it:
    /// DTO -> Kabafile FileBase, saved and loaded by Kabafile, and back to the DTO.
    /// </summary>
    public class KabafileMappingTests
    {
        [Fact]
        public void ActuatorFileKeepsItsValuesThroughAProgrammerFile()
        {
            var dto = new ActuatorFile();
            dto.Header.FileType = FileType.ActEloConfig;
            dto.Header.Name = "DOOR 1";
            dto.Header.KeyPlanName = "KP1";
            dto.Header.Operator = "ACME";
            // Spc and Avc are unsigned; 0xCAFE0001 is above int.MaxValue, so the checks below
            // compare against uint literals.
            dto.Header.Spc = 0x123456;
            dto.Header.Avc = 0xCAFE0001;
            dto.Header.AvcEnabled = true;
            dto.UserMedias.Add(new ActuatorUserMedia { Uid = new UID(new byte[] { 0xA1, 0xB2, 0xC3, 0xD4 }), TimeProfileIndex = 2, MasterMediaIndex = 1, DoCheckTwinTime = true });

            ValidationResult result = null;
            // result starts null and is filled in by the call; the same ref variable is reused for
            // the conversion back.
            var file = SymelorFileHandler.TryConvertFromDto<ActuatorFile, FileBase>(dto, Compatibility.PD1364, ref result);
            Assert.False(result.HasErrors, result.ToString());
            // ActEloConfig converts to a FileActuatorElolegicConfig.
            Assert.IsType<FileActuatorElolegicConfig>(file);

            // SaveAs and Load are internal to Kabafile; SmartCom reaches them from inside.
            var path = Path.Combine(Path.GetTempPath(), "kaba_" + Guid.NewGuid().ToString("N") + ".kef");
            var loaded = new FileActuatorElolegicConfig();
            try
            {
                typeof(FileBase).GetMethod("SaveAs", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(file, new object[] { path });
                // The parameter types pick Load(string) even if Load has other overloads; Load
                // reports success as a bool.
                Assert.True((bool)typeof(FileBase).GetMethod("Load", BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(string) }, null).Invoke(loaded, new object[] { path }));
            }
            finally
            {
                File.Delete(path);
            }

            var read = SymelorFileHandler.TryConvertToDto<FileBase, ActuatorFile>(loaded, Compatibility.PD1364, ref result);

            Assert.False(result.HasErrors, result.ToString());
            Assert.Equal(FileType.ActEloConfig, read.Header.FileType);
            Assert.Equal("DOOR 1", read.Header.Name);
            Assert.Equal("KP1", read.Header.KeyPlanName);
            Assert.Equal("ACME", read.Header.Operator);
            Assert.Equal(0x123456u, read.Header.Spc);
            Assert.Equal(0xCAFE0001u, read.Header.Avc);
            Assert.True(read.Header.AvcEnabled);
            // The older format stamps the time of writing as the change date.
            Assert.Equal(loaded.Changed, (DateTime)read.Header.Modified.Value);
            var user = Assert.Single(read.UserMedias);
            Assert.Equal(new UID(new byte[] { 0xA1, 0xB2, 0xC3, 0xD4 }), user.Uid);
            Assert.Equal(2, user.TimeProfileIndex);
            Assert.Equal((byte?)1, user.MasterMediaIndex);
            Assert.True(user.DoCheckTwinTime);
            // result must hold no issues at all, not merely no errors.
            Assert.Empty(result.Issues);
        }
    }
}
