/*
 * Lets a DTO produce the object that is sent to the API.
 */
namespace PeldaRix.Services
{
    public interface ISavableDto
    {
        object ToApiContract();
    }
}
