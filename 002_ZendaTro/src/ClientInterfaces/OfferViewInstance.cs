namespace ClientInterfaces
{
    /// <summary>
    /// What the store shows for one offer: its texts, its priority and its tuned view.
    /// </summary>
    public class OfferViewInstance
    {
        public string TitleLoc;
        public string DescLoc;
        public int Priority;
        public ZendaTro.StoreOfferTuningData.OfferView View;

        public OfferViewInstance(string titleLoc, string descLoc, int priority, ZendaTro.StoreOfferTuningData.OfferView view)
        {
            TitleLoc = titleLoc;
            DescLoc = descLoc;
            Priority = priority;
            View = view;
        }
    }
}
