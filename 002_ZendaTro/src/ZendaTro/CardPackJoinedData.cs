namespace ZendaTro
{
    /// <summary>
    /// One store entry: a single pack and, optionally, the multi pack sold beside it (keys of
    /// NewCardPackStoreItems).
    /// </summary>
    public class CardPackJoinedData
    {
        public string TitleLocKey;
        public string DescLocKey;
        public string Single;
        public string Multi;
    }
}
