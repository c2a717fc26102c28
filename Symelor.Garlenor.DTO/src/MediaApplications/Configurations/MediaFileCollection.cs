using System.Collections.Generic;

using Symelor.Garlenor.DTO.MediaApplications.Configurations.ClassicFiles;
using Symelor.Garlenor.DTO.MediaApplications.Configurations.DesFireFiles;

namespace Symelor.Garlenor.DTO.MediaApplications.Configurations
{
    /// <summary>
    /// Media File Collection class
    /// </summary>
    [System.Serializable]
    public class MediaFileCollection
    {
        /// <summary>
        /// Gets or sets the des fire file collection that internal use only
        /// </summary>
        /// <value>The mifare card file collection.</value>
        private List<DesFireFile> DesFireFilesInternal { get; set; }

        /// <summary>
        /// Gets or sets the des fire foreign application collection that internal use only
        /// </summary>
        /// <value>The mifare card file collection.</value>
        private List<DesFireForeignApplication> DesFireForeignApplicationsInternal { get; set; }

        /// <summary>
        /// Gets or sets the classic file collection that internal use only
        /// </summary>
        /// <value>The mifare card file collection.</value>
        private List<ClassicFile> ClassicFilesInternal { get; set; }

        /// <summary>
        /// Gets or sets the classic foreign application collection that internal use only
        /// </summary>
        /// <value>The mifare card file collection.</value>
        private List<ClassicForeignApplication> ClassicForeignApplicationsInternal { get; set; }

        /// <summary>
        /// Gets the des fire file list (clone of the internal list)
        /// </summary>
        /// <value>The mifare file list.</value>
        public List<DesFireFile> DesFireFiles => new List<DesFireFile>(this.DesFireFilesInternal);

        /// <summary>
        /// Gets the des fire foreign application list (clone of the internal list)
        /// </summary>
        /// <value>The mifare file list.</value>
        public List<DesFireForeignApplication> DesFireForeignApplications => new List<DesFireForeignApplication>(this.DesFireForeignApplicationsInternal);

        /// <summary>
        /// Gets the classic file list (clone of the internal list)
        /// </summary>
        /// <value>The mifare file list.</value>
        public List<ClassicFile> ClassicFiles => new List<ClassicFile>(this.ClassicFilesInternal);

        /// <summary>
        /// Gets the classic foreign application list (clone of the internal list)
        /// </summary>
        /// <value>The mifare file list.</value>
        public List<ClassicForeignApplication> ClassicForeignApplications => new List<ClassicForeignApplication>(this.ClassicForeignApplicationsInternal);

        /// <summary>
        /// Every internal list starts empty so the clone getters and Add/Delete methods can use it
        /// without null checks; the getters would throw if a list were ever left null.
        /// </summary>
        public MediaFileCollection()
        {
            ClassicFilesInternal = new List<ClassicFile>();
            ClassicForeignApplicationsInternal = new List<ClassicForeignApplication>();
            DesFireFilesInternal = new List<DesFireFile>();
            DesFireForeignApplicationsInternal = new List<DesFireForeignApplication>();
        }

        /// <summary>
        /// Adds the classic file to the internal list
        /// </summary>
        /// <param name="file">classic file</param>
        public void AddClassicFile(ClassicFile file)
        {
            // Duplicates are skipped by List.Contains, so equality follows ClassicFile's Equals;
            // with reference equality, two equal but distinct instances can both be added.
            if (!this.ClassicFilesInternal.Contains(file))
            {
                this.ClassicFilesInternal.Add(file);
            }
        }

        /// <summary>
        /// Deletes the classic file from the internal list
        /// </summary>
        /// <param name="file">classic file</param>
        public void DeleteClassicFile(ClassicFile file)
        {
            // Removing an item that is not present is a no-op; only the first matching entry is
            // removed, and the add check keeps it the only one.
            if (this.ClassicFilesInternal.Contains(file))
            {
                this.ClassicFilesInternal.Remove(file);
            }
        }

        /// <summary>
        /// Adds the classic foreign application to the internal list
        /// </summary>
        /// <param name="application">classic foreign application</param>
        public void AddClassicForeignApplication(ClassicForeignApplication application)
        {
            // Same no-duplicate rule as for classic files, judged by the equality of
            // ClassicForeignApplication.
            if (!this.ClassicForeignApplicationsInternal.Contains(application))
            {
                this.ClassicForeignApplicationsInternal.Add(application);
            }
        }

        /// <summary>
        /// Deletes the classic foreign application from the internal list
        /// </summary>
        /// <param name="application">classic foreign application</param>
        public void DeleteClassicForeignApplication(ClassicForeignApplication application)
        {
            // Deleting an application that is not in the list does nothing and raises no error.
            if (this.ClassicForeignApplicationsInternal.Contains(application))
            {
                this.ClassicForeignApplicationsInternal.Remove(application);
            }
        }

        /// <summary>
        /// Adds the des fire file to the internal list
        /// </summary>
        /// <param name="file">des fire file</param>
        public void AddDesFireFile(DesFireFile file)
        {
            // The DesFire file list keeps each file at most once under DesFireFile's equality.
            if (!this.DesFireFilesInternal.Contains(file))
            {
                this.DesFireFilesInternal.Add(file);
            }
        }

        /// <summary>
        /// Deletes the des fire file from the internal list
        /// </summary>
        /// <param name="file">des fire file</param>
        public void DeleteDesFireFile(DesFireFile file)
        {
            // Callers must go through this method to remove; removing from the DesFireFiles getter
            // result only changes a copy.
            if (this.DesFireFilesInternal.Contains(file))
            {
                this.DesFireFilesInternal.Remove(file);
            }
        }

        /// <summary>
        /// Adds the des fire foreign application to the internal list
        /// </summary>
        /// <param name="application">des fire application</param>
        public void AddDesFireForeignApplication(DesFireForeignApplication application)
        {
            // Adding an application that is already present leaves the list and its order
            // unchanged.
            if (!this.DesFireForeignApplicationsInternal.Contains(application))
            {
                this.DesFireForeignApplicationsInternal.Add(application);
            }
        }

        /// <summary>
        /// Deletes the des fire foreign application from the internal list
        /// </summary>
        /// <param name="application">des fire foreign application</param>
        public void DeleteDesFireForeignApplication(DesFireForeignApplication application)
        {
            // A null argument is checked like any other item, so deleting null only removes a null
            // entry if one was stored.
            if (this.DesFireForeignApplicationsInternal.Contains(application))
            {
                this.DesFireForeignApplicationsInternal.Remove(application);
            }
        }
    }
}
