namespace Symelor.Garlenor.DTO.MediaApplications.Configurations;

using System;
using System.Xml.Serialization;

/// <summary>
/// Contains badge config data
/// </summary>
[Serializable]
[XmlInclude(typeof(DesFireBadgeConfiguration))]
[XmlInclude(typeof(ClassicBadgeConfiguration))]
public abstract class BadgeConfiguration
{
    /// <summary>
    /// Gets or sets the site configuration.
    /// </summary>
    /// <value>The site configuration.</value>
    [XmlIgnore]
    public SiteConfiguration SiteConfiguration { get; private set; }

    /// <summary>
    /// Gets or sets the name of the configuration.
    /// </summary>
    /// <value>The name.</value>
    public string Name { get; set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="BadgeConfiguration"/> class.
    /// </summary>
    public BadgeConfiguration()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="BadgeConfiguration"/> class.
    /// </summary>
    /// <param name="siteConfiguration">The site configuration.</param>
    /// <param name="source">The source.</param>
    protected BadgeConfiguration(SiteConfiguration siteConfiguration, BadgeConfiguration source)
    {
        // Only Name is copied; subclasses fill in files and applications against the new site
        // configuration.
        this.Name = source.Name;
        // The copy is not added to siteConfiguration's badge list here, unlike the other
        // constructor; the caller has to add it.
        this.SiteConfiguration = siteConfiguration;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="BadgeConfiguration"/> class.
    /// </summary>
    /// <param name="siteConfiguration">The site configuration.</param>
    protected BadgeConfiguration(SiteConfiguration siteConfiguration)
    {
        // Registers itself with the site configuration, so a null siteConfiguration throws.
        this.SiteConfiguration = siteConfiguration;
        siteConfiguration.AddBadgeConfiguration(this);
    }

    /// <summary>
    /// Builds a copy tied to newSiteConfiguration, pointing to that configuration's own files and
    /// applications.
    /// </summary>
    internal abstract BadgeConfiguration CreateCopy(SiteConfiguration newSiteConfiguration);
}
