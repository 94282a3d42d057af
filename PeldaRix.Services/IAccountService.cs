/*
 * Contract for creating an account from a phone number and then validating the phone with a code.
 */
using System.Threading.Tasks;

namespace PeldaRix.Services
{
    public interface IAccountService
    {
        Task<bool> Create(string phoneNumber, string diallingCode);
        Task<bool> ValidatePhone(string code);
    }
}
