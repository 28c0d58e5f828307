namespace XDiffGui.Semantic
{
    public enum DiffIconType
    {
        None,
        Added,
        Deleted,
        Changed,
        Moved,
        Renamed
    }
}
