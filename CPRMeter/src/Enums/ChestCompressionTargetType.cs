namespace CPRMeter.Enums
{
    /// <summary>
    /// Values equal the AppConstants GoodCCFScore constants.
    /// </summary>
    public enum ChestCompressionTargetType
    {
        SingleRescuer = 70,
        TwoRescuers = 80
    }
}
