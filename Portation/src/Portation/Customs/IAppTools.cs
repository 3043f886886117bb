namespace Portation.Customs {
    /// <summary>
    /// Platform tools, registered with the DependencyService by the platform project.
    /// </summary>
    public interface IAppTools {
        string GetVersionNumber();

        void SetOrienatiton(DeviceOrientation deviceOrientation);
    }
}
