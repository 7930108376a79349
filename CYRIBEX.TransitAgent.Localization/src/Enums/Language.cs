namespace CYRIBEX.TransitAgent.Localization.Enums
{
    /// <summary>
    /// Languages
    /// </summary>
    public enum Language
    {
        /// <summary>
        /// Russian language
        /// </summary>
        Russian = 0,

        /// <summary>
        /// English language
        /// </summary>
        English = 1
    }
}
