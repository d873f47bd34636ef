/*
 * Stores the account and the session as indented JSON in account.json and session.json inside one
 * save folder. The design's serializer settings are used, plus a binder that limits the type names
 * a save may bring in. The Task-returning methods do their work before returning, except the file
 * reads and writes. HasAccount and HasSession check only that the file exists. Save creates the
 * folder first, so only loading depends on files already being there.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UntamedTactics.Overworld.Domain.SaveState;

namespace UntamedTactics.Overworld
{
    public class DataController : IDataController
    {
        // The design's settings; a save names only the game's [Serializable] types and generic collections of them and of plain values.
        private static readonly JsonSerializerSettings SaveSettings = new(GameDataController.JsonSettings) { SerializationBinder = new SaveTypesBinder() };

        private class SaveTypesBinder : DefaultSerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                var type = base.BindToType(assemblyName, typeName);
                // Only type names written into the JSON reach this check; anything that fails it
                // stops the whole load with an exception.
                return IsSaveType(type) ? type : throw new JsonSerializationException($"A save names the type {typeName}, which it does not hold.");
            }

            /// <summary>
            /// A generic type passes only if it comes from System.Collections.Generic and every
            /// type argument passes too. For example List&lt;int&gt; passes, since int is
            /// primitive, but List&lt;decimal&gt; fails, because decimal is not a primitive type.
            /// </summary>
            private static bool IsSaveType(Type type) => type.IsGenericType
                ? type.Namespace == "System.Collections.Generic" && type.GetGenericArguments().All(IsSaveType)
                : type.IsPrimitive || type == typeof(string) || type.Assembly == typeof(Account).Assembly && type.IsDefined(typeof(SerializableAttribute), false);
        }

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
            // Reading a missing file throws, so callers check HasAccount or HasSession first.
            return JsonConvert.DeserializeObject<T>(await File.ReadAllTextAsync(path).ConfigureAwait(false), SaveSettings);
        }

        private async Task<bool> Save(string path, object data)
        {
            Directory.CreateDirectory(saveFolder);
            // Replaces the whole file; the method only returns true, and a failed write surfaces
            // as an exception from the task.
            await File.WriteAllTextAsync(path, JsonConvert.SerializeObject(data, Formatting.Indented, SaveSettings)).ConfigureAwait(false);
            return true;
        }

        private static Task<bool> Clear(string path)
        {
            // File.Delete does not throw for a missing file in an existing folder, so clearing
            // twice still gives true.
            File.Delete(path);
            return Task.FromResult(true);
        }
    }
}
