using UnityEngine;

/// <summary>
/// Added by SimpleObjectPool to each instance it creates. ReturnObject checks the pool field.
/// </summary>
public class PooledObject : MonoBehaviour
{
    // Pool this object belongs to, so we can return it
    public SimpleObjectPool pool;
}
