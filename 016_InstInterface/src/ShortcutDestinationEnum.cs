namespace InstInterface
{
    /// <summary>
    /// Where a shortcut is placed. Desctop and ProgMenu are the other spellings callers use.
    /// </summary>
    public enum ShortcutDestinationEnum
    {
        Desktop,
        ProgramsMenu,
        Desctop = Desktop,
        ProgMenu = ProgramsMenu
    }
}
