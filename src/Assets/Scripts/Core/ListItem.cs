/*
 * Base for one row of a list: holds its data and selected state, lets subclasses render data
 * through OnDataSet and report clicks through RaiseOnItemActivated, which ListController listens
 * to.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


public abstract class ListItem <TDataType> : UIController
{
    [HideInInspector]
    public int Index;
    public TDataType Data;
    public event Action<ListItem<TDataType>> OnItemActivated = delegate {};

    protected bool selected_;

    protected abstract void OnDataSet(TDataType data);

    protected void RaiseOnItemActivated()
    {
        this.OnItemActivated(this);
    }

    public bool Selected {
        get { return this.selected_; }
        // OnSelectedStateChanged runs only when the value actually changes.
        set {
            if (this.selected_ != value) {
                this.selected_ = value;
                this.OnSelectedStateChanged();
            }
        }
    }

    protected virtual void OnSelectedStateChanged()
    {
    }

    public void SetData(TDataType data)
    {
        this.Data = data;
        this.OnDataSet(data);
    }
}
