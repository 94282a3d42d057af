/*
 * Names the two account kinds the services handle: Driver or Traveller.
 */
namespace PeldaRix.Services
{
    public enum AccountType
    {
        Driver,
        Traveller
    }
}
