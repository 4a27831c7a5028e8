namespace A
{
    /// <summary>
    /// State of the edit mode's mouse gesture (EditMode): waiting, creating a mark, pressing on a mark
    /// (DRAG, which becomes MOVE on the first movement), resizing a mark by a handle, or dragging
    /// a rubber band to select marks.
    /// </summary>
    internal enum EditModeState
    {
        START,
        CREATE,
        DRAG,
        MOVE,
        RESIZE,
        RUBBERBAND
    }
}
