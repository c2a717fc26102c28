using System;
using System.Collections.Generic;

using Symelor.Garlenor.DTO.MediaApplications.Configurations.ClassicFiles;

namespace Symelor.Garlenor.DTO.MediaApplications.Configurations.ClassicFiles
{  [Serializable]
    public class ClassicFileSpecification
    {     
        /// <summary>
        /// The classic application id for KIMS KMA identification data file
        /// </summary>
        public const UInt16 IdentificationApplicationId = 0x5210;

        
        /// <summary>
        /// The classic application id for CardLink data file
        /// </summary>
        public const UInt16 CardLinkDataApplicationId = 0x5211;

        /// <summary>
        /// The classic application id for Actuator Status data file
        /// </summary>
        public const UInt16 ActuatorStatusApplicationId = 0x5212;

        /// <summary>
        /// The classic application id for LockerLock data file
        /// </summary>
        public const UInt16 LockerLockApplicationId = 0x5215;

        /// <summary>
        /// The classic application id for FreeSelection data file
        /// </summary>
        public const UInt16 FreeSelectionApplicationId = 0x5214;

        /// <summary>
        /// The classic application id for KCA Key Installation data file
        /// </summary>
        public const UInt16 KcaApplicationId = 0x5213;

        /// <summary>
        /// A Classic key is 6 bytes long.
        /// </summary>
        public static readonly byte ClassicKeyLength = 6;

        public ClassicKey ReadAccessKeyIndex { get; private set; }

        public ClassicKey ReadWriteAccessKeyIndex { get; private set; }

        public UInt16 ApplicationId { get; private set; }

        public UInt16 ApplicationIndex { get; private set; }



        private ClassicFileSpecification() 
        { 
        }

        /// <summary>
        /// Adding the same type twice throws, because Dictionary.Add rejects duplicate keys.
        /// </summary>
        private static void Add(Type type, ClassicKey readAccessKeyIndex, ClassicKey readWriteAccessKeyIndex, UInt16 applicationId, UInt16 applicationIndex)
        {
            ClassicFileSpecification specs = new ClassicFileSpecification();
            specs.ReadAccessKeyIndex = readAccessKeyIndex;
            specs.ReadWriteAccessKeyIndex = readWriteAccessKeyIndex;
            specs.ApplicationId = applicationId;
            specs.ApplicationIndex = applicationIndex;
            FileSpecifications.Add(type, specs);
        }

        /// <summary>
        /// Every ClassicFile subtype reads its entry from here in a static field. A missing type
        /// makes that subtype's initialisation fail.
        /// </summary>
        internal static readonly Dictionary<Type,ClassicFileSpecification> FileSpecifications;

        /// <summary>
        /// Constructor which adds standard KMA files
        /// </summary>
        static ClassicFileSpecification()
        {
            FileSpecifications = new Dictionary<Type,ClassicFileSpecification>();
            Add(typeof(ClassicActuatorStatusFile), ClassicKey.A, ClassicKey.B, ActuatorStatusApplicationId, 0);
            Add(typeof(ClassicCardLinkDataFile), ClassicKey.A, ClassicKey.B, CardLinkDataApplicationId, 0);
            Add(typeof(ClassicIdentificationFile), ClassicKey.A, ClassicKey.B, IdentificationApplicationId, 0);
            Add(typeof(ClassicLockerLockFile), ClassicKey.A, ClassicKey.B, LockerLockApplicationId, 0);
            Add(typeof(ClassicFreeSelectionFile), ClassicKey.A, ClassicKey.B, FreeSelectionApplicationId, 0);
            // Only the KCA file has a nonzero application index. It is 44524, which is 0xADEC.
            Add(typeof(ClassicKcaFile), ClassicKey.A, ClassicKey.B, KcaApplicationId, 44524);
        }
    }
}
