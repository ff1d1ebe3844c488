/*
 * Reads a key=value text file into an in-memory dictionary and answers name and value lookups from
 * it. The constructor and Reload both clear the dictionary and load from disk again. The file path
 * is kept so that the parameterless Reload reads the same file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SBR2Lodge
{
    public class PropertiesLoader
    {
        private Dictionary<String, String> propertyKeyValuePairs;
        private String filename;

        public PropertiesLoader(String file)
        {
            this.Reload(file);
        }

        /// <summary>
        /// A null list returns every key; otherwise keys are dropped by exact, case-sensitive
        /// match, so "contentid" would not exclude "ContentID".
        /// </summary>
        public List<String> GetPropertyNames(List<String> excludedProperties)
        {
            List<String> propertyNames = new List<String>();
            if (excludedProperties == null)
            {
                foreach (KeyValuePair<String, String> pair in propertyKeyValuePairs)
                {
                    propertyNames.Add(pair.Key);
                }
            }
            else
            {
                foreach (KeyValuePair<String, String> pair in propertyKeyValuePairs)
                {
                    if (!excludedProperties.Contains(pair.Key))
                    {
                        propertyNames.Add(pair.Key);
                    }
                }
            }
            return propertyNames;
        }

        public String GetPropertyValue(String propertyName)
        {
            // A missing name gives null rather than throwing, so callers receive null for absent
            // keys.
            if (!propertyKeyValuePairs.ContainsKey(propertyName))
            {
                return null;
            }
            else
            {
                return propertyKeyValuePairs[propertyName];
            }
        }

        public void Reload()
        {
            this.Reload(this.filename);
        }

        public void Reload(String filename)
        {
            this.filename = filename;

            // The dictionary is replaced before loading, so keys from a previous load do not
            // survive a reload.
            propertyKeyValuePairs = new Dictionary<String, String>();

            if (File.Exists(filename))
            {
                this.LoadFromFile(filename);
            }
            else
            {
                // A missing file is created empty and the loader keeps no properties.
                File.Create(filename).Dispose();
            }
        }

        /// <summary>
        /// Loads a name/value pair property file.
        /// </summary>
        /// <param name="file"></param>
        private void LoadFromFile(String file)
        {
            try
            {
                string[] lines = File.ReadAllLines(file);

                foreach (string line in lines)
                {

                    // Comment markers are checked on the untrimmed line, so a line counts as a
                    // comment only when the marker is in the first column.
                    if (!String.IsNullOrEmpty(line) &&
                            !line.StartsWith(";") &&
                            !line.StartsWith("#") &&
                            !line.StartsWith("'") &&
                             line.Contains('='))
                    {
                        // Splitting at the first = lets values contain =: "a = b=c" gives key "a"
                        // and value "b=c".
                        int index = line.IndexOf('=');
                        String key = line.Substring(0, index).Trim();
                        String value = line.Substring(index + 1).Trim();

                        // One pair of matching outer quotes is removed, so "\"x\"" becomes x,
                        // while a lone quote character of length 1 is kept as is.
                        if (value.Length > 1 &&
                            ((value.StartsWith("\"") && value.EndsWith("\"")) ||
                            (value.StartsWith("'") && value.EndsWith("'"))))
                        {
                            value = value.Substring(1, value.Length - 2);
                        }

                        try
                        {
                            // Add throws on a repeated key and the exception is swallowed, so the
                            // first occurrence of a key wins.
                            propertyKeyValuePairs.Add(key, value);
                        }
                        catch { }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any read error is reported with the original message and kept as the inner
                // exception.
                throw new Exception("Error when trying to load Properties file:" + ex.Message, ex);
            }
        }

    }
}
