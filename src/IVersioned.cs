/// <summary>
/// Something whose changes are counted, so that the work they need runs once after them.
/// </summary>
public interface IVersioned
{
    ulong Version { get; set; }

    void MarkDirty();

    void DirtyUpdate();
}
