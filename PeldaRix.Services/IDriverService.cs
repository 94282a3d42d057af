/*
 * Contract for driver operations. It covers city lookup, paperwork, registering basics, vehicle
 * and start schedule, and syncing and updating account data. It also covers driver status, hail
 * checks, a timed occupied period that defaults to 15 minutes, parameters, balance, document
 * uploads and cashout.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PeldaRix.Services
{
    public interface IDriverService
    {
        Task<List<CityCodeDto>> SearchCity(string search);

        Task<CityCodeDto> GetCity(string code);

        Task<bool> Paperwork(DriverPaperworkDto dto);

        Task RegisterBasics(UserRegisterBasicsDto dto);

        Task<bool> RegisterVehicle(VehicleDto dto);

        Task<bool> RegisterStartScheduler(List<DriverStartScheduleDto> dto);
        Task GetAccountData();
        Task<bool> AccountDataUpdate(DriverDataUpdateDto dto);
        Task SetDriverStatus(bool statusChanged = false);
        Task CheckNewHail();
        void StartOccupiedPeriod(int minutes = 15);
        void StopOccupiedPeriod();
        Task GetParams();
        Task<double> GetBalance();
        Task<bool> UploadDocument(DriverDocumentDto dto);
        Task<bool> UploadComNPayDocuments(ComNPayDocsUploadDto dto);
        Task<bool> MakeCashout();

    }
}
