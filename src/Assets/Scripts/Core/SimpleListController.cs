/*
 * A ListController that builds each new item from one ItemTemplate object, whose ListItem
 * component is added and returned.
 */
using UnityEngine;
using UnityEngine.UI;


public class SimpleListController<TDataType> : ListController<TDataType> where TDataType: class
{
    public GameObject ItemTemplate;

    public virtual ListItem<TDataType> AddItem(TDataType data)
    {
        ListItem<TDataType> newItem = GameObject.Instantiate(this.ItemTemplate).GetComponent<ListItem<TDataType>>();
        this.AddListItem(newItem, data);
        return newItem;
    }
}
