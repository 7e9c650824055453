/*
 * Stand-in for the sensor: the values of its resources, read from a state file (sensor.json).
 * GET reads a value, or an entry of a keyed resource; SET merges fields into a value, and the
 * setup resources, parameter setups and the settings blob behave as the sensor's do.
 */
namespace SensorStandIn
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Text;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    internal class SensorState
    {
        private const string InvalidArgument = "InvalidArgument";
        private readonly JObject _file;
        private readonly object _lock = new object();
        private JObject _values;
        private StringBuilder _settings = new StringBuilder();
        private int _settingsBlocks;

        public SensorState(string path)
        {
            _file = JObject.Parse(File.ReadAllText(path));
            _values = (JObject)_file["resources"].DeepClone();
        }

        private JObject Setups => (JObject)_values["ParameterSetup"];

        private string[] SetupResources => _file["setupResources"].Values<string>().ToArray();

        public bool IsAdminOnly(string name) => _file["adminOnly"].Values<string>().Contains(name);

        public bool PasswordMatches(string role, string password) =>
            role != null && (string)_file["passwords"][role] == password;

        public JToken Get(string name, JObject argument = null)
        {
            lock (_lock)
            {
                if (name == "ReadAllSettings")
                {
                    return new JObject(new JProperty("blob", SetupValues().ToString(Formatting.None)));
                }

                var value = _values[name] ?? throw new SensorError(name, "NotFound");
                if (argument != null && argument.HasValues && IsKeyed(name))
                {
                    value = value[FirstValue(argument)] ?? throw new SensorError(name, InvalidArgument);
                }

                return value.DeepClone();
            }
        }

        /// <summary>
        /// Applies a SET and returns the resource's new value, or null where no resource of that
        /// name is kept.
        /// </summary>
        public JToken Set(string name, JObject data)
        {
            data = data ?? new JObject();
            lock (_lock)
            {
                switch (name)
                {
                    case "StoreToSetup":
                        Setups[SetupEntry(name, data)] = SetupValues();
                        _values["ActiveSetup"]["saved"] = true;
                        return null;
                    case "ActiveSetup":
                        var active = SetupEntry(name, data);
                        foreach (var resource in (JObject)Setups[active])
                        {
                            _values[resource.Key] = resource.Value.DeepClone();
                        }

                        _values[name] = new JObject(new JProperty("active", int.Parse(active)), new JProperty("saved", true));
                        return _values[name].DeepClone();
                    case "SettingsReset":
                        var storage = SetupEntry(name, data);
                        Setups[storage] = _file["resources"]["ParameterSetup"][storage].DeepClone();
                        return null;
                    case "AllSettingsReset":
                        _values = (JObject)_file["resources"].DeepClone();
                        return null;
                    case "StartSettingWrite":
                        _settings = new StringBuilder();
                        _settingsBlocks = 0;
                        return null;
                    case "WriteSettingsBlock":
                        WriteSettingsBlock(name, data);
                        return null;
                }

                var value = _values[name]?.DeepClone() ?? throw new SensorError(name, InvalidArgument);
                var target = (IsKeyed(name) ? value[FirstValue(data)] : value) as JObject;
                if (target == null || !Merge(target, data, _file["aliases"][name] as JObject))
                {
                    throw new SensorError(name, InvalidArgument);
                }

                _values[name] = value;
                if (SetupResources.Contains(name))
                {
                    _values["ActiveSetup"]["saved"] = false;
                }

                return value.DeepClone();
            }
        }

        /// <summary>
        /// Each field goes to the field of the same name, ignoring case, or to its alias; nested
        /// objects merge the same way. False where a field finds no place.
        /// </summary>
        private static bool Merge(JObject target, JObject data, JObject aliases)
        {
            foreach (var field in data.Properties())
            {
                var place = target.Properties().FirstOrDefault(p => string.Equals(p.Name, field.Name, StringComparison.OrdinalIgnoreCase))
                    ?? target.Property((string)aliases?[field.Name] ?? string.Empty);
                if (place == null)
                {
                    return false;
                }

                if (place.Value is JObject inner && field.Value is JObject innerData)
                {
                    if (!Merge(inner, innerData, aliases))
                    {
                        return false;
                    }
                }
                else
                {
                    place.Value = field.Value.DeepClone();
                }
            }

            return true;
        }

        private void WriteSettingsBlock(string name, JObject data)
        {
            if ((int?)data["index"] != _settingsBlocks)
            {
                throw new SensorError(name, InvalidArgument);
            }

            _settings.Append((string)data["data"]);
            _settingsBlocks++;
            if ((bool?)data["lastBlock"] != true)
            {
                return;
            }

            JObject settings;
            try
            {
                settings = JObject.Parse(_settings.ToString());
            }
            catch (JsonException)
            {
                throw new SensorError(name, InvalidArgument);
            }

            foreach (var resource in SetupResources.Where(r => settings[r] != null))
            {
                _values[resource] = settings[resource].DeepClone();
            }
        }

        private JObject SetupValues() =>
            new JObject(SetupResources.Select(r => new JProperty(r, _values[r].DeepClone())));

        private string SetupEntry(string name, JObject data)
        {
            var entry = FirstValue(data);
            if (Setups[entry] == null)
            {
                throw new SensorError(name, InvalidArgument);
            }

            return entry;
        }

        private bool IsKeyed(string name) => _file["keyed"].Values<string>().Contains(name);

        private static string FirstValue(JObject data) => (string)data.PropertyValues().FirstOrDefault() ?? string.Empty;
    }
}
