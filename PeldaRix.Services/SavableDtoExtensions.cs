using System.Collections.Generic;
using System.Linq;

namespace PeldaRix.Services
{
    public static class SavableDtoExtensions
    {
        /// <summary>
        /// The API contracts of every item, as one list body.
        /// </summary>
        public static object ToApiContractList(this IEnumerable<ISavableDto> dtos) =>
            dtos?.Select(d => d.ToApiContract()).ToList();
    }
}
