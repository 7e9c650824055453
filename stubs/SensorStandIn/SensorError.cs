/*
 * Stand-in for the sensor: an error that the sensor answers with ERR [resource, code, detail].
 */
namespace SensorStandIn
{
    using System;
    using Newtonsoft.Json.Linq;

    internal class SensorError : Exception
    {
        public SensorError(string resource, string code, JObject detail = null)
            : base(resource + ": " + code)
        {
            MessageData = detail == null ? new JArray(resource, code) : new JArray(resource, code, detail);
        }

        public JArray MessageData { get; }
    }
}
