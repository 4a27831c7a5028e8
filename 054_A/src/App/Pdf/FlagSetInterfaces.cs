namespace D
{
    // The change-flag sets of the annotation handlers (AnnotationFlags.7.cs) declare these; nothing calls through them.
    internal interface K { }
    internal interface c { }
    internal interface e { }
    internal interface H { }
    internal interface G { }
    internal interface N { }
}
