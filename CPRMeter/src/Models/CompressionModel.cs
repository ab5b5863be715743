namespace CPRMeter.Models
{
    /// <summary>
    /// The compression shown in the timeline's details box; same units as CompressionEventModel.
    /// </summary>
    public class CompressionModel
    {
        public long StartTime { get; set; }
        public int TimeToPeak { get; set; }
        public int TimeToStop { get; set; }
        public double MaxCompressionDepth { get; set; }
        public double ReleaseDepth { get; set; }
        public double PeakForce { get; set; }
        public double ReleaseForce { get; set; }
        public int CompressionRate { get; set; }
        public int HandPosition { get; set; }
        public bool IncompleteRelease { get; set; }
    }
}
