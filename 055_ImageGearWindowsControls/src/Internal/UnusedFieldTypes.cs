namespace ImageGear.Windows.Controls
{
    // Types of three PageView fields that are declared and never used (m_DisplayServices,
    // m_ARTAnnotationEditor, m_DrawMark): nothing is called on them.

    internal class DisplayServices
    {
    }

    internal class ARTAnnotationEditor
    {
    }

    internal class ImGearMark
    {
    }
}
