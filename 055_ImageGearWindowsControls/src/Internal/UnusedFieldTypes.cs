namespace ImageGear.Windows.Controls
{
    // Types of two PageView fields that are declared and never used (m_DisplayServices,
    // m_DrawMark): nothing is called on them.

    internal class DisplayServices
    {
    }

    internal class ImGearMark
    {
    }
}
