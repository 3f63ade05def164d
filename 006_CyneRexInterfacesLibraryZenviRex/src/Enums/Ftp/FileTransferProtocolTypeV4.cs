namespace CyneRex.InterfacesLibrary.Enums.Ftp
{
    /// <summary>
    /// How a file server is reached: plain FTP, FTP over implicit TLS ("FTPs" in the program's
    /// lists) or SFTP over SSH.
    /// </summary>
    public enum FileTransferProtocolTypeV4
    {
        FTP,
        FTP_SSL,
        sFTP
    }
}
