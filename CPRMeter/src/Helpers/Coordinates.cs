namespace CPRMeter.Helpers
{
    /// <summary>
    /// A position on the screen in device-independent units.
    /// </summary>
    public class Coordinates
    {
        public double CoordinateX { get; set; }
        public double CoordinateY { get; set; }
    }
}
