// Stand-in for the game server's product catalog: the products of the client's own Shop.xml (copied
// beside this program), each with the item it grants and its price in Town Points (paid) or Merit Points
// (free). USD products are sold only through the stores, never here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace GameServer
{
    public class ShopCatalog
    {
        public class Product
        {
            public int Type, Id, Price;
            public bool TownPoints, Consumable;
        }

        static readonly Dictionary<string, int> Types = new Dictionary<string, int>
        {
            { "Character", Account.Character }, { "House", Account.House }, { "Background", Account.Background },
            { "Pet", Account.Pet }, { "LobbyIcon", Account.LobbyIcon }, { "DeathAnimation", Account.DeathAnimation },
            { "Scroll", Account.Scroll }, { "Taunt", Account.Taunt }, { "Pack", Account.Pack },
            { "AccountItem", Account.AccountItem }, { "CurrencyItem", Account.Currency }, { "ShopPotion", Account.Potion }
        };

        public static readonly ShopCatalog Instance = new ShopCatalog(Path.Combine(AppContext.BaseDirectory, "Shop.xml"));

        readonly Dictionary<string, Product> products_ = new Dictionary<string, Product>();

        /// The promotions' product ids, in the order Shop.xml lists them.
        public readonly List<string> Promotions = new List<string>();

        public ShopCatalog(string path)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            foreach (KeyValuePair<string, int> type in Types)
            {
                foreach (XmlElement item in doc.GetElementsByTagName(type.Key))
                {
                    if (item["id"] == null) continue;
                    int id = int.Parse(item["id"].InnerText);
                    bool consumable = item["Consumable"] != null && item["Consumable"].InnerText == "true";
                    AddProduct(item, "PaidProductId", "PaidCurrency", true, type.Value, id, consumable);
                    AddProduct(item, "FreeProductId", "FreeCurrency", false, type.Value, id, consumable);
                }
            }
            foreach (XmlElement promotion in doc.GetElementsByTagName("Promotion")) Promotions.Add(promotion.InnerText);
        }

        void AddProduct(XmlElement item, string idElement, string priceElement, bool townPoints, int type, int id, bool consumable)
        {
            if (item[idElement] != null && item[priceElement] != null)
            {
                products_[item[idElement].InnerText] = new Product
                {
                    Type = type, Id = id, Price = int.Parse(item[priceElement].InnerText), TownPoints = townPoints, Consumable = consumable
                };
            }
        }

        /// The product sold for in-game currency under that id, or null.
        public Product Find(string productId)
        {
            Product product;
            return products_.TryGetValue(productId, out product) ? product : null;
        }
    }
}
