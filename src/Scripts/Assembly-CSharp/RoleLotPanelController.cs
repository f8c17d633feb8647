/*
 * List panel that hides its row template at start and builds one row per role lot entry.
 */
using System.Collections.Generic;
using UnityEngine;

public class RoleLotPanelController : ListController<RoleLotEntry> {
    public RoleLotEntryController contentItemTemplate;

    private void Start() {
        contentItemTemplate.gameObject.SetActive(false);
    }

    public void ShowRoleLots(List<RoleLotEntry> roleLotInfos) {
        SetListData(roleLotInfos, contentItemTemplate);
    }
}
