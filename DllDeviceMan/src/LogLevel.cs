namespace LogLib
{
    /// <summary>
    /// Log levels as MediaCenter spells them (LogLib.LEVEL.LEVEL_ERROR); the numbers of
    /// LogManager.LEVEL.
    /// </summary>
    static class LEVEL
    {
        public const int LEVEL_ERROR = (int)LogManager.LEVEL.level_error;
        public const int LEVEL_INFO = (int)LogManager.LEVEL.level_info;
    }
}
