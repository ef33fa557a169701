using System;

namespace MelsaVia.RealPlay
{
    /// <summary>
    /// One recording on the playback page's time line: a PC file (FlieName is its path) or a
    /// device record (FlieName is the record's text from the device search).
    /// </summary>
    public class PlayFlieInfo
    {
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        /// <summary>
        /// Start and end of the recording on the time line, in pixels.
        /// </summary>
        public double StartPoint { get; set; }
        public double EndPonint { get; set; }
        public string FlieName { get; set; }
    }
}
