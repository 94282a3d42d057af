/*
 * Bundles a driver's credentials, paperwork, vehicle and weekly start schedule so that
 * ToApiContract can build one DriverDataUpdateContract from each part's own contract.
 */
using System.Collections.Generic;

namespace PeldaRix.Services
{
    public class DriverDataUpdateDto : ISavableDto
    {
        public UserCredentialsDto Basics { get; set; }

        public DriverPaperworkDto Paperwork { get; set; }

        public VehicleDto Vehicle { get; set; }

        public List<DriverStartScheduleDto> StartSchedule { get; set; }

        public List<DriverDocumentDto> Documents { get; set; }

        /// <summary>
        /// Basics, Paperwork and Vehicle are called directly, so each must be set before this runs.
        /// </summary>
        public object ToApiContract() =>
            new DriverDataUpdateContract
            {
                Basics = Basics.ToApiContract(),
                Paperwork = Paperwork.ToApiContract(),
                Vehicle = Vehicle.ToApiContract(),
                StartSchedule = StartSchedule.ToApiContractList()
            };
    }
}
