/*
 * Uploads firmware packages and web-interface files to a device at a given IP by posting multipart
 * forms over plain HTTP. Each public entry point builds one HttpClient with fixed default headers
 * and reuses it for every request in its sequence, while each form is built by a Create…Content
 * helper on top of a shared multipart base. A firmware update must run in a fixed order: post the
 * parameter-layout flag, upload the package, check the response text, then post the start request.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.IO;

namespace Lorsavo.OXApi
{
    internal static class FirmwareDownloader
    {
        /// <summary>
        /// Posts the file as the "frontendFile" form field to sos/index.htm; a non-success status
        /// makes SendHttp throw, and the response text is discarded.
        /// </summary>
        public static void DownloadWebInterface(string ip, FileInfo file)
        {
            using (HttpClient httpClient = CreateHttpClient())
            {
                using (var httpContentWebInterface = CreateWebInterfaceContent(ip, file.FullName))
                {
                    SendHttp(ip, "sos/index.htm", httpContentWebInterface, httpClient);
                }
            }
        }

        /// <summary>
        /// The flag is posted before the upload so the device has it when it checks the package;
        /// StartApplication is reached only if the upload check did not throw.
        /// </summary>
        public static void DownloadFirmware(string ip, FileInfo file, bool ignoreParameterLayoutVersion)
        {
            using (HttpClient httpClient = CreateHttpClient())
            {
                var httpContentParamLayout = CreateIgnoreParamLayoutContent(ip, ignoreParameterLayoutVersion);
                SendHttp(ip, "index.htm", httpContentParamLayout, httpClient);

                using (var httpContentFirmware = CreateFirmwareUpdateContent(ip, file.FullName))
                {
                    var firmwareUpdateResponse = SendHttp(ip, "CheckUploadResult.cgi", httpContentFirmware, httpClient);
                    CheckFirmwareUpdateResponse(firmwareUpdateResponse);
                }

                StartApplication(ip, httpClient);
            }
        }

        private static string StartApplication(string ip, HttpClient httpClient)
        {
            return SendHttp(ip, "StartApplication.cgi", null, httpClient);
        }
        /// <summary>
        /// Matching is case-insensitive and checked in order, so a response containing both
        /// "successful" and "error:" counts as success; text matching none of the phrases returns
        /// without throwing.
        /// </summary>
        private static void CheckFirmwareUpdateResponse(string firmwareUpdateResponse)
        {
            if (firmwareUpdateResponse.ToLower().Contains("successful"))
                return;

            else if (firmwareUpdateResponse.ToLower().Contains("incompatible configuration"))
                throw new InvalidOperationException("The storage format of the device configuration and the parameter setups has changed.\r\n" +
                    "You may still install the new firmware but the parameters will be reset to their default values.\r\n" +
                    "To do this, set the parameter <ignoreParameterLayoutVersion> to true.");

            else if (firmwareUpdateResponse.ToLower().Contains("not contain a firmware suitable for this device"))
                throw new InvalidOperationException("The firmware package file does not contain a firmware suitable for this device. Please check if the provided fup-file is valid.");

            else if (firmwareUpdateResponse.ToLower().Contains("error:"))
                throw new InvalidOperationException("An error occured during firmware download: " + firmwareUpdateResponse + ".");
        }

        /// <summary>
        /// UserAgent is set to the product token "Me"; ExpectContinue is false so bodies are sent
        /// without waiting for a 100-continue reply.
        /// </summary>
        private static HttpClient CreateHttpClient()
        {
            return new HttpClient
            {
                DefaultRequestHeaders =
                {
                    UserAgent = { ProductInfoHeaderValue.Parse("Me") },
                    Accept = { MediaTypeWithQualityHeaderValue.Parse("*/*") },
                    AcceptLanguage = { StringWithQualityHeaderValue.Parse("en-US"), StringWithQualityHeaderValue.Parse("en;q=0.5") },
                    AcceptEncoding = { StringWithQualityHeaderValue.Parse("gzip"), StringWithQualityHeaderValue.Parse("deflate") },
                    ExpectContinue = false
                }
            };
        }

        /// <summary>
        /// The bool is sent as "true" or "false" because ToString gives "True"/"False" and ToLower
        /// folds it.
        /// </summary>
        private static HttpContent CreateIgnoreParamLayoutContent(string ip, bool ignoreParamLayoutVersion)
        {
            var ignoreParamLayoutContent = new StringContent(ignoreParamLayoutVersion.ToString().ToLower());
            var formData = CreateFormDataContent(ip);
            formData.Add(ignoreParamLayoutContent);
            // ContentDisposition exists only after Add, which gives the part a form-data
            // disposition, so these settings must follow Add; the quotes are part of the value so
            // the name is sent quoted.
            ignoreParamLayoutContent.Headers.ContentDisposition.Name = "\"SetIgnoreParamLayoutVersion\"";
            // Clears the text/plain type StringContent adds, so the part carries no Content-Type
            // header.
            ignoreParamLayoutContent.Headers.ContentType = null;
            return formData;
        }

        private static HttpContent CreateFirmwareUpdateContent(string ip, string filePath)
        {
            HttpContent httpContentFirmware = new StreamContent(new FileStream(filePath, FileMode.Open));
            var formData = CreateFormDataContent(ip);
            formData.Add(httpContentFirmware);
            httpContentFirmware.Headers.ContentDisposition.Name = @"""FirmwareUpdatePackage""";
            // Only the file name without its directory is sent, cut to 50 characters, so a
            // 60-character name keeps its first 50 and a shorter one is unchanged.
            httpContentFirmware.Headers.ContentDisposition.FileName = @"""" + Path.GetFileName(filePath).Truncate(50) + @"""";      
            httpContentFirmware.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");           
            return formData;
        }

        private static HttpContent CreateWebInterfaceContent(string ip, string filePath)
        {
            HttpContent httpContentWebInterface = new StreamContent(new FileStream(filePath, FileMode.Open));
            var formData = CreateFormDataContent(ip);
            formData.Add(httpContentWebInterface);
            httpContentWebInterface.Headers.ContentDisposition.Name = @"""frontendFile""";
            httpContentWebInterface.Headers.ContentDisposition.FileName = @"""" + Path.GetFileName(filePath).Truncate(50) + @"""";
            httpContentWebInterface.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
            return formData;
        }

        /// <summary>
        /// Every form is built here, so all requests carry the Origin header and an unquoted
        /// boundary.
        /// </summary>
        private static MultipartFormDataContent CreateFormDataContent(string ip)
        {
            var formData = new MultipartFormDataContent();
            formData.Headers.TryAddWithoutValidation("Origin", "http://" + ip + "/");
            // MultipartFormDataContent writes its generated boundary in quotes; this strips them
            // from the Content-Type parameter.
            foreach (var value in formData.Headers.ContentType.Parameters)
            {
                if (value.Name == "boundary")
                    value.Value = value.Value.Replace("\"", string.Empty);
            }
            return formData;
        }

        /// <summary>
        /// Blocks on the async calls; any non-2xx status throws an Exception whose message is the
        /// status code name, otherwise the body is returned as text.
        /// </summary>
        private static string SendHttp(string ip, string destination, HttpContent httpContent, HttpClient client)
        {
            var response = client.PostAsync("http://" + ip + "/" + destination, httpContent).Result;
            if (!response.IsSuccessStatusCode)
            {
                throw new Exception($"{response.StatusCode}");
            }
            return response.Content.ReadAsStringAsync().Result;
        }

        /// <summary>
        /// Returns s unchanged when it is no longer than length, otherwise its first length
        /// characters.
        /// </summary>
        private static string Truncate(this string s, int length)
        {
            return s.Substring(0, Math.Min(s.Length, length));
        }
    }
}
