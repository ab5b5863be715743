namespace CPRMeter.Enums
{
    /// <summary>
    /// Values equal the AppConstants GoodCCFScore constants; the С in the name is Cyrillic.
    /// </summary>
    public enum ChestСompressionTargetType
    {
        SingleRescuer = 70,
        TwoRescuers = 80
    }
}
