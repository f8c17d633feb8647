using UnityEngine;

/// A set of tabs, each a button that opens its view.
public class TabViewController : MonoBehaviour
{
    public GameObject[] Tabs = new GameObject[0];

    public void HideTab(int index)
    {
        Tabs[index].SetActive(false);
    }
}
