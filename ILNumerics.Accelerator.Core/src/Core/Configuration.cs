/*
 * Loads per-instruction cost figures for each device type from JSON text once into the static
 * CostsConfigured table. InitCosts parses an object whose member names are instruction keys and
 * whose values are objects mapping device type names to integer costs. ReadConfig supplies that
 * text, either from an embedded resource or from a given file.
 */
using ILNumerics.Core;
using System.Linq;
using System.Reflection;
using System.Collections.Generic;
using System;
using System.IO;
using System.Text.Json;

namespace ILNumerics.Accelerator.Core {
    public class Configuration {

        /// <summary>
        /// Filled during type initialization from the embedded resource, so a malformed resource
        /// surfaces as a TypeInitializationException on first use of Configuration.
        /// </summary>
        public static readonly Dictionary<string, Dictionary<DeviceTypes, long>> CostsConfigured = InitCosts();
        private const string ConfigFileName = "InstructionCosts.txt";


        public static Dictionary<string, Dictionary<DeviceTypes, long>> InitCosts(string filename=null)
        {
            var configsConfigured = new Dictionary<string, Dictionary<DeviceTypes, long>>();
            // Comments in the JSON are skipped rather than rejected.
            var rootELement = JsonDocument.Parse(ReadConfig(filename),
                new JsonDocumentOptions
                {
                    CommentHandling = JsonCommentHandling.Skip
                }).RootElement;

            foreach (var entry in rootELement.EnumerateObject()) {
                string key = entry.Name?.Trim();
                if (!string.IsNullOrEmpty(key)) {
                    // Keys are trimmed before this check, so "add" and " add " count as
                    // duplicates.
                    if (configsConfigured.ContainsKey(key))
                        throw new ArgumentException($"Duplicate entry in instruction configuration: '{key}'.");
                    var configuration = new Dictionary<DeviceTypes, long>();

                    foreach (var elem in entry.Value.EnumerateObject()) {
                        var deviceName = elem.Name?.Trim();
                        long value = 0L;
                        try {
                            // GetInt64 throws FormatException for numbers with a fraction or
                            // outside the long range; a value that is not a number raises
                            // InvalidOperationException, which passes through unwrapped.
                            value = elem.Value.GetInt64();

                        } catch (FormatException e) {
                            throw new ArgumentException($"Invalid value in instruction configuration for: '{key}'. See inner exception for details.", e);
                       
                        }
                        if (!string.IsNullOrEmpty(deviceName))
                            if (Enum.TryParse(deviceName, out DeviceTypes deviceType)) {
                                configuration[deviceType] = value;
                            }
                    }
                    configsConfigured[key] = configuration;
                }
            }
            return configsConfigured;
        }

        private static string ReadConfig(string filename)
        {
            string  json;
            if (string.IsNullOrEmpty(filename)) {
                var assembly = Assembly.GetExecutingAssembly();
                // Single throws unless exactly one resource name ends with the config file name.
                var resourceName = assembly.GetManifestResourceNames().Single(str => str.EndsWith(Configuration.ConfigFileName));

                using (Stream stream = assembly.GetManifestResourceStream(resourceName))
                    using (StreamReader reader = new StreamReader(stream)) {
                        json = reader.ReadToEnd();
                    }
            } else {
                json = File.ReadAllText(filename);
            }
            return json;

        }



    }
}
