// Stand-in for the FirebaseAuthentication.net package (not served here): the sign-in service, in
// which creating an account and signing in always succeed.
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

    public class FirebaseAuthProvider
    {
        private readonly FirebaseConfig config;

        public FirebaseAuthProvider(FirebaseConfig config)
        {
            this.config = config;
        }

        public Task<FirebaseAuthLink> CreateUserWithEmailAndPasswordAsync(string email, string password)
        {
            return Task.FromResult(new FirebaseAuthLink());
        }

        public Task<FirebaseAuthLink> SignInWithEmailAndPasswordAsync(string email, string password)
        {
            return Task.FromResult(new FirebaseAuthLink());
        }
    }
}
