/*
 * Shared buffer sizes; STATEOBECT_BUFFER is computed once at type initialization as 128 * 30 =
 * 3840.
 */
namespace DataManMS.Enumerations
{
    public class MAX_VALUE
    {
        public MAX_VALUE()
        {
        }
                        
        public static int BACKUP_BUFFER = 128;
        public static int STATEOBECT_BUFFER = BACKUP_BUFFER * 30;                
    }
}
