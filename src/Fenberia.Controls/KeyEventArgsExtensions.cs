namespace Fenberia.Helpers
{
    using System.Windows.Input;

    public static class KeyEventArgsExtensions
    {
        /// <summary>
        /// WPF reports Alt+F4 as Key.System with SystemKey F4.
        /// </summary>
        public static bool IsAltF4Pressed(this KeyEventArgs e)
        {
            return e.Key == Key.System && e.SystemKey == Key.F4;
        }
    }
}
