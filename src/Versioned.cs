/*
 * Runs DirtyUpdate at most once per frame, and only after MarkDirty has changed Version, by
 * comparing Version with the last value seen. A subclass that overrides Update must call this one.
 */
using UnityEngine;

public class Versioned: MonoBehaviour, IVersioned
{
    private ulong cachedVersion;
    private ulong version;
    public ulong Version
    {
        get { return version; }
        set { version = value; }
    }

    virtual public void DirtyUpdate()
    {

    }

    public void MarkDirty()
    {
        ++Version;
    }

    protected virtual void Update()
    {
        if(cachedVersion != Version)
        {
            cachedVersion = Version;
            DirtyUpdate();
        }
    }
}
