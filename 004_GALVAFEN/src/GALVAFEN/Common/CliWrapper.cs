namespace GALVAFEN.Common
{
    public static class CliWrapper
    {
        /// <summary>
        /// Drops the current headset connection of the native layer.
        /// </summary>
        public static void Disconnect()
        {
            try
            {
                ValrevioInterfaceDllWriper.Disconnect();
            }
            catch (System.Exception ex)
            {
                LogHelper.WriteLog("CliWrapper.Disconnect", ex);
            }
        }
    }
}
