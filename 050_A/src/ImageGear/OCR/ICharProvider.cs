/*
 * A contract for an object that yields one char per call, taking no arguments.
 */
namespace ImageGear.OCR {
    interface ICharProvider {
        char NextChar();
    }
}
