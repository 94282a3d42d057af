/*
 * Contract for city-selection visibility, the selected CityCodeDto, and an ADSInsee string.
 */
using PeldaRix.Services;


namespace PeldaRix.Driver
{
    public interface IADSCitySelection
    {
        bool CitySelectionIsVisible { get; set; }
        CityCodeDto SelectedADSCity { get; set; }
        string ADSInsee { get; set; }
    }
}
