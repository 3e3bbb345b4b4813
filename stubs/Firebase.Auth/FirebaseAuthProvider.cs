// Stand-in for the FirebaseAuthentication.net package (not served here): the sign-in service. As
// the service does, it keeps the accounts created through it (in the local cloud folder, env
// BLM21_CLOUD, default the cloud folder in the app's data folder, env BLM21_DATA), refuses an
// account whose e-mail is taken and a sign-in whose e-mail and password match no account.
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace Firebase.Auth
{
    public class FirebaseConfig
    {
        public FirebaseConfig(string apiKey)
        {
            ApiKey = apiKey;
        }

        public string ApiKey { get; }
    }

    /// <summary>
    /// The signed-in user's session.
    /// </summary>
    public class FirebaseAuthLink
    {
        internal FirebaseAuthLink()
        {
        }
    }

    /// <summary>
    /// The service's refusal of a request; the message gives the service's reason.
    /// </summary>
    public class FirebaseAuthException : Exception
    {
        internal FirebaseAuthException(string reason) : base(reason)
        {
        }
    }

    public class FirebaseAuthProvider
    {
        private readonly FirebaseConfig config;

        public FirebaseAuthProvider(FirebaseConfig config)
        {
            this.config = config;
        }

        /// <summary>
        /// The file of the accounts, one a line: the e-mail, a tab, then the password's hash (the
        /// service keeps no password itself).
        /// </summary>
        private static string AccountsFile
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("BLM21_CLOUD");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(StandIns.DataFolder.Path, "cloud");
                return Path.Combine(Path.GetFullPath(path), "auth", "accounts.txt");
            }
        }

        /// <summary>
        /// The accounts kept, each as its e-mail and its password's hash.
        /// </summary>
        private static string[][] Accounts()
        {
            var file = AccountsFile;
            return File.Exists(file) ? File.ReadAllLines(file).Select(x => x.Split('\t')).Where(x => x.Length == 2).ToArray() : new string[0][];
        }

        private static string Hash(string password)
        {
            using (var sha = SHA256.Create())
            {
                return Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(password ?? "")));
            }
        }

        /// <summary>
        /// Keeps a new account; an e-mail that an account already has (in any case) is refused.
        /// </summary>
        public Task<FirebaseAuthLink> CreateUserWithEmailAndPasswordAsync(string email, string password)
        {
            if (Accounts().Any(x => string.Equals(x[0], email, StringComparison.OrdinalIgnoreCase)))
                return Task.FromException<FirebaseAuthLink>(new FirebaseAuthException("EMAIL_EXISTS"));
            var file = AccountsFile;
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.AppendAllText(file, email + "\t" + Hash(password) + "\n");
            return Task.FromResult(new FirebaseAuthLink());
        }

        /// <summary>
        /// Signs in to the account with the e-mail (in any case) and the password; any other pair
        /// is refused.
        /// </summary>
        public Task<FirebaseAuthLink> SignInWithEmailAndPasswordAsync(string email, string password)
        {
            var account = Accounts().FirstOrDefault(x => string.Equals(x[0], email, StringComparison.OrdinalIgnoreCase));
            if (account == null)
                return Task.FromException<FirebaseAuthLink>(new FirebaseAuthException("EMAIL_NOT_FOUND"));
            if (account[1] != Hash(password))
                return Task.FromException<FirebaseAuthLink>(new FirebaseAuthException("INVALID_PASSWORD"));
            return Task.FromResult(new FirebaseAuthLink());
        }
    }
}
