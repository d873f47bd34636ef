/*
 * Asynchronous contract for storing one account and one session: each one can be checked for
 * existence, loaded, saved and cleared, and the operations that report an outcome return a bool.
 */
using System.Threading.Tasks;
using UntamedTactics.Overworld.Domain.SaveState;

namespace UntamedTactics.Overworld
{
    public interface IDataController
    {
        Task<bool> HasAccount();
        Task<bool> HasSession();
        Task<Account> LoadAccount();
        Task<Session> LoadSession();
        Task<bool> SaveAccount(Account account);
        Task<bool> SaveSession(Session session);
        Task<bool> ClearAccount();
        Task<bool> ClearSession();
    }
}
