/*
 * Runs one page that switches between signing in and registering an account with email and
 * password. The constructor fills the fields, then SetGestures wires the main button. That
 * button's handler branches on IsLogin: it first calls Verify to flag empty fields, then asks
 * Controller to log in or create the account, and on success pops the page and raises OnLoggedIn.
 * The secondary button only flips IsLogin and relabels the page through SetLogin or SetRegister.
 */
using BLM21.Control;
using BLM21.Enumerable;
using BLM21.Visual;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BLM21.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Login : HLMPage
    {
        /// <summary>
        /// True for sign-in mode and false for registration; the click handler and Verify read it
        /// to decide which fields are required and which Controller call to make.
        /// </summary>
        bool IsLogin { get; set; }
        Action OnLoggedIn { get; set; }
        /// <summary>
        /// Email and password prefill the fields; onLoggedIn runs after a successful login or
        /// registration, once the page has been popped.
        /// </summary>
        public Login(string email = "", string password = "", Action onLoggedIn = null) : base(true)
        {
            // The page always opens in sign-in mode, so the username field starts hidden.
            IsLogin = true;
            InitializeComponent();
            Render();
            OnLoggedIn = onLoggedIn;
            tfEmail.Build("Email");
            tfUsername.Build("Username");
            tfPassword.Build("Password");
            tfPassword.SetPassword();
            tfEmail.Text = email;
            tfPassword.Text = password;
            if (IsLogin)
            {
                SetLogin();
            }
            else
            {
                SetRegister();
            }
        }
        private void SetRegister()
        {
            tfUsername.IsVisible = true;
            btnLogin.Text = "REGISTER";
            btnRegister.Text = "HAVE AN ACCOUNT? LOGIN";
        }
        private void SetLogin()
        {
            tfUsername.IsVisible = false;
            btnLogin.Text = "LOGIN";
            btnRegister.Text = "NO ACCOUNT? REGISTER";
        }
        public override void SetColors()
        {
            stk.BackgroundColor = Theme.ContentColor;
            btnLogin.BackgroundColor = Controller.Theme.HLMRed;
            btnLogin.TextColor = Color.White;
            btnRegister.BackgroundColor = Color.Transparent;
            btnRegister.TextColor = Controller.Theme.HLMRed;
            b1.BackgroundColor = Controller.Theme.ContentColor;
            b2.BackgroundColor = Controller.Theme.ContentColor;
            b3.BackgroundColor = Controller.Theme.ContentColor;
        }
        public override void SetGestures()
        {
            btnLogin.OnClick += async () => {
                if (IsLogin)
                {
                    if (!Verify())
                    {
                        // A result of 0 is the only outcome treated as success; any other value
                        // clears LoggedIn and reports invalid credentials. The email is lowercased
                        // for every Controller call, so mixed-case input reaches one account.
                        if (await Controller.LoginWithEmailPassword(tfEmail.Text.ToLower(), tfPassword.Text) == 0)
                        {
                            // The username is looked up after login and saved with the email and
                            // password in UserConfig before the page is popped and the callback
                            // runs.
                            string username = await Controller.GetUsername(tfEmail.Text.ToLower());
                            Controller.UserConfig.Login(tfEmail.Text.ToLower(), username, tfPassword.Text);
                            Controller.Pop();
                            Controller.Notification("Logged in", NotificationType.Success);
                            OnLoggedIn?.Invoke();
                        }
                        else
                        {
                            Controller.UserConfig.LoggedIn = false;
                            Controller.Notification("Invalid Credentials", NotificationType.Error);
                        }
                    }
                    else
                    {
                        Controller.Notification("Invalid Credentials", NotificationType.Error);
                    }
                }
                else
                {
                    if (!Verify())
                    {
                        // Example: a three-character password stops here with an error and no
                        // account is created; a null Text skips this check.
                        if (tfPassword.Text != null && tfPassword.Text.Length < 6)
                        {
                            Controller.Notification("Password must have at least 6 characters", NotificationType.Error);
                        }
                        else if (await Controller.CreateWithEmailPassword(tfEmail.Text.ToLower(), tfUsername.Text, tfPassword.Text) == 0)
                        {
                            // After creation the same credentials are signed in before the page is
                            // popped and the callback runs.
                            await Controller.LoginWithEmailPassword(tfEmail.Text.ToLower(), tfPassword.Text);
                            Controller.Pop();
                            Controller.Notification("Account created", NotificationType.Success);
                            OnLoggedIn?.Invoke();
                        }
                        else
                        {
                            Controller.Notification("Account already exists", NotificationType.Error);
                        }
                    }
                }
            };
            btnRegister.OnClick += () => {
                IsLogin = !IsLogin;
                if (IsLogin)
                {
                    SetLogin();
                }
                else
                {
                    SetRegister();
                }
            };
        }
        /// <summary>
        /// Returns true when a required field is empty, which callers treat as failure, and sets
        /// each field's error state; in registration mode the username is also required. In the
        /// register branch a true result only marks the fields and shows no notification.
        /// </summary>
        private bool Verify()
        {
            if (IsLogin)
            {
                var emailIsEmpty = tfEmail.IsEmpty();
                var passwordIsEmpty = tfPassword.IsEmpty();
                if (emailIsEmpty || passwordIsEmpty)
                {
                    tfEmail.SetError(emailIsEmpty);
                    tfPassword.SetError(passwordIsEmpty);
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                var emailIsEmpty = tfEmail.IsEmpty();
                var passwordIsEmpty = tfPassword.IsEmpty();
                var usernameIsEmpty = tfUsername.IsEmpty();
                if (emailIsEmpty || passwordIsEmpty || usernameIsEmpty)
                {
                    tfEmail.SetError(emailIsEmpty);
                    tfPassword.SetError(passwordIsEmpty);
                    tfUsername.SetError(usernameIsEmpty);
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
        public override void SetImages()
        {

        }
        public override void SetText()
        {

        }
        public override void SetToolbar()
        {

        }
    }
}
