/*
 * Shows one catalog entry as a selectable list item. Selecting it instantiates one RoleListItem
 * per RoleConfig in RoleContainer; deselecting destroys them. Clicking a spawned role passes its
 * RoleConfig through OnRoleSelected, which the lobby turns into an add-role request.
 */
using System;

public class CatalogEntryListItem : ListItem<Catalog.Entry>
{
    public TMPro.TextMeshProUGUI categoryName;
    public UnityEngine.GameObject RoleContainer;
    public RoleListItem RoleListItemPrefab;
    public UnityEngine.UI.Button Button;

    /// <summary>
    /// Empty default delegates let these be invoked with no subscribers.
    /// </summary>
    public Action<RoleConfig> OnRoleSelected = delegate(RoleConfig a) { };
    public Action<Catalog.Entry> OnEntrySelected = delegate(Catalog.Entry a){ };

    void Start()
    {
        // The button click plays a sound and raises activation, which drives the selected state.
        Button.onClick.AddListener(delegate
        {
            PlaySound("Sound/Common/ClickSound");
            RaiseOnItemActivated();
        });
    }

    protected override void OnSelectedStateChanged()
    {
        if (Selected)
        {
            ShowChildren();
        }
        else
        {
            HideChildren();
        }
    }

    protected override void OnDataSet(Catalog.Entry entry)
    {
        categoryName.SetText(entry.Label);
        categoryName.color = entry.Color;
    }

    void ShowChildren()
    {
        foreach (var roleConfig in Data.RoleConfigs)
        {
            // Each click handler closes over its own RoleConfig.
            var capturedRoleConfig = roleConfig;

            var item = UnityEngine.Object.Instantiate(RoleListItemPrefab);
            item.SetData(roleConfig.Role);
            // worldPositionStays false lets the item take the container's layout.
            item.GetComponent<UnityEngine.RectTransform>().SetParent(RoleContainer.transform, false);
            item.OnItemActivated += (role) =>
            {
                OnRoleSelected(capturedRoleConfig);
            };
        }
    }

    void HideChildren()
    {
        foreach (UnityEngine.RectTransform child in RoleContainer.transform)
        {
            // Unity's Destroy is deferred to the end of the frame, so children are still present
            // during this loop.
            UnityEngine.Object.Destroy(child.gameObject);
        }
    }
}
