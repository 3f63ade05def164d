namespace CyneRex.InterfacesLibrary.Enums.Http
{
    /// <summary>
    /// Values of ParseData.Responce, which is an int: 1 the body only, 2 the headers only, 3 the
    /// headers and the body, 4 the path of the file the body was saved to, 5 the headers and that
    /// path.
    /// </summary>
    public static class DownloadType
    {
        public const int Text = 1;
    }
}
