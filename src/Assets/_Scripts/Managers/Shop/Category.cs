namespace Shop
{
    /// A shop category as Shop.xml describes it: how its items are laid out and how many a user may own.
    public class Category
    {
        public CategoryType Type;
        public string Name;
        /// <summary>
        /// Defaults to 1, which leaves items unscaled for a category that never sets it.
        /// </summary>
        public float ItemScale = 1f;
        public int MaxQuantity;
        public int Columns;
        public int Rows;
        public bool ManualSort;
        public SalemLWF.FitBehavior FitBehavior;
        public SalemLWF.FitBehavior PreviewFitBehavior;

        public Category(CategoryType type, string name)
        {
            Type = type;
            Name = name;
        }
    }
}
