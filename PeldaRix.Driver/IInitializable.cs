/*
 * Contract for types offering an asynchronous Initialize step that returns a Task.
 */
using System.Threading.Tasks;

namespace PeldaRix.Driver
{
    public interface IInitializable
    {
        Task Initialize();
    }
}
