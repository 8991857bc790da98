namespace Aura.Installation.Models.Adaptation
{
    /// <summary>
    /// Список типов адаптаций
    /// </summary>
    public enum AdaptType
    {
        /// <summary>
        /// Адаптация бензина
        /// </summary>
        Petrol = 0x01,

        /// <summary>
        /// Адаптация газа
        /// </summary>
        Gas = 0x02,

        /// <summary>
        /// Адаптация отклонения
        /// </summary>
        Deviation = 0x03,

        /// <summary>
        /// Адаптация корреции
        /// </summary>
        Correction = 0x4,
    }
}
