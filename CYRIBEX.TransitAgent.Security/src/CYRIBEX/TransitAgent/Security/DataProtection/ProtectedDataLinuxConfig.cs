namespace CYRIBEX.TransitAgent.Security.DataProtection
{
    public static class ProtectedDataLinuxConfig
    {
        /// <summary>
        /// Подпапка в HOME для хранения ключей для линукс
        /// </summary>
        public static string KeysSubDir = "obnotix";
    }
}
