/*
 * Plain holder of a city code, its name and its district's code.
 */
namespace PeldaRix.Services
{
    public class CityCodeDto
    {
        public string Code { get; set; }

        public string Name { get; set; }

        public string DistrictCode { get; set; }
    }
}
