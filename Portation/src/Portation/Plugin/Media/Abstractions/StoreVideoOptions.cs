/*
 * Camera options for video; the constructor defaults to high quality and a ten-minute length,
 * while DesiredSize starts at 0.
 */
using System;

namespace Portation.Plugin.Media.Abstractions {
    public class StoreVideoOptions : StoreCameraMediaOptions   {
        public StoreVideoOptions()
        {
            Quality = VideoQuality.High;
            DesiredLength = TimeSpan.FromMinutes(10);
        }

        public TimeSpan DesiredLength { get; set; }
        public VideoQuality Quality { get; set; }
        public long DesiredSize { get; set; }
    }
}
