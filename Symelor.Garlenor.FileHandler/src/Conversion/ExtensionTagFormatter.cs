/*
 * Converts extension tags to and from text with one tag per line: a backslash-separated path,
 * optionally followed by "= 0x" and hex bytes. A path segment is written as a tag identifier when
 * TagInfo resolves the path so far, and otherwise as 0x-prefixed four-digit hex; parsing accepts
 * both forms. The actuator entry points fix the tag table to TagInfo.InstanceActuator.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using Symelor.Garlenor.DTO.Actuator;
using Symelor.Shared.Common.Extensions;
using Symelor.Shared.Diagnostics;

namespace Symelor.Garlenor.FileHandler.Conversion
{
  public static class ExtensionTagFormatter
  {
    #region private static methods

    /// <summary>
    /// Appends uppercase two-digit hex with single spaces and a double space every eight bytes,
    /// e.g. nine bytes give "00 01 02 03 04 05 06 07  08".
    /// </summary>
    private static void ToHexString(StringBuilder text, Byte[] value)
    {
      Int32 length = value.Length;
      for (Int32 i = 0; i < length; i++)
      {
        if (i > 0)
          text.Append(i % 8 == 0 ? "  " : " ");

        text.AppendFormat("{0:X02}", value[i]);
      }
    }

    #endregion

    #region public static methods

    public static List<ExtensionTag> ToActuatorExtensionTags(String extensionTagsSource)
    {
      return ToExtensionTags(TagInfo.InstanceActuator, extensionTagsSource);
    }

    internal static List<ExtensionTag> ToExtensionTags(TagInfo tagInfo, String extensionTagsSource)
    {
      // Splits only on Environment.NewLine, so text with other line endings stays a single line;
      // blank lines are dropped.
      var extensionTags = extensionTagsSource.Split(new String[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
      var result = new List<ExtensionTag>();

      foreach (var extensionTag in extensionTags)
      {
        try
        {
          var extensionSplits = extensionTag.Split('=');

          if (extensionSplits.Length >= 1)
          {
            var aet = new ExtensionTag();

            var path = extensionSplits[0].Split('\\');
            aet.Path = new UInt16[path.Length];

            Int32 index = 0;
            foreach (var pathSplit in path)
            {
              // Hex segments are parsed directly; other segments are trimmed and looked up by name
              // in tagInfo. An exception from either branch drops the whole line through the catch
              // below.
              if (pathSplit.StartsWith("0x"))
                aet.Path[index] = UInt16.Parse(pathSplit.Replace("0x", ""), NumberStyles.HexNumber);
              else
                aet.Path[index] = tagInfo[pathSplit.Trim()].TagValue;

              index++;
            }

            // A line with more than one '=' or nothing after it keeps its path but gets no data.
            if (extensionSplits.Length == 2 && !String.IsNullOrEmpty(extensionSplits[1]))
            {
              // Spaces and every "0x" are stripped, so "0x 0A FF" becomes the hex string "0AFF".
              var dataSplit = extensionSplits[1].Replace(" ", "").Replace("0x", "");
              aet.Data = dataSplit.ToHexByteArray();
            }

            result.Add(aet);
          }
        }
        catch (Exception ex)
        {
          if (Logger.IsOn)
            Logger.LogCatch(MethodBase.GetCurrentMethod(), ex);

          // A malformed line is skipped and parsing continues with the next line.
          continue;
        }
      }

      return result;
    }

    public static String ToActuatorExtensionTagsSource(List<ExtensionTag> extensionTags)
    {
      return ToExtensionTagsSource(TagInfo.InstanceActuator, extensionTags);
    }

    internal static String ToExtensionTagsSource(TagInfo tagInfo, List<ExtensionTag> extensionTags)
    {
      StringBuilder result = new StringBuilder();

      var path = new List<UInt16>(3);

      foreach (var extensionTag in extensionTags)
      {
        path.Clear();

        foreach (var pathTag in extensionTag.Path)
        {
          if (path.Count > 0)
            result.Append('\\');

          path.Add(pathTag);
          // Each segment is resolved against the whole path so far, so the same value can print
          // differently under different parents; e.g. a resolvable first value followed by
          // unresolvable 0x0020 gives "Name\0x0020".
          var tag = tagInfo.GetTag(path.ToArray());
          if (tag == null)
            result.AppendFormat("0x{0:X04}", pathTag);
          else
            result.Append(tag.Identifier);
        }

        var data = extensionTag.Data;
        // A tag without data is written as a bare path, which the parser reads back with null
        // data.
        if(data != null)
        {
          result.Append(" = 0x ");
          ToHexString(result, data);
        }

        result.AppendLine();
      }

      return result.ToString();
    }

    #endregion
  }
}
