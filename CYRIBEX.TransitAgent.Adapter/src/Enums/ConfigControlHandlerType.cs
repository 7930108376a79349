namespace CYRIBEX.TransitAgent.Adapter.Enums
{
    /// <summary>
    /// Action a control handler applies to the controls it targets.
    /// </summary>
    public enum ConfigControlHandlerType
    {
        /// <summary>
        /// По умолчаллю. Без действия
        /// </summary>
        None,
        
        /// <summary>
        /// Скрыт/Отображен
        /// </summary>
        Hidden,

        /// <summary>
        /// Обязателен/Необязателен к заполнению
        /// </summary>
        Required
    }
}
