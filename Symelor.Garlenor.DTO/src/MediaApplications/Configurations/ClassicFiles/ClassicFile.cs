/*
 * Serves as the abstract base for Classic file settings: each subtype supplies a specification
 * through InstanceSpecifications, which fixes the two key indexes and gives the defaults for
 * ApplicationId and ApplicationIndex. Instances can override those two values, and the settings
 * stored on the instance are a name, a size, the applying site key and three byte arrays. The
 * protected copy constructor is what subtypes use inside CreateCopy to duplicate themselves.
 * Equals compares the byte arrays element by element and then the scalar settings, including the
 * key indexes resolved from the spec.
 */
using System;
using System.Xml.Serialization;

namespace Symelor.Garlenor.DTO.MediaApplications.Configurations.ClassicFiles
{
    /// <summary>
    /// Base class of all Classic files. The XmlInclude list must name every subtype so that the
    /// serializer can write and read lists of the base type.
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(ClassicKcaFile))]
    [XmlInclude(typeof(ClassicIdentificationFile))]
    [XmlInclude(typeof(ClassicCardLinkDataFile))]
    [XmlInclude(typeof(ClassicActuatorStatusFile))]
    [XmlInclude(typeof(ClassicLockerLockFile))]
    [XmlInclude(typeof(ClassicFreeSelectionFile))]
    public abstract class ClassicFile : IClassicCreateApplicationSettings, IClassicApplicationSettings
    {
        /// <summary>
        /// Each subtype returns its spec here. The key index getters and the ApplicationId and
        /// ApplicationIndex fallbacks all read it, so a null return would make them throw
        /// NullReferenceException.
        /// </summary>
        protected abstract ClassicFileSpecification InstanceSpecifications { get; }

        /// <summary>
        /// This has no setter, so the value can only be changed by changing the subtype's spec and
        /// never per instance.
        /// </summary>
        public ClassicKey ReadAccessKeyIndex
        {
            get
            {
                return InstanceSpecifications.ReadAccessKeyIndex;
            }
        }

        public ClassicKey ReadWriteAccessKeyIndex
        {
            get
            {
                return InstanceSpecifications.ReadWriteAccessKeyIndex;
            }
        }

        /// <summary>
        /// A null value falls back to the spec table, so setting a value overrides the per-type
        /// default.
        /// </summary>
        private UInt16? _ApplicationId;
        public virtual UInt16 ApplicationId
        {
            get
            {
                // A fresh instance returns the spec value. After ApplicationId = 5 it returns 5
                // even when the spec says otherwise, and nothing resets it to null.
                return _ApplicationId ?? InstanceSpecifications.ApplicationId;
            }
            set
            {
                _ApplicationId = value;
            }
        }

        private UInt16? _ApplicationIndex;
        public UInt16 ApplicationIndex
        {
            get
            {
                // This uses the same fallback as ApplicationId, but the property is not virtual,
                // so subtypes cannot replace the lookup.
                return _ApplicationIndex ?? InstanceSpecifications.ApplicationIndex;
            }
            set
            {
                _ApplicationIndex = value;
            }
        }

        /// <summary>
        /// Classic file index.
        /// </summary>
        public UInt16 Id { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Subtypes hold the storage. The copy constructor and Equals reach it only through this
        /// override.
        /// </summary>
        public abstract int Size { get; set; }

        public Enumerations.ApplyingKeyType ApplyingSiteKey { get; set; }

        public byte[] MaintenanceKey { get; set; }
        public byte[] SiteKeyPriority { get; set; }

        /// <summary>
        /// Starts as 5 zero bytes.
        /// </summary>
        private byte[] _MadLessBitField = new byte[5];
        /// <summary>
        /// The setter accepts null or an array of any length. Equals treats a null array as equal
        /// only to another null.
        /// </summary>
        public byte[] MADlessBitfield
        {
            get
            {
                return _MadLessBitField;
            }
            set { _MadLessBitField = value; }
        }

        protected ClassicFile()
        {
        }

        /// <summary>
        /// Byte arrays are copied element by element, so the copy never shares them with its
        /// source. Size goes through the subclass override.
        /// </summary>
        protected ClassicFile(ClassicFile source)
        {
            // Going through the setters stores the resolved value, so the copy keeps an explicit
            // ApplicationId even where the source was only falling back to its spec.
            ApplicationId = source.ApplicationId;
            ApplicationIndex = source.ApplicationIndex;
            Id = source.Id;
            Name = source.Name;
            // In C#, derived field initializers run before this base constructor, so a subtype's
            // default size is replaced by the source's size here and not the other way round.
            Size = source.Size;
            ApplyingSiteKey = source.ApplyingSiteKey;
            if (source.MaintenanceKey != null)
            {
                MaintenanceKey = new byte[source.MaintenanceKey.Length];
                Array.Copy(source.MaintenanceKey, MaintenanceKey, source.MaintenanceKey.Length);
            }   
            if (source.SiteKeyPriority != null)
            {
                SiteKeyPriority = new byte[source.SiteKeyPriority.Length]; 
                Array.Copy(source.SiteKeyPriority, SiteKeyPriority, source.SiteKeyPriority.Length);
            }    
            // When the source field is null, the copy keeps its initial five zero bytes. That
            // makes the copy non-null, and Equals between the copy and its source then returns
            // false.
            if (source.MADlessBitfield != null)
            {
                MADlessBitfield = new byte[source.MADlessBitfield.Length];
                Array.Copy(source.MADlessBitfield, MADlessBitfield, source.MADlessBitfield.Length);
            }
            
        }

        /// <summary>
        /// Each subtype returns a new instance of its own type built through its copy constructor.
        /// </summary>
        internal abstract ClassicFile CreateCopy();

        /// <summary>
        /// Compares arrays element by element. Arrays of different lengths are not equal.
        /// </summary>
        public bool Equals(ClassicFile classicFile)
        {
            // This overloads object.Equals rather than overriding it, so a call made through an
            // object-typed reference still compares references.
            if (classicFile == null)
            {
                return false;
            }
            if (MADlessBitfield != null)
            {
                // For example, {1, 2} and {1, 2, 0} are unequal because of the length check,
                // before any element is read.
                if (classicFile.MADlessBitfield != null && classicFile.MADlessBitfield.Length == MADlessBitfield.Length)
                {
                    for (int i = 0; i < MADlessBitfield.Length; i++)
                    {
                        if (!MADlessBitfield[i].Equals(classicFile.MADlessBitfield[i]))
                        {
                            return false;
                        }
                    }
                }
                else
                {
                    return false;
                }
            }
            else if (classicFile.MADlessBitfield != null)
            {
                return false;
            }
            // MaintenanceKey follows the same null and length rules as MADlessBitfield.
            if (MaintenanceKey != null)
            {
                if (classicFile.MaintenanceKey != null && classicFile.MaintenanceKey.Length == MaintenanceKey.Length)
                {
                    for (int i = 0; i < MaintenanceKey.Length; i++)
                    {
                        if (!MaintenanceKey[i].Equals(classicFile.MaintenanceKey[i]))
                        {
                            return false;
                        }
                    }
                }
                else
                {
                    return false;
                }
            }
            else if (classicFile.MaintenanceKey != null)
            {
                return false;
            }
            if (SiteKeyPriority != null)
            {
                if (classicFile.SiteKeyPriority != null && classicFile.SiteKeyPriority.Length == SiteKeyPriority.Length)
                {
                    for (int i = 0; i < SiteKeyPriority.Length; i++)
                    {
                        if (!SiteKeyPriority[i].Equals(classicFile.SiteKeyPriority[i]))
                        {
                            return false;
                        }
                    }
                }
                else
                {
                    return false;
                }
            }
            else if (classicFile.SiteKeyPriority != null)
            {
                return false;
            }
            // The key indexes come from the type's spec, so two file types with equal settings can
            // still compare equal. Id is not part of the comparison.
            return ApplicationId == classicFile.ApplicationId &&
                   ApplicationIndex == classicFile.ApplicationIndex &&
                Size == classicFile.Size && 
                ApplyingSiteKey == classicFile.ApplyingSiteKey &&
                Name == classicFile.Name && 
                ReadAccessKeyIndex == classicFile.ReadAccessKeyIndex && 
                ReadWriteAccessKeyIndex == classicFile.ReadWriteAccessKeyIndex;
        }
    }
}
