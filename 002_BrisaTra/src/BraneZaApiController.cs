using System;
using System.Collections.Generic;
using System.Json;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace BrisaTra
{   
    /// <summary>
    /// API controller for performing BraneZa API requests. Manages the connection
    /// to the BraneZa server.
    /// </summary>
    public class BraneZaApiController
    {
        /// <summary>
        /// Lazy defaults to thread-safe creation, so only one controller and one HttpClient exist
        /// per process.
        /// </summary>
        private static readonly Lazy<BraneZaApiController> instance = 
            new Lazy<BraneZaApiController>(() => new BraneZaApiController());
        HttpClient httpClient;
        static String serverAddress = "https://www.braneza.com/";

        /// <summary>
        /// Gets singleton instance of the BraneZaApiController class.
        /// </summary>
        public static BraneZaApiController Instance {
            get
            {
                return BraneZaApiController.instance.Value;
            }
        }
        /// <summary>
        /// Constructor returns singleton instance of the BraneZaApiController class.
        /// </summary>
        private BraneZaApiController()
        {
            this.Initialize();
        }
        /// <summary>
        /// Gets or sets the server address for connecting to BraneZa. 
        /// Set before making any queries.
        /// </summary>
        public static string ServerAddress { 
            get
            {
                return BraneZaApiController.serverAddress;
            }
            set
            {
                if (!String.IsNullOrEmpty(value))
                {
                    BraneZaApiController.serverAddress = value;
                    // HttpClient does not allow BaseAddress to change once a request has been
                    // sent. The client is therefore disposed and rebuilt rather than edited.
                    // Reading Instance here may first build the singleton with the previous
                    // address. The rebuilt client has no Authorization header, so credentials must
                    // be supplied again.
                    if (BraneZaApiController.Instance.httpClient != null)
                    {
                        BraneZaApiController.Instance.httpClient.Dispose();
                        BraneZaApiController.Instance.httpClient = null;
                    }
                    BraneZaApiController.Instance.Initialize();
                }
            }
        }
        /// <summary>
        /// Initializes HttpClient
        /// </summary>
        private void Initialize()
        {
            // This only builds a client when none exists, which is why the ServerAddress setter
            // nulls the field before calling it.
            if (this.httpClient == null)
            {
                // This produces the form "name version (OS version; platform; .NET runtime
                // version)" from the executing assembly and the environment.
                String userAgent = String.Format("{0} {1} ({2}; {3}; .NET {4})",
                    System.Reflection.Assembly.GetExecutingAssembly().GetName().Name,
                    System.Reflection.Assembly.GetExecutingAssembly().GetName().Version,
                    Environment.OSVersion.VersionString,
                    Environment.OSVersion.Platform,
                    Environment.Version
                    );
                this.httpClient = new HttpClient()
                {
                    BaseAddress = new Uri(BraneZaApiController.ServerAddress)
                };
                // Every request on this client asks for JSON, and the response parsing throughout
                // assumes it gets JSON back.
                this.httpClient.DefaultRequestHeaders.Accept.Clear();
                this.httpClient.DefaultRequestHeaders.Accept
                    .Add(new MediaTypeWithQualityHeaderValue("application/json"));
                this.httpClient.DefaultRequestHeaders.Add("User-Agent", userAgent);
            }
        }
        /// <summary>
        /// Gets a token from the BraneZa REST API. 
        /// 
        /// Tokens are short term, however a lot of the BraneZa calls require
        /// an API Key instead, which is persistent until deleted.
        /// </summary>
        /// <param name="username">BraneZa username to get the token for.</param>
        /// <param name="password">Corresponding BraneZa password.</param>
        /// <returns>Token string.</returns>
        public async Task<string> GetTokenAsync(String username, String password)
        {
            string token = String.Empty;
            // Both parts are URL-encoded before joining, so a colon inside a username cannot be
            // mistaken for the separator ("a:b" becomes "a%3ab"). Non-ASCII characters become
            // percent escapes, so Encoding.ASCII loses nothing. Spaces become '+'.
            this.httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(
                "Basic",
                Convert.ToBase64String(
                    Encoding.ASCII.GetBytes(
                        String.Join(":", 
                        System.Web.HttpUtility.UrlEncode(username),
                        System.Web.HttpUtility.UrlEncode(password)
                        )
                    )
                )
            );
            // The path starts with '/', so it replaces any path portion of ServerAddress and keeps
            // only its scheme and host.
            HttpResponseMessage response = await httpClient.GetAsync("/api/v1/user/token");
            if (response.IsSuccessStatusCode)
            {
                // A success response without a "token" field yields an empty string rather than an
                // exception.
                JsonValue jsonData = JsonValue.Parse(await response.Content.ReadAsStringAsync());
                if (jsonData.ContainsKey("token") && jsonData["token"] != null)
                {
                    token = (string)jsonData["token"];
                }
            }
            else
            {
                // An error body without "message" does not throw, and the method returns an empty
                // token.
                JsonValue jsonData = JsonValue.Parse(await response.Content.ReadAsStringAsync());
                if (jsonData.ContainsKey("message") && jsonData["message"] != null)
                {
                    throw new Exception((string)jsonData["message"]);
                }
            }
            return token;
        }
        /// <summary>
        /// Gets an API Key from the BraneZa REST API. 
        /// 
        /// API Keys are longer term and are in effect for any calls that require the 
        /// "Authorization" header. The key is used instead of a login token.
        /// </summary>
        /// <param name="username">BraneZa username to get the API Key for.</param>
        /// <param name="password">Corresponding BraneZa password.</param>
        /// <returns>API Key string</returns>
        public async Task<string> GetApiKeyAsync(String username, String password)
        {
            string apikey = String.Empty;
            this.httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(
                "Basic",
                Convert.ToBase64String(
                    Encoding.ASCII.GetBytes(
                        String.Join(":", 
                            System.Web.HttpUtility.UrlEncode(username),
                            System.Web.HttpUtility.UrlEncode(password)
                            )
                        )
                    )
            );
            HttpResponseMessage response = await httpClient.GetAsync("/api/v1/apikey");
            if (response.IsSuccessStatusCode)
            {
                JsonValue jsonData = JsonValue.Parse(await response.Content.ReadAsStringAsync());
                if (jsonData.ContainsKey("data") && jsonData["data"] != null)
                {
                    apikey = (string)jsonData["data"];
                }
            }
            else if (response.StatusCode != System.Net.HttpStatusCode.NotFound)
            {
                JsonValue jsonData = JsonValue.Parse(await response.Content.ReadAsStringAsync());
                if (jsonData.ContainsKey("message") && jsonData["message"] != null)
                {
                    throw new Exception((string)jsonData["message"]);
                }
            }
            return apikey;
        }
        /// <summary>
        /// Creates an API Key from the BraneZa REST API. 
        /// 
        /// 'Authorization' header is of type Basic and contains the base64 encoded credentials.
        /// </summary>
        /// <param name="username">BraneZa username to get the API Key for.</param>
        /// <param name="password">Corresponding BraneZa password.</param>
        /// <returns>API Key string</returns>
        public async Task<string> CreateApiKeyAsync(string username, string password)
        {
            string apikey = String.Empty;
            // Nothing has been assigned to apikey yet, so the PUT carries an empty body and the
            // service generates the key.
            this.httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(
                "Basic",
                Convert.ToBase64String(
                    Encoding.ASCII.GetBytes(
                        String.Join(":", 
                            System.Web.HttpUtility.UrlEncode(username),
                            System.Web.HttpUtility.UrlEncode(password)
                            )
                        )
                    )
            );
            StringContent content = new StringContent(apikey, Encoding.UTF8, "application/json");
            HttpResponseMessage response = await httpClient.PutAsync("/api/v1/apikey", content);
            if (response.IsSuccessStatusCode)
            {
                JsonValue jsonData = JsonValue.Parse(await response.Content.ReadAsStringAsync());
                if (jsonData.ContainsKey("data") && jsonData["data"] != null)
                {
                    apikey = (string)jsonData["data"];
                }
            }
            else
            {
                JsonValue jsonData = JsonValue.Parse(await response.Content.ReadAsStringAsync());
                if (jsonData.ContainsKey("message") && jsonData["message"] != null)
                {
                    throw new Exception((string)jsonData["message"]);
                }
            }
            return apikey;
        }
        /// <summary>
        /// Updates an API Key on the BraneZa REST API. 
        /// 
        /// 'Authorization' header is of type Basic and contains the base64 encoded credentials.
        /// </summary>
        /// <param name="username">BraneZa username to get the API Key for.</param>
        /// <param name="password">Corresponding BraneZa password.</param>
        /// <param name="apikey">Replacement API Key.</param>
        /// <returns>API Key string</returns>
        public async Task<string> UpdateApiKeyAsync(string username, string password, string apikey)
        {
            // The token only confirms that the credentials are accepted. If it comes back empty,
            // no request is made and the apikey argument is returned unchanged.
            string token = await this.GetTokenAsync(username, password);
            if (!String.IsNullOrEmpty(token))
            {
                // GetTokenAsync has already set this same header. It is set again so the POST does
                // not depend on that side effect.
                this.httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(
                    "Basic",
                    Convert.ToBase64String(
                        Encoding.ASCII.GetBytes(
                            String.Join(":", 
                                System.Web.HttpUtility.UrlEncode(username),
                                System.Web.HttpUtility.UrlEncode(password)
                                )
                            )
                        )
                );
                // The replacement key is sent as the raw body, not wrapped in a JSON object.
                StringContent content = new StringContent(apikey, Encoding.UTF8, "application/json");
                HttpResponseMessage response = await httpClient.PostAsync("/api/v1/apikey", content);
                if (response.IsSuccessStatusCode)
                {
                    JsonValue jsonData = JsonValue.Parse(await response.Content.ReadAsStringAsync());
                    if (jsonData.ContainsKey("data") && jsonData["data"] != null)
                    {
                        apikey = (string)jsonData["data"];
                    }
                }
                else
                {
                    JsonValue jsonData = JsonValue.Parse(await response.Content.ReadAsStringAsync());
                    if (jsonData.ContainsKey("message") && jsonData["message"] != null)
                    {
                        throw new Exception((string)jsonData["message"]);
                    }
                }
            }
            return apikey;
        }
        /// <summary>
        /// Asynchronously deletes an API Key from the BraneZa REST API. 
        /// </summary>
        /// <param name="username">BraneZa username to delete the API Key for.</param>
        /// <param name="password">Corresponding BraneZa password.</param>
        /// <returns>Result of DeleteApiKey.</returns>
        public async Task<bool> DeleteApiKeyAsync(String username, String password)
        {
            return await Task<bool>.Factory.StartNew(()=>
            {
                return DeleteApiKey(username, password);
            });
        }
        /// <summary>
        /// Deletes an API Key from the BraneZa REST API. 
        /// </summary>
        /// <param name="username">BraneZa username to delete the API Key for.</param>
        /// <param name="password">Corresponding BraneZa password.</param>
        /// <returns>Always false.</returns>
        public bool DeleteApiKey(String username, String password)
        {
            return false;
        }
        /// <summary>
        /// PostCustomersAsync sends HTTP POST request to BraneZa server setting
        /// customer data. 
        /// 
        /// This is typically used when setting up the BraneZa server or when
        /// adding new customers.
        /// 
        /// The data sent is a JSON encoded array of customer objects.
        /// </summary>
        /// <param name="customers">
        /// List of Customer class objects containing customer data to send to BraneZa</param>
        /// <param name="apiKey">BraneZa API key</param>
        /// <returns></returns>
        public async Task<string> PostCustomersAsync(List<Customer> customers, string apiKey = null)
        {
            List<JsonObject> jsons = new List<JsonObject>();
            // A null list throws before any request is sent. An empty list posts "[]".
            foreach (Customer customer in customers)
            {
                jsons.Add(customer.ToJson());
            }
            string stringData = new JsonArray(jsons).ToString();
            return await PostStringAsync(
                "/api/v1/customers",
                stringData,
                apiKey,
                "info"
                );
        }
        /// <summary>
        /// PostEveCustomersAsync sends HTTP POST request to BraneZa server setting
        /// Eve customer data. This is typically to setup Eve connections or adding new
        /// Eve customers.
        /// 
        /// The data sent is a JSON encoded array of customer objects.
        /// </summary>
        /// <param name="customers">
        /// List of EveCustomer class objects containing customer data to send to BraneZa</param>
        /// <param name="apiKey">BraneZa API key</param>
        /// <returns></returns>
        public async Task<string> PostEveCustomersAsync(List<EveCustomer> customers, string apiKey = null)
        {
            List<JsonObject> jsons = new List<JsonObject>();
            foreach (EveCustomer customer in customers)
            {
                // Each entry is converted through the Customer constructor, so both methods send
                // records in the same shape to the same endpoint.
                jsons.Add(new Customer(customer).ToJson());
            }
            string stringData = new JsonArray(jsons).ToString();
            return await PostStringAsync(
                "/api/v1/customers",
                stringData,
                apiKey,
                "info"
                );
        }
        /// <summary>
        /// Sends GET request to BraneZa server to obtain the Cylinder Inspection data.
        /// 
        /// Requires an API Key to be set up for your account on BraneZa.
        /// </summary>
        /// <param name="apiKey">Permanent API Key available via the BraneZa Server GUI.</param>
        /// <param name="timestampUtc">"2015-01-20 10:00:00 UTC"</param>
        /// <returns>List of CylinderInspection objects with full inspection data.</returns>
        public async Task<List<CylinderInspection>> GetCylinderInspectionsAsync(string timestampUtc, string apiKey = null)
        {
            List<CylinderInspection> inspections = new List<CylinderInspection>();
            // UrlEncode turns spaces into '+' and ':' into "%3a", so a timestamp like the
            // documented example travels as one query value.
            string requestUri = String.Format("/api/v1/cylinderinspections/latest?datetime={0}", System.Web.HttpUtility.UrlEncode(timestampUtc));
            string jsonResponse = await this.GetStringAsync(requestUri, apiKey);
            if (!String.IsNullOrEmpty(jsonResponse))
            {
                JsonValue json = JsonValue.Parse(jsonResponse);
                // Every element of the returned array must be an object, because the cast throws
                // for anything else. An empty response yields an empty list, never null.
                foreach (JsonObject jsonObject in json)
                {
                    inspections.Add(new CylinderInspection(jsonObject));
                }
            }
            return inspections;
        }
        /// <summary>
        /// Retrieves the customer details for an organisation on BraneZa.
        /// </summary>
        /// <param name="apiKey">Permanent API Key available via the BraneZa Server GUI.</param>
        /// <returns></returns>
        public async Task<Organisation> GetOrganisationAsync(string apiKey = null)
        {
            Organisation org = null;
            string requestUri = String.Format("/api/v1/organisation");
            string jsonResponse = await this.GetStringAsync(requestUri, apiKey);
            if (!String.IsNullOrEmpty(jsonResponse))
            {
                JsonValue json = JsonValue.Parse(jsonResponse);
                // The result stays null when the service returns no "data" field, so callers must
                // check for it.
                org = new Organisation(json);
            }
            return org;
        }

        /// <summary>
        /// Returns json app settings for current BraneZa deployment.
        /// </summary>
        /// <returns>JsonValue</returns>
        public async Task<JsonValue> GetOptionsAsync()
        {
            JsonValue options = null;
            string requestUri = String.Format("/api/v1/options");
            // No key is passed, so this call uses whatever Authorization header an earlier call
            // left on the client, if any.
            string jsonResponse = await this.GetStringAsync(requestUri);
            if (!String.IsNullOrEmpty(jsonResponse))
            {
                options = JsonValue.Parse(jsonResponse);
            }
            return options;
        }

        /// <summary>
        /// Asynchronously sends a GET request to a BraneZa REST API endpoint and expects
        /// a string result. If apiKey is set it is sent in the 'Authorization' header and
        /// a user token should not be set in the requestUri. 
        /// 
        /// apiKey is set via the BraneZa Server GUI.
        /// </summary>
        /// <param name="requestUri">BraneZa REST API endpoint Uri string with typically contains the 
        /// version and which endpoint you're accessing E.g. /api/v1/inspections?{1}...
        /// </param>
        /// <param name="apiKey">Permanent API Key for your account.</param>
        /// <param name="resultKey">Key of the response field to return.</param>
        /// <returns>JSON formatted string data expected to be an array of data records.</returns>
        /// <exception cref="Exception">Throws exceptions if the API data is inconsistent or
        /// there were errors encountered parsing the received data.</exception>
        public async Task<string> GetStringAsync(
            String requestUri,
            String apiKey = null,
            String resultKey = "data")
        {
            if (!String.IsNullOrEmpty(apiKey))
            {
                // The key alone is base64 encoded, with no "user:password" colon form. For
                // example, a key "abc" is sent as "Basic YWJj". The header stays on the shared
                // client, so later calls made without an apiKey reuse whatever Authorization value
                // was set last.
                this.httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(
                    "Basic",
                    Convert.ToBase64String(
                        Encoding.ASCII.GetBytes(
                            apiKey
                        )
                    )
                );
            }
            HttpResponseMessage response = await this.httpClient.GetAsync(requestUri);
            if (response.IsSuccessStatusCode)
            {
                String jsonResponse = await response.Content.ReadAsStringAsync();
                if (!String.IsNullOrEmpty(jsonResponse))
                {
                    JsonValue json = JsonValue.Parse(jsonResponse);
                    if (json.ContainsKey(resultKey) && json[resultKey] != null)
                    {
                        // ToString returns the JSON text of the field, so a string field comes
                        // back with its quotes and an array comes back as "[...]" for callers to
                        // parse again. A success response with an empty body or without resultKey
                        // returns an empty string rather than throwing.
                        return json[resultKey].ToString();
                    }
                }
            }
            else 
            {
                // Any non-success status throws. The message is the service's "message" field when
                // present, otherwise the raw body. A body that is not JSON makes JsonValue.Parse
                // throw instead.
                String jsonResponse = await response.Content.ReadAsStringAsync();
                if (!String.IsNullOrEmpty(jsonResponse))
                {
                    JsonValue json = JsonValue.Parse(jsonResponse);
                    if (json.ContainsKey("message") && json["message"] != null)
                    {
                        throw new Exception((string)json["message"]);
                    }
                    else
                    {
                        throw new Exception(jsonResponse);
                    }
                }
                else
                {
                    throw new Exception(
                        $"No data received from {requestUri}"
                        );
                }
            }
            return string.Empty;
        }
        /// <summary>
        /// Asynchronously sends a POST request to a BraneZa REST API endpoint and expects
        /// a string result. If apiKey is set it is sent in the 'Authorization' header and
        /// a user token should not be set in the requestUri. 
        /// 
        /// apiKey is set via the BraneZa Server GUI.
        /// </summary>
        /// <param name="requestUri"></param>
        /// <param name="jsonPayload"></param>
        /// <param name="apiKey">Permanent API Key for your account.</param>
        /// <param name="resultKey">Key of the response field to return.</param>
        /// <returns></returns>
        public async Task<string> PostStringAsync(
            String requestUri,
            String jsonPayload,
            String apiKey = null,
            String resultKey = "data")
        {
            if (!String.IsNullOrEmpty(apiKey))
            {
                this.httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(
                    "Basic",
                    Convert.ToBase64String(
                        Encoding.ASCII.GetBytes(
                            apiKey
                        )
                    )
                );
            }
            // The payload must already be JSON text, because it is sent unchanged with an
            // application/json content type.
            StringContent payload = new StringContent(jsonPayload, Encoding.UTF8, "application/json");
            HttpResponseMessage response = await this.httpClient.PostAsync(requestUri, payload);
            if (response.IsSuccessStatusCode)
            {
                String jsonResponse = await response.Content.ReadAsStringAsync();
                if (!String.IsNullOrEmpty(jsonResponse))
                {
                    JsonValue json = JsonValue.Parse(jsonResponse);
                    if (json.ContainsKey(resultKey) && json[resultKey] != null)
                    {
                        return json[resultKey].ToString();
                    }
                }
            }
            else 
            {
                string jsonResponse = await response.Content.ReadAsStringAsync();
                if (!String.IsNullOrEmpty(jsonResponse))
                {
                    JsonValue json = JsonValue.Parse(jsonResponse);
                    if (json.ContainsKey("message") && json["message"] != null)
                    {
                        throw new Exception((string)json["message"]);
                    }
                    else
                    {
                        throw new Exception(jsonResponse);
                    }
                }
                else
                {
                    throw new Exception(
                        $"No data received from {requestUri}"
                        );
                }
            }
            return string.Empty;
        }
        /// <summary>
        /// Gets cylinder inspection PDFs from BraneZa.
        /// </summary>
        /// <param name="targetFolder"></param>
        /// <param name="apiKey"></param>
        public async Task<string> GetCylinderInspectionCertificationPdfAsync(
            String inspectionId,
            String inspectionNumber, 
            String targetFolder, 
            string apiKey = null)
        {
            String result = String.Empty;
            if (!String.IsNullOrEmpty(targetFolder))
            {
                String fullPath = System.IO.Path.Combine(targetFolder, inspectionNumber + ".pdf");
                // Path.Combine returns the second part alone when it is rooted, and ".." segments
                // can climb out, so the combined path is resolved and checked before anything
                // touches the disk. For example, an inspectionNumber of "..\x" resolves outside
                // targetFolder, and the method returns an empty string without making a request.
                if (!IsInsideFolder(targetFolder, fullPath))
                {
                    return result;
                }
                // The folder is created only after the path check passes, so a rejected inspection
                // number leaves no new directory behind.
                System.IO.Directory.CreateDirectory(targetFolder);
                if (!String.IsNullOrEmpty(apiKey))
                {
                    this.httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(
                        "Basic",
                        Convert.ToBase64String(
                            Encoding.ASCII.GetBytes(
                                apiKey
                            )
                        )
                    );
                }
                String requestUri = "/pdf/certification/" + inspectionId;
                // Unlike GetStringAsync, a failed status does not throw here. The method returns
                // an empty string and writes no file.
                HttpResponseMessage response = await this.httpClient.GetAsync(requestUri);
                if (response.IsSuccessStatusCode)
                {
                    HttpContent content = response.Content;
                    // File.Create overwrites an existing PDF with the same inspection number.
                    using (System.IO.FileStream file = System.IO.File.Create(fullPath))
                    {
                        System.IO.Stream contentStream = await content.ReadAsStreamAsync();
                        await contentStream.CopyToAsync(file);
                        await file.FlushAsync();
                        // The returned path is set only after the copy and flush finish, so a
                        // non-empty result means the file was fully written.
                        result = fullPath;
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Checks that a file path resolves to a location within the given folder.
        /// </summary>
        private static bool IsInsideFolder(String folder, String filePath)
        {
            // A trailing separator is appended so that a folder "C:\out" does not match a sibling
            // such as "C:\outside\a.pdf". The comparison ignores case, matching how Windows
            // compares paths.
            String basePath = System.IO.Path.GetFullPath(folder).TrimEnd(
                System.IO.Path.DirectorySeparatorChar,
                System.IO.Path.AltDirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
            String resolvedPath = System.IO.Path.GetFullPath(filePath);
            return resolvedPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }
        /// <summary>
        /// Updates the inspection export status on the BraneZa service.
        /// </summary>
        /// <param name="inspectionId">Inspection to update the export status.</param>
        /// <param name="exported">True if the inspection has been exported.</param>
        /// <param name="apiKey"></param>
        /// <returns>True if update successful.</returns>
        public async Task<bool> UpdateCylinderInspectionExportedStatusAsync(String inspectionId, bool exported, string apiKey = null)
        {
            // Every exception is swallowed, including transport and parse errors, and turned into
            // false. The "info" result is discarded, so true only means that no exception was
            // thrown.
            try
            {
                JsonObject data = new JsonObject();
                data["id"] = inspectionId;
                data["exported"] = exported;
                await this.PostStringAsync("/api/v1/cylinderinspection/action/exported", data.ToString(), apiKey, "info");
                return true;
            }
            catch (Exception)
            {

            }
            return false;
        }
        /// <summary>
        /// Updates the inspection print status on the BraneZa service.
        /// </summary>
        /// <param name="inspectionId">Inspection to update the print status.</param>
        /// <param name="printed">True if the inspection has been printed.</param>
        /// <param name="apiKey"></param>
        /// <returns>True if update successful.</returns>
        public async Task<bool> UpdateCylinderInspectionPrintedStatusAsync(String inspectionId, bool printed, string apiKey = null)
        {
            try
            {
                JsonObject data = new JsonObject();
                data["id"] = inspectionId;
                data["printed"] = printed;
                await this.PostStringAsync("/api/v1/cylinderinspection/action/printed", data.ToString(), apiKey, "info");
                return true;
            }
            catch (Exception)
            {

            }
            return false;
        }

        /// <summary>
        /// Updates the settings for the connector on the BraneZa server.
        /// </summary>
        /// <param name="settings"></param>
        /// <param name="apiKey"></param>
        /// <returns></returns>
        public async Task<bool> UpdateSettings(String settings, string apiKey = null)
        {
            try
            {
                JsonObject data = new JsonObject();
                // The key is the literal dotted name "connector.settings", not a nested object.
                // The settings string is sent as a JSON string value.
                data["connector.settings"] = settings;
                await this.PostStringAsync("/api/v1/organisationconfig", data.ToString(), apiKey, "info");
                return true;
            }
            catch (Exception)
            {

            }
            return false;
        }
    }
}
