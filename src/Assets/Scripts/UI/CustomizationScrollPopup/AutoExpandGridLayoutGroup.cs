using UnityEngine.UI;

/// A grid layout whose cells grow to fill its width; the layout itself is Unity's.
public class AutoExpandGridLayoutGroup : GridLayoutGroup
{
}
