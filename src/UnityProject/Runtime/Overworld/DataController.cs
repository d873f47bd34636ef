using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UntamedTactics.Overworld.Domain.SaveState;

namespace UntamedTactics.Overworld
{
    public class DataController : IDataController
    {
        private readonly string saveFolder;

        public DataController(string saveFolder)
        {
            this.saveFolder = saveFolder;
        }

        private string AccountPath => Path.Combine(saveFolder, "account.json");
        private string SessionPath => Path.Combine(saveFolder, "session.json");

        public Task<bool> HasAccount() => Task.FromResult(File.Exists(AccountPath));
        public Task<bool> HasSession() => Task.FromResult(File.Exists(SessionPath));
        public Task<Account> LoadAccount() => Load<Account>(AccountPath);
        public Task<Session> LoadSession() => Load<Session>(SessionPath);
        public Task<bool> SaveAccount(Account account) => Save(AccountPath, account);
        public Task<bool> SaveSession(Session session) => Save(SessionPath, session);
        public Task<bool> ClearAccount() => Clear(AccountPath);
        public Task<bool> ClearSession() => Clear(SessionPath);

        private static async Task<T> Load<T>(string path)
        {
            return JsonConvert.DeserializeObject<T>(await File.ReadAllTextAsync(path), GameDataController.JsonSettings);
        }

        private async Task<bool> Save(string path, object data)
        {
            Directory.CreateDirectory(saveFolder);
            await File.WriteAllTextAsync(path, JsonConvert.SerializeObject(data, Formatting.Indented, GameDataController.JsonSettings));
            return true;
        }

        private static Task<bool> Clear(string path)
        {
            File.Delete(path);
            return Task.FromResult(true);
        }
    }
}
