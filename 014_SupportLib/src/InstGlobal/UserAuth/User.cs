namespace InstGlobal.UserAuth
{
    /// <summary>
    /// The account the installer signs in with. The server is sent PasswordHash: the hash a saved
    /// account brings along, or else the MD5 of the typed Password.
    /// </summary>
    public class User
    {
        private string password;
        private string passwordHash;

        public string Login { get; set; }

        /// <summary>
        /// The login as the server shows it.
        /// </summary>
        public string VisibleLogin { get; set; }

        /// <summary>
        /// A typed password; setting it drops a saved hash.
        /// </summary>
        public string Password
        {
            get { return password; }
            set
            {
                password = value;
                passwordHash = null;
            }
        }

        public string PasswordHash
        {
            get { return passwordHash ?? (password == null ? null : SupportLib.Utils.HashString(password)); }
            set { passwordHash = value; }
        }

        /// <summary>
        /// True when the account holds a saved hash rather than a typed password.
        /// </summary>
        public bool IsPasswordHash
        {
            get { return passwordHash != null; }
        }

        /// <summary>
        /// A club account keeps its own login when the server names another one.
        /// </summary>
        public bool IsZenvalorClub { get; set; }
    }
}
