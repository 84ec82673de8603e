using System;
using System.Collections.Generic;

namespace Mars.quariVia.Ps.Camera
{
    /// <summary>The values a parameter can take, in the camera's order.</summary>
    public class ParameterList
    {
        public ParameterList( IEnumerable<string> parameters )
        {
            Parameters = new List<string>( parameters );
        }

        public List<string> Parameters { get; }
    }

    /// <summary>
    /// The camera's parameters as the settings form shows them (the *_Gui values), the lists they
    /// choose from, the zoom range, and Resolution_Camera, the resolution's place in its list.
    /// </summary>
    public class ParametersData
    {
        public enum ParametersId
        {
            Resolution,
            ImageQuality,
            WhiteBalance,
            FlashMode,
            Zoom,
            RedEyeLamp,
            RedEyeLamp_save
        }

        public ParameterList ResolutionList { get; set; }
        public ParameterList ImageQualityList { get; set; }
        public ParameterList WhiteBalanceList { get; set; }
        public ParameterList FlashModeList { get; set; }
        public ParameterList RedEyeLampList { get; set; }
        public int MaxZoom { get; set; }

        public int Zoom_Gui { get; set; }
        public string Resolution_Gui { get; set; }
        public string ImageQuality_Gui { get; set; }
        public string WhiteBalance_Gui { get; set; }
        public string FlashMode_Gui { get; set; }
        public string RedEyeLamp_Gui { get; set; }

        public int Resolution_Camera { get { return ResolutionList.Parameters.IndexOf( Resolution_Gui ); } }

        /// <summary>Raised when the camera's values changed: on the camera itself, or after a value was sent to it.</summary>
        public event EventHandler PropertyChangedByCamera = ( s, e ) => { };

        public void OnPropertyChangedByCamera()
        {
            PropertyChangedByCamera( this, EventArgs.Empty );
        }
    }
}
