namespace MediaAssistant.Utility
{
    class Misc
    {
        public static bool IsDebug 
        {
            get
            {
#if DEBUG
                return true;
#else
                return false;
#endif
            }
        }
    }
}
