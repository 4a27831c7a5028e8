/*
 * Six consecutive int-valued options, numbered zero through five.
 */
using System.Windows.Forms;

namespace A {
    internal enum InternalOption : int {
        First = 0,
        Second,
        Third,
        Fourth,
        Fifth,
        Sixth
    }
}
