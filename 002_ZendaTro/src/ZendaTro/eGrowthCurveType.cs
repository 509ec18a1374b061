namespace ZendaTro
{
    /// <summary>
    /// Level curve of a card; evolving a card moves it onto GrowthCurvePro.
    /// </summary>
    public enum eGrowthCurveType
    {
        GrowthCurvePro = 1,
    }
}
