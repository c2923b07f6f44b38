/*
 * Reads and writes element attributes in the invariant culture, so a file parses the same under
 * any machine locale. List and vector attributes share ParseFloats, which splits comma-separated
 * text. A missing attribute falls back to null, 0, false, an empty list or Vector3.Zero. Text that
 * is present but malformed throws from the Parse calls.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;
using Microsoft.Xna.Framework;

namespace Quasar.Global
{
    /// <summary>
    /// Reads typed values from the attributes of an element, and from its parameters:
    /// child elements named after the parameter that hold it in their "value" attribute.
    /// </summary>
    public static class XDocHelper
    {
        #region Attributes

        public static string GetAttribute(this XElement xe, string name)
        {
            XAttribute attribute = xe.Attribute(name);
            return attribute != null ? attribute.Value : null;
        }

        public static int ParseIntAttribute(this XElement xe, string name)
        {
            string value = xe.GetAttribute(name);
            // Only a missing attribute gives 0; an empty or non-numeric value throws
            // FormatException.
            return value != null ? int.Parse(value, CultureInfo.InvariantCulture) : 0;
        }

        public static bool ParseBoolAttribute(this XElement xe, string name)
        {
            return xe.ParseBoolAttribute(name, false);
        }

        public static bool ParseBoolAttribute(this XElement xe, string name, bool defaultValue)
        {
            string value = xe.GetAttribute(name);
            // bool.Parse accepts "true" or "false" in any letter case and throws on anything else,
            // such as "1".
            return value != null ? bool.Parse(value) : defaultValue;
        }

        public static List<int> ParseIntListAttribute(this XElement xe, string name)
        {
            List<int> list = new List<int>();
            foreach (float value in ParseFloats(xe.GetAttribute(name)))
            {
                // The cast truncates toward zero: "1.7,-2.9" gives 1 and -2.
                list.Add((int)value);
            }
            return list;
        }

        public static Vector3 ParseVector3Attribute(this XElement xe, string name)
        {
            float[] values = ParseFloats(xe.GetAttribute(name));
            // Exactly three values are needed: "1, 2,3" gives (1,2,3), while "1,2" or a missing
            // attribute gives Vector3.Zero.
            return values.Length == 3 ? new Vector3(values[0], values[1], values[2]) : Vector3.Zero;
        }

        /// <summary>
        /// Reads a colour written as "r,g,b" with components from 0 to 1.
        /// </summary>
        public static Vector3 ParseColor3Attribute(this XElement xe, string name)
        {
            return xe.ParseVector3Attribute(name);
        }

        public static void SetIntAttribute(this XElement xe, string name, int value)
        {
            xe.SetAttributeValue(name, value.ToString(CultureInfo.InvariantCulture));
        }

        public static void SetLongAttribute(this XElement xe, string name, long value)
        {
            xe.SetAttributeValue(name, value.ToString(CultureInfo.InvariantCulture));
        }

        #endregion

        #region Parameters

        public static string GetParameter(this XElement xe, string name, string defaultValue)
        {
            XElement parameter = xe.Element(name);
            // The default applies only when the child element is absent; a child without a "value"
            // attribute yields null.
            return parameter != null ? parameter.GetAttribute("value") : defaultValue;
        }

        public static int ParseIntParameter(this XElement xe, string name)
        {
            // A missing parameter parses as 0, but a child that lacks "value" passes null, and
            // int.Parse throws.
            return int.Parse(xe.GetParameter(name, "0"), CultureInfo.InvariantCulture);
        }

        #endregion

        private static float[] ParseFloats(string text)
        {
            if (string.IsNullOrEmpty(text))
                return new float[0];
            // RemoveEmptyEntries drops empty parts, so "1,,2,3" yields three values; a part of
            // only spaces survives the split and fails to parse after Trim.
            string[] parts = text.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            float[] values = new float[parts.Length];
            for (int i = 0; i < parts.Length; i++)
            {
                values[i] = float.Parse(parts[i].Trim(), CultureInfo.InvariantCulture);
            }
            return values;
        }
    }
}
