using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Symelor.Garlenor.DTO.MediaApplications.Configurations.ClassicFiles;
using Symelor.Garlenor.DTO.Configurations;

namespace Symelor.Garlenor.DTO.MediaApplications.Configurations
{
    /// <summary>
    /// A sector definition containing ClassicFiles and ClassicForeignApplications that are to be written on black
    /// MIFARE classic badges.
    /// </summary>
    [Serializable]
    public class ClassicBadgeConfiguration : BadgeConfiguration
    {

        #region Files + ForeignApplications on Card

        /// <summary>
        /// Not serialized and empty after the parameterless constructor.
        /// </summary>
        private List<ClassicFile> ClassicFilesInternal { get; set; }

        private List<ClassicForeignApplication> ClassicForeignApplicationsInternal { get; set; }

        #endregion

        /// <summary>
        /// Gets the classic files on this badge that belong to the parent site configuration.
        /// </summary>
        public List<ClassicFile> ClassicFiles
        {
            // Returns a new list each time: adding to it does not change the badge; use
            // AddClassicFile.
            get { return new List<ClassicFile>(this.ClassicFilesInternal); }
        }

        /// <summary>
        /// Gets the classic foreign applications on this badge that belong to the parent site configuration.
        /// </summary>
        public List<ClassicForeignApplication> ClassicForeignApplications
        {
            get { return new List<ClassicForeignApplication>(this.ClassicForeignApplicationsInternal); }
        }
     
        /// <summary>
        /// Initializes a new instance of the <see cref="ClassicBadgeConfiguration"/> class.
        /// </summary>
        public ClassicBadgeConfiguration()
        {
            this.ClassicFilesInternal = new List<ClassicFile>();
            this.ClassicForeignApplicationsInternal = new List<ClassicForeignApplication>();
        }

        /// <summary>
        /// Clone constructor.
        /// </summary>
        /// <param name="newSiteConfiguration"></param>
        /// <param name="source"></param>
        private ClassicBadgeConfiguration(SiteConfiguration newSiteConfiguration, ClassicBadgeConfiguration source)
            : base(newSiteConfiguration, source)
        {
            // The copy holds the new site configuration's files, matched by Id, not the source's
            // objects.
            this.ClassicFilesInternal = new List<ClassicFile>();
            this.ClassicForeignApplicationsInternal = new List<ClassicForeignApplication>();

            // Copy ClassicFiles
            foreach (var file in source.ClassicFilesInternal)
            {
                // A source file whose Id is missing from the new site configuration is dropped
                // without error.
                foreach (var newSiteFile in newSiteConfiguration.ClassicFiles)
                {
                    if (newSiteFile.Id == file.Id)
                    {
                        this.ClassicFilesInternal.Add(newSiteFile);
                        // Takes the first match only, so a repeated Id adds one entry.
                        break;
                    }
                }
            }

            // Copy ClassicForeignApplication
            foreach (var app in source.ClassicForeignApplicationsInternal)
            {
                // Same Id matching and silent dropping as for files.
                foreach (var appSettings in newSiteConfiguration.ClassicForeignApplications)
                {
                    if (appSettings.Id == app.Id)
                    {
                        this.ClassicForeignApplicationsInternal.Add(appSettings);
                        break;
                    }
                }
            }
            
        }

        /// <summary>
        /// Classic Mifare card constructor
        /// </summary>
        /// <param name="siteConfiguration">Parent site configuration.</param>
        public ClassicBadgeConfiguration(SiteConfiguration siteConfiguration)
            : base(siteConfiguration)
        {
            // The base constructor has already added this badge to siteConfiguration.
            this.ClassicFilesInternal = new List<ClassicFile>();
            this.ClassicForeignApplicationsInternal = new List<ClassicForeignApplication>();
        }

        internal override BadgeConfiguration CreateCopy(SiteConfiguration newSiteConfiguration)
        {
            return new ClassicBadgeConfiguration(newSiteConfiguration, this);
        }

        /// <summary>
        /// Adds a ClassicFile that overrides SiteConfiguration global default values.
        /// </summary>
        /// <param name="file">ClassicFile to add (Must already belong to the parent site configuration)</param>
        public void AddClassicFile(ClassicFile file)
        {
            // Contains uses the type's Equals; a file must be known to the site configuration
            // before it can be linked.
            if (!this.SiteConfiguration.ClassicFiles.Contains(file))
            {
                throw new ArgumentException("Only files which have been previously added to the site configuration can be added.", "file");
            }

            // Adding the same file twice keeps a single entry.
            if (!this.ClassicFilesInternal.Contains(file))
            {
                this.ClassicFilesInternal.Add(file);
            }
        }

        /// <summary>
        /// Removes a ClassicFile from the badge configuration.
        /// </summary>
        /// <param name="file">ClassicFile to remove.</param>
        public void DeleteClassicFile(ClassicFile file)
        {
            // Removing a file that is not linked does nothing.
            if (this.ClassicFilesInternal.Contains(file))
            {
                this.ClassicFilesInternal.Remove(file);
            }
        }

        /// <summary>
        /// Adds a ClassicForeignApplication that overrides SiteConfiguration global default values.
        /// </summary>
        /// <param name="application">ClassicForeignApplication to add (Must already belong to the parent site configuration)</param>
        public void AddClassicForeignApplication(ClassicForeignApplication application)
        {
            // Check to make sure we are adding a classic foreign application that belongs to the site configuration
            if (!this.SiteConfiguration.ClassicForeignApplications.Contains(application))
            {
                // The parameter name reported is "file", even though the parameter is application.
                throw new ArgumentException("Only foreign applications which have been previously added to the site configuration can be added.", "file");
            }

            // Add classic foreign application if it hasn't already been added previously
            if (!this.ClassicForeignApplicationsInternal.Contains(application))
            {
                // Adding the same application twice keeps a single entry.
                this.ClassicForeignApplicationsInternal.Add(application);
            }
        }

        /// <summary>
        /// Removes a ClassicForeignApplication from the badge configuration.
        /// </summary>
        /// <param name="application">ClassicForeignApplication to remove.</param>
        public void DeleteClassicForeignApplication(ClassicForeignApplication application)
        {
            // Removing an application that is not linked does nothing.
            if (this.ClassicForeignApplicationsInternal.Contains(application))
            {
                this.ClassicForeignApplicationsInternal.Remove(application);
            }
        }
    }
}
