/*
 * Seven-method interface: three parameterless string methods, two boolean string tests, a
 * string-to-string method and a key-value method.
 */
using A;
using ImageGear.Formats.PDF;

namespace A
{
  internal interface XSC
  {
    string A();

    string B();

    string C();

    bool D(string value);

    bool E(string value);

    string F(string value);

    void G(string key, string value);
  }
}
