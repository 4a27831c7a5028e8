using System;

namespace A
{
    /// <summary>
    /// Returns a single character.
    /// </summary>
    internal interface PTD
    {
        Char B();
    }
}
