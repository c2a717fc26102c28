/*
 * Builds a LoggerConfiguration by streaming an XML file and acting on three element names:
 * Settings sets the on/off flag, OutputType adds a destination, and LogType adds a level filter
 * for a namespace. OutputType.CreateObject and LogType.CreateObject turn attribute strings into
 * objects and return null for names they do not know, so such elements are skipped. All other
 * elements are ignored.
 */
using System;
using System.IO;
using System.Xml;

namespace Symelor.Shared.Diagnostics
{
	/// <summary>
	///     Reads the configuration file and creates a <see cref="LoggerConfiguration" /> object.
	/// </summary>
	internal class ConfigurationFileReader
	{
		/// <summary>
		///     Reads the specified configuration file.
		/// </summary>
		/// <param name="fullFileName">Name of the configuration file.</param>
		/// <returns>The <see cref="LoggerConfiguration" /> object defined by the configuration file.</returns>
		internal static LoggerConfiguration ReadFile(string fullFileName)
		{
			LoggerConfiguration loggerConfiguration = new LoggerConfiguration();
			// Any exception while opening or parsing is caught, so the caller gets whatever was
			// collected before it. A missing file yields an empty configuration with IsOn null.
			try
			{
				if (File.Exists(fullFileName))
				{
					using (XmlTextReader configReader = new XmlTextReader(fullFileName))
					{
						// This first Read consumes the document's first node before the loop, so
						// the switch never checks that node.
						configReader.Read();
						while (configReader.Read())
						{
							switch (configReader.Name)
							{
								case "Settings":
									{
										// The attribute must come first, and its value must be
										// exactly True or False; isOn="true" leaves IsOn as it
										// was.
										if (configReader.MoveToFirstAttribute() && configReader.Name == "isOn")
										{
											switch (configReader.Value)
											{
												case "True":
													loggerConfiguration.IsOn = true;
													continue;
												case "False":
													loggerConfiguration.IsOn = false;
													continue;
												default:
													continue;
											}
										}
										continue;
									}
								case "OutputType":
									{
										if (configReader.MoveToFirstAttribute() && configReader.Name == "destination")
										{
											string destination = configReader.Value;
											string filePath = null;
											// The path is read only as the second attribute, and
											// logNamespace below works the same way.
											// destination="TextFile" filePath="Logs" keeps the
											// path, while the reverse order skips the whole
											// element because the first attribute is not
											// destination.
											if (configReader.MoveToNextAttribute() && configReader.Name == "filePath")
											{
												filePath = configReader.Value;
											}
											OutputType outputType = OutputType.CreateObject(destination, filePath);
											if (outputType != null)
											{
												loggerConfiguration.OutputTypes.Add(outputType);
											}
										}
										continue;
									}
								case "LogType":
									{
										if (configReader.MoveToFirstAttribute() && configReader.Name == "logLevel")
										{
											string logLevel = configReader.Value;
											string logNamespace = null;
											if (configReader.MoveToNextAttribute() && configReader.Name == "logNamespace")
											{
												logNamespace = configReader.Value;
											}
											LogType logType = LogType.CreateObject(logLevel, logNamespace);
											if (logType != null)
											{
												loggerConfiguration.LogTypes.Add(logType);
											}
										}
										continue;
									}
							}
						}
					}
				}
			}
			catch (Exception)
			{
			}
			return loggerConfiguration;
		}
	}
}
