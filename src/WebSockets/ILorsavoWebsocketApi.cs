/*
 * The websocket connection that Protocol sends its JSON requests through: one request, one
 * response text.
 */
namespace Lorsavo.OXApi.WebSockets
{
    /// <summary>
    /// Websocket connection to the sensor.
    /// </summary>
    public interface ILorsavoWebsocketApi
    {
        /// <summary>
        /// Opens the connection.
        /// </summary>
        void Open();

        /// <summary>
        /// Closes the connection.
        /// </summary>
        void Close();

        /// <summary>
        /// Sends a request and returns the response received within timeout milliseconds.
        /// </summary>
        string Request(string request, int timeout);
    }
}
