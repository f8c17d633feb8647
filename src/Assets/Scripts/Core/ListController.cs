/*
 * Keeps a list of ListItem components built from a template, parents them under ItemContainer (or
 * this object when it is unset), and tracks which are selected. Every item's Index is meant to
 * equal its position in listItems, and SelectedIndexes stores those positions, so each add, remove
 * and clear adjusts both together. Items report clicks through OnItemActivated, which AddListItem
 * wires to OnListItemActivated; that method applies the SelectionType rules, fires OnItemChosen
 * and, when the selection moved, OnSelectionChanged.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;


public class ListController<TDataType> : UIController where TDataType : class
{
    public enum ListSelectionType
    {
        None,
        Single,
        Multiple
    }

    public ListSelectionType SelectionType = ListSelectionType.Single;

    public Scrollbar scrollBar;
    public bool AllowDeselection = false;
    public GameObject ItemContainer;
    /// <summary>
    /// Both events start with an empty delegate so they can be raised without a null check.
    /// </summary>
    public event Action<int, TDataType> OnItemChosen = delegate { };
    public event Action OnSelectionChanged = delegate { };

    public List<ListItem<TDataType>> ListItems => this.listItems;

    protected List<ListItem<TDataType>> listItems = new List<ListItem<TDataType>>();

    [HideInInspector]
    public int Count => this.listItems.Count;

    [HideInInspector]
    public List<int> SelectedIndexes = new List<int>();

    // -Set the new data, clearing the old values.
    // -If listData is null then simply clear the old data.
    protected void SetListData(List<TDataType> listData, ListItem<TDataType> listItem)
    {
        this.Clear();
        if (listData != null) {
            this.AddListData(listData, listItem);
        }
    }

    /// <summary>
    /// Instantiates one copy of the template per element, in list order, so item indexes follow the
    /// order of listData.
    /// </summary>
    protected void AddListData(List<TDataType> listData, ListItem<TDataType> listItemTemplate)
    {
        foreach (TDataType data in listData) {
            ListItem<TDataType> newItem = GameObject.Instantiate(listItemTemplate);
            this.AddListItem(newItem, data);
        }
    }

    protected void AddListData(TDataType listData, ListItem<TDataType> listItemTemplate)
    {
        ListItem<TDataType> newItem = GameObject.Instantiate(listItemTemplate);
        this.AddListItem(newItem, listData);
    }

    /// <summary>
    /// Index is taken from Count before the item is appended, so in a list with three items the new
    /// one gets Index 3.
    /// </summary>
    public virtual void AddListItem(ListItem<TDataType> listItem, TDataType data)
    {
        Transform parentTransform = this.ItemContainer == null ? this.transform : this.ItemContainer.transform;
        listItem.transform.SetParent(parentTransform, false);
        listItem.gameObject.SetActive(true);
        listItem.SetData(data);
        listItem.OnItemActivated += this.OnListItemActivated;
        listItem.Index = this.listItems.Count;
        this.listItems.Add(listItem);
    }

    /// <summary>
    /// Called after the item is already out of listItems, so every item from its old position on
    /// has shifted down one place; decrementing their Index keeps Index equal to position. Unity's
    /// Destroy is deferred to the end of the frame.
    /// </summary>
    protected void DestroyListItem(ListItem<TDataType> item)
    {
        Destroy(item.gameObject);
        for (int i = item.Index; i < listItems.Count; i++) {
            listItems[i].Index -= 1;
        }
    }

    protected void UpdateListItem(Predicate<TDataType> condition, TDataType Data)
    {
        foreach (ListItem<TDataType> item in this.listItems) {
            if (condition(item.Data)) {
                item.SetData(Data);
            }
        }
    }

    /// <summary>
    /// Matches by reference and reapplies the same object, so items redraw after that object was
    /// changed in place.
    /// </summary>
    protected void InvalidateListItemData(TDataType Data)
    {
        foreach (ListItem<TDataType> item in this.listItems) {
            if (item.Data == Data) {
                item.SetData(Data);
            }
        }
    }


    public virtual void RemoveListItem(int index)
    {
        // Drops the removed index from the selection and shifts larger ones down, e.g. a selection
        // of [1, 4] after removing 2 becomes [1, 3].
        if (SelectedIndexes != null && SelectedIndexes.Count > 0) {
            this.SelectedIndexes.Remove(index);
            for (int i = 0; i < this.SelectedIndexes.Count; i++) {
                if (this.SelectedIndexes[i] > index) {
                    this.SelectedIndexes[i] -= 1;
                }
            }
        }
        // An index at or past Count leaves the items untouched, though the selection adjustment
        // above has already run.
        if (listItems != null && index < listItems.Count) {
            ListItem<TDataType> itemToDestroy = listItems[index];
            if (itemToDestroy != null) {
                this.listItems.RemoveAt(index);
                this.DestroyListItem(itemToDestroy);
            }
        }
    }

    public virtual void RemoveListItem(TDataType item)
    {
        if (item != null && listItems != null) {
            int index = this.listItems.FindIndex(listItem => listItem.Data == item);
            if (index > -1) {
                this.RemoveListItem(index);
            }
        }
    }

    public virtual void RemoveListItem(ListItem<TDataType> item)
    {
        int index = this.listItems.IndexOf(item);
        if (index > -1) {
            this.RemoveListItem(index);
        }
    }

    public void Clear()
    {
        foreach (ListItem<TDataType> item in this.listItems) {
            this.DestroyListItem(item);
        }
        this.listItems.Clear();
        this.SelectedIndexes.Clear();
    }

    /// <summary>
    /// Returns data in the order indexes were added to SelectedIndexes, not in list order.
    /// </summary>
    public List<TDataType> GetSelectionData()
    {
        List<TDataType> data = new List<TDataType>();
        foreach (int index in this.SelectedIndexes) {
            data.Add(this.listItems[index].Data);
        }
        return data;
    }

    public List<TDataType> GetListData()
    {
        List<TDataType> data = new List<TDataType>();
        foreach (ListItem<TDataType> item in this.listItems) {
            data.Add(item.Data);
        }
        return data;
    }

    public ListItem<TDataType> GetListItem(int index)
    {
        if (this.listItems[index] != null) {
            return this.listItems[index];
        }
        return null;
    }

    public void SelectItem(int index)
    {
        if (this.listItems[index] != null) {
            this.OnListItemActivated(this.listItems[index]);
        }
    }

    protected void OnListItemActivated(ListItem<TDataType> item)
    {
        // With selection on, a click on a selected item deselects it only if AllowDeselection is
        // set; otherwise it stays selected and OnItemChosen still fires. Single mode then clears
        // every other selected item, e.g. item 0 selected and item 2 clicked leaves
        // SelectedIndexes as [2]; Multiple mode keeps them.
        if (this.SelectionType != ListSelectionType.None) {
            bool selectionChanged = false;
            if (this.AllowDeselection && item.Selected) {
                item.Selected = false;
                selectionChanged = true;
                this.SelectedIndexes.Remove(item.Index);
            }
            else if (!item.Selected) {
                selectionChanged = true;
                item.Selected = true;
                this.SelectedIndexes.Add(item.Index);
            }

            if (item.Selected) {
                if (this.SelectionType == ListSelectionType.Single) {
                    foreach (ListItem<TDataType> i in this.listItems) {
                        if (i != item && i.Selected) {
                            i.Selected = false;
                            selectionChanged = true;
                            this.SelectedIndexes.Remove(i.Index);
                        }
                    }
                }

                OnItemChosen(item.Index, item.Data);
            }


            if (selectionChanged) {
                this.OnSelectionChanged();
            }
        }
        else {
            // With SelectionType None nothing is marked selected; every activation just reports
            // the choice.
            OnItemChosen(item.Index, item.Data);
        }
    }
}
