public class CauldronAward
{
    /// What the award panel shows for one award.
    public class PrizeData
    {
        public int id;
        public int Type;
        public int QuantityNum;
        public string LWFPath;
        public string Image;
        public string QuantityLabel;
        public string TitleLabel;
        public string TypeLabel;
        public string NameLabel;
    }
}
