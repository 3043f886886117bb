namespace Portation.Customs {
    /// <summary>
    /// Orientation of the device or of the camera image.
    /// </summary>
    public enum DeviceOrientation {
        Portrait,
        LandscapeLeft,
        LandscapeRight,
        PortraitUpsideDown
    }
}
