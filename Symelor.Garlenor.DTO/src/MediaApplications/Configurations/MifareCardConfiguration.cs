namespace Symelor.Garlenor.DTO.MediaApplications.Configurations;

using System;
using System.Xml.Serialization;
using Symelor.Shared.Common.Timing;

/// <summary>
/// Type that represents import station configuration object.
/// </summary>
[Serializable]
[MediaCompatible]
public class MifareCardConfiguration : CardConfiguration, ISymelorFileSerializable
{
    private string _Name;

    /// <summary>
    /// Gets or sets a value indicating whether to serialize the sites when serializing this card configuration.
    /// </summary>
    public bool IncludeBadgeConfigurationBySerializing { get; set; }

    /// <summary>
    /// Gets or sets the name.
    /// </summary>
    /// <value>The name.</value>
    public string Name
    {
        get { return this._Name; }
        set { this._Name = value; }
    }

    /// <summary>
    /// Gets the site configurations on the card.
    /// </summary>
    public SiteConfigurationCollection SiteConfigurations { get; set; }

    /// <summary>
    /// Site keys and CID.
    /// </summary>
    public SiteKeyState[] SiteKeyStates { get; set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="MifareCardConfiguration"/> class.
    /// </summary>
    public MifareCardConfiguration()
    {
        this.SiteConfigurations = new SiteConfigurationCollection();
        // Eight slots, all null until filled.
        this.SiteKeyStates = new SiteKeyState[8];
    }

    /// <summary>
    /// Adds a <see cref="SiteConfiguration"/>.
    /// </summary>
    /// <param name="newSiteConfiguration">The site configuration to add.</param>
    public void AddNewSiteConfiguration(SiteConfiguration newSiteConfiguration)
    {
        this.SiteConfigurations.Add( newSiteConfiguration );
    }

    /// <summary>
    /// Tries to update the given Site configuration.
    /// </summary>
    /// <param name="updatedSiteConfiguration">The updated site configuration.</param>
    /// <returns>True if the given site configuration has been updated or false if the given site configuration
    /// hasn't been found in the collection</returns>
    public bool UpdateSiteConfiguration(SiteConfiguration updatedSiteConfiguration)
    {
        // Matches on Guid, not on object identity, so a changed copy can replace the stored one.
        for (int index=0; index<this.SiteConfigurations.Count; index++)
        {
            var siteConfiguration = this.SiteConfigurations[index];
            if (siteConfiguration.Guid == updatedSiteConfiguration.Guid)
            {
                this.SiteConfigurations[index] = updatedSiteConfiguration;
                // The replacing object itself gets the new time stamp, so the caller's instance is
                // changed too.
                this.SiteConfigurations[index].Modified = (TimeStamp)DateTime.Now;
                return true;
            }
        }

        // Nothing is added when the Guid is not found; use AddNewSiteConfiguration for that.
        return false;
    }

}
