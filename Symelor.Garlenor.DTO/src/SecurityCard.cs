/*
 * Holds a security card's state as a serializable data object: its UID, card type, authentication
 * mode and an optional Mifare card configuration. The Name property and the site-configuration
 * list are read through that configuration. The Name setter creates a configuration when none is
 * set, while the list getter returns copies. Most accessors write a log entry through Logger when
 * logging is on.
 */
namespace Symelor.Garlenor.DTO
{
    using MediaApplications.Configurations;
    using Symelor.Garlenor.Common.Enumerations;
    using Symelor.Shared.Diagnostics;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Reflection;

    [Serializable]
    public class SecurityCard
    {
        public const byte NumberOfSitekeys = 8;
        public const int ApplicationDataSize = 32767;
        public const int BlockSizeForRead = 247;
        public const uint BlockSizeForWrite = 243;
        public const ushort MaintenanceAppIndex = 19787;
        public const byte ApplicationDataFormatValue = 0;
        private UID _Uid;
        private Common.Enumerations.SCAuthenticationMode _AuthenticationMode;
        private Common.Enumerations.SecurityCardType _Type;
        /// <summary>
        /// Null until assigned or until the Name setter creates one. Name and SiteConfigurations
        /// treat null as empty rather than failing.
        /// </summary>
        private MediaApplications.Configurations.MifareCardConfiguration _CardConfiguration;

        public SecurityCard()
        {
            if (Logger.IsOn)
            {
                Logger.Log(MethodInfo.GetCurrentMethod());
            }
            // A new card starts with no authentication. The UID, type and configuration keep their
            // default values until they are set.
            this._AuthenticationMode = Common.Enumerations.SCAuthenticationMode.NoAuthentication;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public MifareCardConfiguration CardConfiguration
        {
            get
            {
                return this._CardConfiguration;
            }
            set
            {
                this._CardConfiguration = value;
            }
        }

        public SCAuthenticationMode AuthenticationMode
        {
            get
            {
                if (Logger.IsOn)
                {
                    Logger.Log(MethodInfo.GetCurrentMethod());
                }
                return this._AuthenticationMode;
            }
            set
            {
                if (Logger.IsOn)
                {
                    Logger.Log(MethodInfo.GetCurrentMethod());
                }
                this._AuthenticationMode = value;
            }
        }

        public string Name
        {
            get
            {
                if (Logger.IsOn)
                {
                    Logger.Log(MethodInfo.GetCurrentMethod());
                }
                // Falls back to an empty string when there is no configuration or its name is null
                // or empty, so this getter never returns null.
                if ((this.CardConfiguration != null) && !string.IsNullOrEmpty(this.CardConfiguration.Name))
                {
                    return this.CardConfiguration.Name;
                }
                return string.Empty;
            }
            set
            {
                if (Logger.IsOn)
                {
                    Logger.Log(MethodInfo.GetCurrentMethod());
                }
                // A name longer than 16 characters (0x10) is rejected before any state changes, so
                // a 17-character name throws and a 16-character one is stored. A null value fails
                // when Length is read.
                if (value.Length > 0x10)
                {
                    ArgumentOutOfRangeException exception = new ArgumentOutOfRangeException("securitycard name", "The securitycard name is longer than 16 chars.");
                    // The exception is logged before it is thrown, so the failed call appears in
                    // the log even if the caller catches it.
                    if (Logger.IsOn)
                    {
                        Logger.LogCatch(MethodInfo.GetCurrentMethod(), exception);
                    }
                    throw exception;
                }
                // Creating the configuration here lets a name be stored on a card that had none.
                if (this.CardConfiguration == null)
                {
                    this.CardConfiguration = new MifareCardConfiguration();
                }
                this.CardConfiguration.Name = value;
            }
        }

        public IList<SiteConfiguration> SiteConfigurations
        {
            get
            {
                if (Logger.IsOn)
                {
                    Logger.Log(MethodInfo.GetCurrentMethod());
                }
                // Builds a new list on each call. Adding or removing entries in it does not change
                // the configuration's own collection. Each item is a new SiteConfiguration built
                // from the stored one by its copy constructor.
                IList<SiteConfiguration> list = new List<SiteConfiguration>();
                // Without a configuration the result is an empty list, not null.
                if (this.CardConfiguration != null)
                {
                    foreach (SiteConfiguration configuration in this.CardConfiguration.SiteConfigurations)
                    {
                        list.Add(new SiteConfiguration(configuration));
                    }
                }
                return list;
            }
        }

        public UID Uid
        {
            get
            {
                if (Logger.IsOn)
                {
                    Logger.Log(MethodInfo.GetCurrentMethod());
                }
                return this._Uid;
            }
            set
            {
                if (Logger.IsOn)
                {
                    Logger.Log(MethodInfo.GetCurrentMethod());
                }
                // The UID is stored as given, with no validation or copy in this setter.
                this._Uid = value;
            }
        }

        public Common.Enumerations.SecurityCardType Type
        {
            get
            {
                if (Logger.IsOn)
                {
                    Logger.Log(MethodInfo.GetCurrentMethod());
                }
                return this._Type;
            }
            set
            {
                if (Logger.IsOn)
                {
                    Logger.Log(MethodInfo.GetCurrentMethod());
                }
                // The type is stored as given and is independent of the card configuration and the
                // authentication mode.
                this._Type = value;
            }
        }
    }
}
