using System;
using Xamarin.Forms;

namespace Portation
{
	/// <summary>
	/// Wraps Content so a pinch scales it and a pan moves it once zoomed. Translation is held
	/// within [-size*(scale-1), 0] on each axis, so the scaled content keeps covering the container
	/// from its top-left corner.
	/// </summary>
	public class PinchAndPanContainer : ContentView
    {
        /// <summary>
        /// Translation saved when the last pinch or pan completed; the next gesture starts from
        /// these values.
        /// </summary>
        private double _xOffset;
        private double _yOffset;

        public event EventHandler PinchStarted;
        public event EventHandler PanStarted;
        
        private bool isZoomEnabled = true;
        public bool IsZoomEnabled 
        {
            get => isZoomEnabled;
            set
            {
                // Only an actual change touches the recognizers. Setting true twice would
                // otherwise add the same recognizer twice.
                if (isZoomEnabled != value) {
                    isZoomEnabled = value;

                    if (!value)
                    {
                        this.GestureRecognizers.Remove(this.pinchGesture);
                        this.GestureRecognizers.Remove(this.panGesture);
                    }
                    else
                    {
                        this.GestureRecognizers.Add(this.pinchGesture);
                        this.GestureRecognizers.Add(this.panGesture);
                    }
                }
            }
        }

        /// <summary>
        /// Scale built up across pinches; it is clamped so it never goes below 1.
        /// </summary>
        private double _currentScale = 1;
        private double _startScale = 1;

        Xamarin.Forms.PinchGestureRecognizer pinchGesture = new Xamarin.Forms.PinchGestureRecognizer();
        Xamarin.Forms.PanGestureRecognizer panGesture = new Xamarin.Forms.PanGestureRecognizer();

        public PinchAndPanContainer()
        {
            this.pinchGesture.PinchUpdated += OnPinchUpdated;
            this.GestureRecognizers.Add(this.pinchGesture);

            this.panGesture.PanUpdated += OnPanUpdated;
            this.GestureRecognizers.Add(this.panGesture);
        }

        void OnPinchUpdated(object sender, Xamarin.Forms.PinchGestureUpdatedEventArgs e)
        {
            if (e.Status == Xamarin.Forms.GestureStatus.Started)
            {
                // Store the current scale factor applied to the wrapped user interface element,
                // and zero the components for the center point of the translate transform.
                _startScale = Content.Scale;
                // The anchor is set to the top-left corner because the translation maths below
                // assumes scaling grows from there.
                Content.AnchorX = 0;
                Content.AnchorY = 0;
                PinchStarted?.Invoke(this, EventArgs.Empty);
            }
            if (e.Status == Xamarin.Forms.GestureStatus.Running)
            {
                // Calculate the scale factor to be applied.

                _currentScale += (e.Scale - 1) * _startScale;
                // The step is weighted by the scale at pinch start. With a start of 2 and e.Scale
                // 1.1, current rises by 0.2.
                _currentScale = Math.Max(1.0f, _currentScale);


                //Scaled coordinates - 
                double scaledCoordinatesX = (Content.X + _xOffset) / Width;
                double scaleRatioX = (Width / (Content.Width * _startScale));
                double originXOffset = (e.ScaleOrigin.X - scaledCoordinatesX) * scaleRatioX;

                //Y
                double scaledCoordinatesY = (Content.Y + _yOffset) / Height;
                double scaleRatioY = (Height / (Content.Height * _startScale));
                double originYOffset = (e.ScaleOrigin.Y - scaledCoordinatesY) * scaleRatioY;

                // The ScaleOrigin is in relative coordinates to the wrapped user interface element,
                // so get the X pixel coordinate.
                double renderedX = _xOffset - (originXOffset * Content.Width) * (_currentScale - _startScale);

                // Do it again for the Y coordinate.
                double renderedY = _yOffset - (originYOffset * Content.Height) * (_currentScale - _startScale);

                // Apply translation based on the change in origin.
                if (_currentScale < 6)
                {
                    // Nothing is applied once scale reaches 6. Otherwise translation is clamped:
                    // width 100 at scale 3 allows -200..0.
                    Content.TranslationX = renderedX.Clamp(-Content.Width * (_currentScale - 1), 0);
                    Content.TranslationY = renderedY.Clamp(-Content.Height * (_currentScale - 1), 0);

                    // Apply scale factor
                    Content.Scale = _currentScale;
                }
            }
            if (e.Status == Xamarin.Forms.GestureStatus.Completed)
            {
                // Store the translation delta's of the wrapped user interface element.
                _xOffset = Content.TranslationX;
                _yOffset = Content.TranslationY;
            }
        }

        void OnPanUpdated(object sender, Xamarin.Forms.PanUpdatedEventArgs e)
        {
            if (e.StatusType == Xamarin.Forms.GestureStatus.Started)
            {
                // PanStarted is raised even when the pan below is ignored because content is
                // unscaled.
                PanStarted?.Invoke(this, EventArgs.Empty);
            }
            // At scale 1 there is no hidden area, so panning does nothing.
            if (Content.Scale == 1) return;
            if (e.StatusType == Xamarin.Forms.GestureStatus.Running)
            {
                // The drag delta is added to the translation saved at the last completed gesture.
                double x = (e.TotalX * Scale) + _xOffset;
                double y = (e.TotalY * Scale) + _yOffset;

                //Zoom
                double contentXScale = Content.Width * Content.Scale;
                double contentYScale = Content.Height * Content.Scale;

                //X
                //Set limits for pan in X Axis
                if (contentXScale > Content.Width)
                {
                    //Get how much we are not seeing on the scaled image(or how many pixels we should see from the scaled image)
                    double minX = (contentXScale - Content.Width) * -1;

                    //Get the max allowed to pan in X axis ( for now we dont want to see blank area from right, so we are using 0 )
                    double maxX = Math.Min(0, contentXScale);

                    // With width 100 at scale 3, minX is -200 and maxX is 0, so x is kept in
                    // [-200, 0].
                    x = Math.Max(x, minX); //This will return the biggest value between x and minX (This will limit pan from left side)
                    x = Math.Min(x, maxX); //This will return the lowest value between x and maxX (This will limit pan from the right side)
                }
                else
                {
                    //force disable pan
                    x = 0;
                }

                //Y
                //Set limits for pan in Y Axis
                if (contentYScale > Content.Height)
                {
                    //Get how much we are not seeing on the scaled image(or how many pixels we should see from the scaled image)
                    double minY = (contentYScale - Content.Height) * -1;

                    //Get the max allowed to pan in Y axis ( for now we dont want to see blank area from the bottom, so we are using 0 )
                    double maxY = Math.Min(Content.Height, 0);

                    y = Math.Max(y, minY); //This will return the biggest value between y and minY (This will limit pan from from top side)
                    y = Math.Min(y, maxY); //This will return the lowest value between y and maxY (This will limit pan from the bottom side)
                }
                else
                {
                    // If content is no taller than the container, vertical panning is pinned to 0.
                    y = 0;
                }
                Content.TranslationX = x;
                Content.TranslationY = y;
            }
            if (e.StatusType == Xamarin.Forms.GestureStatus.Completed)
            {
                // These are read back as the base for the next gesture.
                _xOffset = Content.TranslationX;
                _yOffset = Content.TranslationY;
            }
        }
    }
}
