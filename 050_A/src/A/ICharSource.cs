/*
 * Supplies one character each time its single method is called.
 */
namespace A {
    internal interface ICharSource {
        char GetChar();
    }
}
