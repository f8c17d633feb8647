/*
 * Each frame while the container is active, sets grid cell height to one eighth of the container's
 * height, e.g. 800 gives 100, keeping cell width.
 */
using UnityEngine;
using UnityEngine.UI;

public class RoleListGridController : MonoBehaviour
{
    public GameObject container;
    public GridLayoutGroup gridLayoutGroup;

	void Start ()
    { 
    }
	
	void Update()
    {
        if (container.activeInHierarchy)
        {
            float height = container.GetComponent<RectTransform>().rect.height / 8f;
            gridLayoutGroup.cellSize = new Vector2(gridLayoutGroup.cellSize.x, height);
        }
    } 
} 
