using UnityEngine;

/// <summary>
/// Pools components keyed by their GameObject's name, so same-named objects share a key.
/// </summary>
public class PoolManager : ObjectPoolModule<string, Component, PoolManager>
{
    protected override string GetKey(Component pObj)
    {
        return pObj.name;
    }
}
