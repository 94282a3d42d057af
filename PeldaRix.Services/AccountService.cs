/*
 * Registers a phone number with the backend and then confirms it with a received code, keeping the
 * results in the local Realm database. Create must run first. It clears the stored device,
 * credential and registration rows, posts the phone details, and stores the returned registration
 * data together with new credentials. ValidatePhone then reads that stored registration token,
 * sends the code, and saves the returned auth token onto the stored credentials row.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace PeldaRix.Services
{
    class AccountService : BaseService, IAccountService
    {
        public async Task<bool> Create(string phoneNumber, string diallingCode)
        {
            // reset any data first
            TkCtx.Db.Write(() => {
                TkCtx.Db.RemoveAll("DeviceInfosDto");
                TkCtx.Db.RemoveAll("UserCredentialsDto");
                TkCtx.Db.RemoveAll("RegistrationDataDto");
            });

            var device = TkCtx.CommonService.GetOrCreateDevice();
            var credentials = new UserCredentialsDto
            {
                AccountType = device.SystemType,
                Phone = phoneNumber
            };

            // ApiService yields null on a network failure, an HTTP error or an empty body, so the
            // null check below covers all of these. Nothing is saved in that case, which leaves
            // the three tables empty after the reset above.
            var initialData = await ApiService<RegistrationDataDto>("account/register/phone", ApiMethod.POST,
                new RegisterPhoneDto
                {
                    SystemType = device.SystemType,
                    Platform = device.PlatformName,
                    PhoneNumber = phoneNumber,
                    DeviceUniqueId = device.UniqueId,
                    DiallingCode = diallingCode
                });

            if (initialData == null)
            {
                return false;
            }

            TkCtx.Db.Write(() => {
                // Credentials are persisted only after the server accepts the registration, and at
                // this point they hold the account type and phone but no auth token yet.
                TkCtx.Db.Add(credentials, false);
                TkCtx.Db.Add(initialData, false);
            });

            return true;
        }

        public async Task<bool> ValidatePhone(string code)
        {
            var initialData = TkCtx.Db.All<RegistrationDataDto>().FirstOrDefault();
            if (initialData == null)
            {
                throw new Exception("An error occured => no validaion data exists");
            }

            string systemType = TkCtx.PlatformCommonService.GetSystemType();
            // For example, token T, system type S and code 1234 give the path
            // account/register/T/S/validate/1234. An empty or null reply counts as a rejected
            // code.
            string authToken = await ApiService<string>("account/register/" + initialData.UserInitialToken + "/" +
                                                        systemType + "/validate/" + code, ApiMethod.GET);
            if (string.IsNullOrEmpty(authToken))
            {
                return false;
            }

            // If no credentials row exists this is null and the assignment throws.
            // BaseService.AuthToken rereads this row only while its static cache is empty.
            UserCredentialsDto localCredentials = TkCtx.Db.All<UserCredentialsDto>().FirstOrDefault();
            TkCtx.Db.Write(() => {
                localCredentials.AuthToken = authToken;
            });

            return true;
        }
    }
}
