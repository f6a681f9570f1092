// Stand-in for Firebase Remote Config (namespace Firebase.RemoteConfig). No network: fetching reads the
// local JSON file named by the environment variable TANKMERGER_REMOTE_CONFIG, if it is set and the file
// exists: a JSON object whose keys are config names and whose values are JSON objects of field values
// (a value may also be a string holding such an object, as Firebase stores it). Without the file the
// fetch succeeds with no values.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Firebase.RemoteConfig
{
    public sealed class ConfigValue
    {
        internal ConfigValue(string stringValue)
        {
            StringValue = stringValue;
        }

        public string StringValue { get; }
    }

    public sealed class FirebaseRemoteConfig
    {
        public const string FileVariable = "TANKMERGER_REMOTE_CONFIG";

        private static readonly FirebaseRemoteConfig defaultInstance = new FirebaseRemoteConfig();
        private Dictionary<string, ConfigValue> values = new Dictionary<string, ConfigValue>();

        public static FirebaseRemoteConfig DefaultInstance => defaultInstance;

        public IDictionary<string, ConfigValue> AllValues => new Dictionary<string, ConfigValue>(values);

        // Reads the file and makes its values the active ones; true when values were read from a file.
        public Task<bool> FetchAndActivateAsync()
        {
            string path = Environment.GetEnvironmentVariable(FileVariable);
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                values = new Dictionary<string, ConfigValue>();
                return Task.FromResult(false);
            }

            try
            {
                JObject root = JObject.Parse(File.ReadAllText(path));
                var read = new Dictionary<string, ConfigValue>();
                foreach (KeyValuePair<string, JToken> pair in root)
                {
                    string text = pair.Value.Type == JTokenType.String
                        ? (string)pair.Value
                        : pair.Value.ToString(Formatting.None);
                    read[pair.Key] = new ConfigValue(text);
                }
                values = read;
                return Task.FromResult(true);
            }
            catch (Exception e) when (e is JsonException || e is IOException || e is InvalidCastException)
            {
                return Task.FromException<bool>(new InvalidDataException("remote config file " + path + " is not a JSON object: " + e.Message, e));
            }
        }
    }
}
