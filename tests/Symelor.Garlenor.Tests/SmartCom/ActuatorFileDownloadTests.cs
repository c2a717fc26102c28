/*
 * Checks that actuator configuration files survive a round trip through
 * SmartComProgrammerController: two files are downloaded to the programmer held in _Pd, then
 * uploaded back and compared field by field. MakeActuatorFile builds each file with one user
 * medium, one time profile holding one time window, and one three-day holiday. The layMaster
 * handler is passed to both download and upload, and it puts the requested master on the
 * programmer's reader whenever the controller asks for it. Upload takes the files download
 * returned, so the two calls must run in that order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Symelor.Garlenor.Common.Enumerations;
using UID = Symelor.Garlenor.DTO.UID;
using Symelor.Garlenor.DTO.Actuator;
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO.Programmer.EventArguments;
using Symelor.Garlenor.DTO.Programmer.Parameter;
using Symelor.Garlenor.Kabafile.Domain;
using Symelor.Garlenor.SmartCom.Controller;
using Symelor.Shared.Common.Timing;
using Xunit;
using FileType = Symelor.Garlenor.DTO.Actuator.FileType;

namespace Symelor.Garlenor.Tests
{
    /// <summary>
    /// DTO actuator files as a user makes them, downloaded to the PD1364 stand-in through
    /// SmartComProgrammerController and uploaded back (013 Mapping takes them to and from the
    /// programmer's file format). Part of SmartComTests, whose stand-in and SmartCom it shares.
    /// </summary>
    public partial class SmartComTests
    {
        /// <summary>
        /// Builds an ActEloConfig file under key plan KP1; timeProfile serves as both the profile's
        /// Index and each user medium's TimeProfileIndex, tying the medium to the profile.
        /// </summary>
        private static ActuatorFile MakeActuatorFile(string name, string master, byte timeProfile, Date holiday)
        {
            ActuatorFile file = new ActuatorFile();
            file.Header.FileType = FileType.ActEloConfig;
            file.Header.Name = name;
            file.Header.KeyPlanName = "KP1";
            file.Header.ProgrammingMasterType = ProgrammingMasterType.MasterA;
            file.Header.ProgrammingMasterUid = new UID(master);
            file.UserMedias.Add(new ActuatorUserMedia { Uid = new UID("A1B2C3D4"), TimeProfileIndex = timeProfile, MasterMediaIndex = 1 });
            ActuatorTimeWindow window = new ActuatorTimeWindow { Index = 1, StartEndTime = new TimeRange(new Time(7, 30, 0), new Time(18, 0, 0)), Weekdays = DaysOfWeek.Monday | DaysOfWeek.Friday, DayTypes = DayType.NormalDay | DayType.Holiday };
            file.TimeProfiles.Add(new ActuatorTimeProfile { Index = timeProfile, Version = SystemVersion.V3, TimeWindows = { window } });
            // The end date adds 2 to the day without carrying into the next month; the holidays
            // used here (24 December, 3 April) give 26 and 5.
            file.Holidays.Add(new TimeStampRange(holiday, new Date(holiday.Year, holiday.Month, holiday.Day + 2)));
            return file;
        }

        [Fact]
        public void ProgrammerController_DownloadsActuatorFiles_AndUploadsThemBack()
        {
            // Different names, masters, profile indexes and holidays per file let the check loop
            // match each upload to its source.
            List<ActuatorFile> files = new List<ActuatorFile> { MakeActuatorFile("EINGANG OST", "5A5A0101", 2, new Date(2030, 12, 24)), MakeActuatorFile("KELLER 2", "5A5A0202", 3, new Date(2031, 4, 3)) };
            // each file's master is laid on the programmer's reader when the programmer asks for it; the reader reports a UID least significant byte first
            EventHandler<FileTransferingEventArgs> layMaster = (sender, e) =>
            {
                // Events with no master request are ignored.
                ActuatorLoginMaster master = e.MasterPresentationRequired?.RequiredMaster;
                if (master != null) _Pd.PutMedium((byte)master.MediaType, (byte)master.MediaTechnology, master.Uid.Value.Reverse().ToArray());
            };
            SmartComProgrammerController controller = SmartComProgrammerController.Instance;

            // A failed result shows SpecificResult and Message in the assertion text.
            FilesDownloadedEventArgs downloaded = Call<FilesDownloadedEventArgs>(h => controller.DownloadFiles(new DownloadFilesContext { ProgrammerFiles = files }, h, layMaster));
            Assert.True(downloaded.GeneralResult == ExecutionResult.Success, downloaded.SpecificResult + ": " + downloaded.Message);
            // Upload takes the programmer files that download reported, not the source files.
            FilesUploadedEventArgs uploaded = Call<FilesUploadedEventArgs>(h => controller.UploadFiles(new UploadFilesContext { ProgrammerFiles = downloaded.DownloadedProgrammerFiles }, h, layMaster));
            Assert.True(uploaded.GeneralResult == ExecutionResult.Success, uploaded.SpecificResult + ": " + uploaded.Message);

            foreach (ActuatorFile sent in files)
            {
                // The file must exist on the programmer under key plan KP1, the ACT_ELO_CONFIG
                // file type and its own name.
                Assert.NotNull(_Pd.GetFile("KP1", (byte)Definitions.enumFILETYPE.FT_FILETYPE_ACT_ELO_CONFIG, sent.Header.Name));
                // Single requires exactly one uploaded file per name.
                ActuatorFile back = uploaded.UploadedFiles.Select(u => u.UploadedActuatorConfigurationFile).Single(f => f.Header.Name == sent.Header.Name);
                Assert.Equal(sent.Header.ProgrammingMasterUid, back.Header.ProgrammingMasterUid);
                Assert.Equal(ProgrammingMasterType.MasterA, back.Header.ProgrammingMasterType);
                Assert.Equal(sent.UserMedias.Single().Uid, back.UserMedias.Single().Uid);
                ActuatorTimeProfile profile = back.TimeProfiles.Single();
                Assert.Equal(new object[] { sent.TimeProfiles[0].Index, SystemVersion.V3 }, new object[] { profile.Index, profile.Version });
                ActuatorTimeWindow window = profile.TimeWindows.Single();
                Assert.Equal(DaysOfWeek.Monday | DaysOfWeek.Friday, window.Weekdays);
                Assert.Equal(DayType.NormalDay | DayType.Holiday, window.DayTypes);
                // Only hours and minutes are compared, so seconds in the round trip do not matter.
                Assert.Equal(new[] { 7, 30, 18, 0 }, new[] { window.StartEndTime.StartTime.Hour, window.StartEndTime.StartTime.Minute, window.StartEndTime.EndTime.Hour, window.StartEndTime.EndTime.Minute });
                TimeStampRange holiday = back.Holidays.Single();
                Assert.Equal(new[] { sent.Holidays[0].StartTimeStamp, sent.Holidays[0].EndTimeStamp }, new[] { holiday.StartTimeStamp, holiday.EndTimeStamp });
            }
        }
    }
}
