/*
 * Autocomplete suggestion whose Description getter shortens long text for display while the full
 * text stays stored.
 */
namespace PeldaRix.Services
{
    public class GooglePlaceAutocompleteDto
    {        
        public string ShortName { get; set; }

        private string description;
        public string Description {
            get
            {
                // Null or text of at most 50 characters comes back unchanged. A 60-character text
                // comes back as its first 50 characters plus " ...", 54 characters in all.
                if(description == null || description.Length <= 50)
                {
                    return description;
                }
                else
                {
                    return description.Substring(0, 50) + " ...";
                }
            }
            set
            {
                description = value;
            }
        }

        public string PlaceId { get; set; }
    }
}
