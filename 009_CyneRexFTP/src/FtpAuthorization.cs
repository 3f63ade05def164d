namespace CyneRex.FTP
{
    public class FtpAuthorization
    {
        private readonly string login;
        private readonly string password;

        public string Login => login;
        public string Password => password;
        /// <summary>
        /// True only when both login and password contain a non-whitespace character; a null, empty
        /// or whitespace-only value in either makes it false.
        /// </summary>
        public bool IsCorrect
        {
            get
            {
                if (string.IsNullOrWhiteSpace(login))
                {
                    return false;
                }
                if (string.IsNullOrWhiteSpace(password))
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Stores both values as given without checking them, so callers should read IsCorrect
        /// before use.
        /// </summary>
        public FtpAuthorization(string login, string password)
        {
            this.login = login;
            this.password = password;
        }
    }
}
