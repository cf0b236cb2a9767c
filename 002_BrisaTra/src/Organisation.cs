using System.Json;

namespace BrisaTra
{
    /// <summary>
    /// The organisation (test station) the API key belongs to, from the "data" object of
    /// GET /api/v1/organisation.
    /// </summary>
    public class Organisation
    {
        public string name;

        public Organisation(JsonValue jsonOrganisation)
        {
            name = JsonHelper.ValueOrDefault(jsonOrganisation, "name", "", true);
        }
    }
}
