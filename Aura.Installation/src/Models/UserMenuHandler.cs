namespace Aura.Installation.Models
{
    /// <summary>
    /// Обработчик пользовательского меню
    /// </summary>
    /// <param name="sender"> Отправитель события </param>
    /// <param name="args"> Аргументы события </param>
    public delegate void UserMenuHandler(object sender, UserMenuEventArgs args);
}
