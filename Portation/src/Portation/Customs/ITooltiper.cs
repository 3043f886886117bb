namespace Portation.Customs {
    /// <summary>
    /// Shows a short platform message (a toast); registered with the DependencyService.
    /// </summary>
    public interface ITooltiper {
        void Show(string message, bool isLongDuration);
    }
}
