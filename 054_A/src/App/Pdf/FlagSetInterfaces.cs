namespace D
{
    // The change-flag sets of the annotation handlers (AnnotationFlags.FlagSets.cs) declare these; nothing calls through them.
    internal interface K { }
    internal interface c { }
    internal interface e { }
    internal interface H { }
    internal interface G { }
    internal interface N { }
}
