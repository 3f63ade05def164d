namespace Global.Ftp
{
    /// <summary>
    /// How a remote path given to the FTP library is read. ParentPath: from the server's root.
    /// Any other value: under the folder the login starts in (FirstLocation); Stripped is the
    /// default of the library's calls, ContinuedPath that of the browser's own, and resource is
    /// what the program's FTP output task passes.
    /// </summary>
    public enum FtpPathType
    {
        Stripped,
        ParentPath,
        ContinuedPath,
        resource
    }
}
