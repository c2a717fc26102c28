using System;
using System.Collections.Generic;
using System.Linq;
using Symelor.Garlenor.DTO.MediaApplications.Configurations.DesFireFiles;
using Symelor.Garlenor.DTO.Configurations;
using System.Xml.Serialization;

namespace Symelor.Garlenor.DTO.MediaApplications.Configurations
{
    /// <summary>
    /// Defines which DesFireFiles and DesFireForeignApplications are to be written on a DesFire badge.
    /// </summary>
    [Serializable]
    public class DesFireBadgeConfiguration : BadgeConfiguration
    {

        #region Files + ForeignApplications on Card

        /// <summary>
        /// Gets or sets the files which are to be written to a DesFire badge.
        /// </summary>
        private List<DesFireFile> DesFireFilesInternal { get; set; }

        /// <summary>
        /// Gets or sets the foreign applications which are to be written to a DesFire badge.
        /// </summary>
        private List<DesFireForeignApplication> DesFireForeignApplicationsInternal { get; set; }

        #endregion

        /// <summary>
        /// Gets a read-only list of the files on this badge that belong to the parent site configuration.
        /// </summary>
        public List<DesFireFile> DesFireFiles
        {
            // A new list per call; edits to it do not reach the badge.
            get { return new List<DesFireFile>(this.DesFireFilesInternal); }
        }

        /// <summary>
        /// Gets a read-only list of the foreign applications on this badge that belong to the parent site configuration.
        /// </summary>
        public List<DesFireForeignApplication> DesFireForeignApplications
        {
            get { return new List<DesFireForeignApplication>(this.DesFireForeignApplicationsInternal); }
        }

        /// <summary>
        /// Default constructor necessary for serialization
        /// </summary>
        public DesFireBadgeConfiguration()
        {
            this.DesFireFilesInternal = new List<DesFireFile>();
            this.DesFireForeignApplicationsInternal = new List<DesFireForeignApplication>();
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="source">Object to be copied</param>
        private DesFireBadgeConfiguration(SiteConfiguration newSiteConfiguration, DesFireBadgeConfiguration source)
            : base(newSiteConfiguration, source)
        {
            // The copy refers to the new site configuration's objects, matched by Id.
            this.DesFireFilesInternal = new List<DesFireFile>();
            this.DesFireForeignApplicationsInternal = new List<DesFireForeignApplication>();

            // Copy DesFireFile
            foreach (var file in source.DesFireFilesInternal)
            {
                // A source file whose Id is missing from the new site configuration is dropped
                // without error.
                foreach (var newSiteFile in newSiteConfiguration.DesFireFiles)
                {
                    if (newSiteFile.Id == file.Id)
                    {
                        this.DesFireFilesInternal.Add(newSiteFile);
                        // Only the first match by Id is added.
                        break;
                    }
                }
            }

            // Copy DesFireForeignApplication
            foreach (var app in source.DesFireForeignApplicationsInternal)
            {
                // Foreign applications are matched the same way and dropped without error when
                // missing.
                foreach (var appSettings in newSiteConfiguration.DesFireForeignApplications)
                {
                    if (appSettings.Id == app.Id)
                    {
                        this.DesFireForeignApplicationsInternal.Add(appSettings);
                        break;
                    }
                }
            }
            
        }

        /// <summary>
        /// DesFire card badge configuration
        /// </summary>
        /// <param name="siteConfiguration">Parent site configuration.</param>
        public DesFireBadgeConfiguration(SiteConfiguration siteConfiguration)
            : base(siteConfiguration)
        {
            // The base constructor has already added this badge to siteConfiguration.
            this.DesFireFilesInternal = new List<DesFireFile>();
            this.DesFireForeignApplicationsInternal = new List<DesFireForeignApplication>();
        }

        /// <summary>
        /// Used when copying a site configuration, so the badge points at the copy's objects.
        /// </summary>
        internal override BadgeConfiguration CreateCopy(SiteConfiguration newSiteConfiguration)
        {
            return new DesFireBadgeConfiguration(newSiteConfiguration, this);
        }

        /// <summary>
        /// Adds a DesFireFile that overrides SiteConfiguration global default values.
        /// </summary>
        /// <param name="file">DesFireFile to add (Must already belong to the parent site configuration)</param>
        public void AddDesFireFile(DesFireFile file)
        {
            // Check to make sure we are adding a desfire file that belongs to the site configuration
            if (!this.SiteConfiguration.DesFireFiles.Contains(file))
            {
                // Membership uses the element type's Equals.
                throw new ArgumentException("Only files which have been previously added to the site configuration can be added.", "file");
            }

            // Add desfire file if it hasn't already been added previously
            if (!this.DesFireFilesInternal.Contains(file))
            {
                // Adding the same file twice keeps a single entry.
                this.DesFireFilesInternal.Add(file);
            }
        }

        /// <summary>
        /// Removes a DesFireFile from the badge configuration.
        /// </summary>
        /// <param name="file">DesFireFile to remove.</param>
        public void DeleteDesFireFile(DesFireFile file)
        {
            // Removing a file that is not linked does nothing.
            if (this.DesFireFilesInternal.Contains(file))
            {
                this.DesFireFilesInternal.Remove(file);
            }
        }

        /// <summary>
        /// Adds a DesFireForeignApplication which overrides parent SiteConfiguration values.
        /// </summary>
        /// <param name="application">DesFireForeignApplication to add (Must already belong to the parent site configuration)</param>
        public void AddDesFireForeignApplication(DesFireForeignApplication application)
        {
            // Check to make sure we are adding a desfire file foreign application to the site configuration
            if (!this.SiteConfiguration.DesFireForeignApplications.Contains(application))
            {
                // The reported parameter name is "file", not application.
                throw new ArgumentException("Only foreign applications which have been previously added to the site configuration can be added.", "file");
            }

            // Add desfire foreign application if it hasn't already been added previously
            if (!this.DesFireForeignApplicationsInternal.Contains(application))
            {
                // Adding the same application twice keeps a single entry.
                this.DesFireForeignApplicationsInternal.Add(application);
            }
        }


        /// <summary>
        /// Removes a DesFireForeignApplication from the badge configuration.
        /// </summary>
        /// <param name="application">DesFireForeignApplication to remove.</param>
        public void DeleteDesFireForeignApplication(DesFireForeignApplication application)
        {
            // Removing an application that is not linked does nothing.
            if (this.DesFireForeignApplicationsInternal.Contains(application))
            {
                this.DesFireForeignApplicationsInternal.Remove(application);
            }
        }
    }
}
